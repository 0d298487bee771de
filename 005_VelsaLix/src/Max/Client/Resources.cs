namespace Max.Client
{
	/// <summary>
	/// String constants of the client. EmptyStringValue is the empty order id and the prefix of
	/// the OrderJournal storage keys.
	/// </summary>
	public static class Resources
	{
		public const string EmptyStringValue = "";
	}
}
