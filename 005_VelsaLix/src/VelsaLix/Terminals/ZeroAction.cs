/*
 * Pairs an action type with an optional integer parameter. The one-argument constructor leaves the
 * parameter null, and both values can be set only through the constructors.
 */
namespace VelsaLix.Terminals
{
	public struct ZeroAction
	{
		public ZeroAction(ZeroActionType action, int? param)
		{
			this.action = action;
			this.param = param;
		}

		//---------------------------------------------------------------------
		public ZeroAction(ZeroActionType action)
		{
			this.action = action;
			this.param = null;
		}

		private ZeroActionType action;
		public ZeroActionType Action
		{
			get
			{
				return action;
			}
		}

		//---------------------------------------------------------------------
		private int? param;
		public int? Param
		{
			get
			{
				return param;
			}
		}
	}
}
