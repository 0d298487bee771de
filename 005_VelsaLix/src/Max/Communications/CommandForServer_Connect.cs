/*
 * Carries the login and password for a server connect command. The taxi variant also carries a map
 * from order journal parts to their info objects, which is set in the constructor and cannot be
 * replaced from outside.
 */
using System.Collections.Generic;
using CommunicationsWM;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;

namespace Max.Communications
{
	public class CommandForServer_Connect : CommandForServer
	{
		public CommandForServer_Connect(string login, string password)
		{
			Login = login;
			Password = password;
		}
		public string Login { get; set; }
		public string Password { get; set; }
	}

	//---------------------------------------------------------------------
	public class CommandForServer_TaxiConnect : CommandForServer_Connect
	{
		public CommandForServer_TaxiConnect(string login, string password, Dictionary<OrderJournalPart, OrderJournalPartInfoBase> orderJournalParts)
			: base(login, password)
		{
			OrderJournalParts = orderJournalParts;
		}

		public Dictionary<OrderJournalPart, OrderJournalPartInfoBase> OrderJournalParts { get; private set; }
	}
}
