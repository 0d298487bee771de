/*
 * Delegate types for server events: state changes, server messages, update-file data sent in
 * parts, signals, custom lists and selects, on-order sub-states and pricing, current info and
 * standard messages. EmptyParamsDelegate is the parameterless type that
 * ITerminalHost.ProcessMethodFromMainThread takes.
 */
using System.Collections.Generic;
using Communications.Sockets.Packets;
using System.Security.Cryptography;

using TaxiGlobalTypes.Terminals;

using VelsaLix.Terminals;
using TaxiGlobalTypes.DriverTerminals;
using TaxiExchangeTypes.CampaignForClients;
using TaxiExchangeTypes.Terminals;
using GlobalTypes;

namespace Max
{
    namespace Communications
    {
        /// <summary>
        /// Делегат события срабатывающего после изменения текущего состояния
        /// </summary>
        public delegate void OnChangeStateDelegate(TerminalChangeStateInfo changeStateInfo);

        public delegate void OnMessageFromServerDelegate(string caption, string message, int confirmCode, int readCode, int showInterval);
        
        public delegate void UpdateFileDataRecivedDelegate(string fileName, int filePartsCount);
        /// <summary>
        /// idPart and totalParts place one chunk of partData within a file;
        /// UpdateFileDataRecivedDelegate carries the file name with its part count.
        /// </summary>
        public delegate void UpdateFileDataPartRecivedDelegate(int idPart, int totalParts, byte[] partData);


        /// <summary>
        /// Has the same signature as RaiseSignalDelegate and OnSignalDelegate but is a distinct
        /// type. A method can be attached to any of them as a method group, but an instance of one
        /// delegate type cannot be assigned to another.
        /// </summary>
        public delegate void RaiseSignalDeleagte(SignalForTerminal signal);

        public delegate void OnUpdateCustomSelectListDelegate(SignalForTerminal signalForTerminal, List<CustomListItem> updateItems);
        public delegate void ChangeOnOrderSubStateDelegate(string idOrder, OnOrderSubState nextOnOrderSubState );
        public delegate void CurrentOrderPricingChangedDelegate(SignalForTerminal signal, OnOrderStateInfo onOrderStateInfo );
        public delegate void CustomListUpdateDelegate(short listId, string defultItem, IdStringUniqueCollection listItems);
        public delegate void OnUpdateCurrentInfoDelegate(TerminalState state, string info, List<byte> subStates);
        public delegate void StandartMessagesRecivedDelegate(List<string> standartMessages);
        public delegate void OnShowCustomListDelegate(CustomizingListViewDescriptor customListDescriptor);
        public delegate void EmptyParamsDelegate();

    }
}
