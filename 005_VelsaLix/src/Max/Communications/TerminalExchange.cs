/*
 * Declares what a host for the server connection must handle: incoming packets, a failed
 * connection, a normal disconnect, socket errors on receive and on send, and running a method on
 * the main thread. Two delegates carry order journal parts and input-value requests.
 */
using System;
using System.Collections.Generic;
using Communications.Sockets.Packets;
using System.Security.Cryptography;

using TaxiGlobalTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;


using VelsaLix.Terminals;
using TaxiExchangeTypes;
using TaxiExchangeTypes.Terminals;

using GlobalTypes;
using TaxiExchangeTypes.CampaignForClients;

namespace Max.Communications
{
    #region delegates
    public delegate void OnOrderJournalPartRecivedDelegate(string idOrder, OrderJournalPart orderJournalPart);
    public delegate void InputValuesRequestDeleagte(int operationId, string caption, bool showCancelButton, string textOk, string textCancel, bool needAnswer, List<InputValueInfo> inputValuesInfo);
    #endregion delegates

    #region interfaces

    public interface ITerminalHost
    {
        void ProcessPacketFromServer(Packet packet);

        void ConnectionFailed(Exception ex);

        void NormalDisconnectFromServer();

        void ProcessReciveSocketException(Exception ex);

        void ProcessSendSocketException(Exception ex);

        /// <summary>
        /// Takes an EmptyParamsDelegate, so a callback that needs arguments must first be wrapped
        /// in a parameterless lambda.
        /// </summary>
        void ProcessMethodFromMainThread(EmptyParamsDelegate method);
    }
    #endregion interfaces
}
