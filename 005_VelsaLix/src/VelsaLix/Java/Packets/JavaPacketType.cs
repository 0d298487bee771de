using TaxiGlobalTypes;
using TaxiGlobalTypes.Terminals;
using VelsaLix.Terminals;

namespace VelsaLix.Java.Packets
{
    /// <summary>
    /// Packet type ids. Per the member comments, a c prefix marks a packet sent by the client and
    /// an s prefix one sent by the server. Numbers are not contiguous: 43, 44, 52–54, 56, 57 and 68
    /// have no member. C# accepts a duplicate enum value without error, so check a new number
    /// against the whole list.
    /// </summary>
    public enum JavaPacketType
    {
        /// <summary>
        /// Unknown is -1 rather than 0, so default(JavaPacketType) and an uninitialised field read
        /// as cLogon, not Unknown.
        /// </summary>
        Unknown = -1,

        cLogon                           = 0, //Клиент передает логин и пароль для входа на сервер
        sLogonResultSuccess              = 1, //Сервер посылает подтверждение об успешном входе на сервер
        sLogonResultDenied               = 2, //Сервер посылает информацию о неудачном входе на сервер
        sTimeDelta                       = 3, //Сервер посылает дельту междое датой сервера и датой клиента
        sPromptConnect                   = 4, //Сервер сообщает что он готов отвечать на запросы
        cConfirmConnect                  = 5, //Клиент сообщает что он готов начать общение
        sMessage                         = 6, //Сервер посылает сообщение
        cSearchAreaByGps                 = 7, //Клиент просит определить по его географическим координатам в каком районе он находится
        cGetBalance                      = 8, //Клиент просит сообщить ему состояние лицевого счета
        sYourBalance                     = 9, //Сервер отсылает клиенту состояние лицевого счета

        cTaxometerCalculateData          = 10,//Данные для расчета цены заказа

        cLogonID                         = 11,//Клиент отсылает индентификатор приложения
        cOnLine                          = 12,//Клиент сообщает что готов перейти в режим "На линии"

        sOrderPricingChanged             = 13,//Сервер сообщает что цена заказа была изменена

        cGetResource                     = 14,//Клиент просит передать ему ресурс
        sResource                        = 15,//Сервер передает ресурс на клиент

        cGetTableData                    = 16,//Клиент просит передать состояние таблицы
        sTableData                       = 17,//Сервер передает состояние таблицы
        cConfirmOperation                = 18,//Клиент подтверждает операцию

        sInputValues                     = 19,//Сервер посылает запрос на ввод пользовательского ввода
        sGridView                        = 20,//Сервер посылает запрос представления данных в виде таблицы
        sInputAddress                    = 21,//Сервер посылает запрос на ввод адреса заявки
        cAddress                         = 22,//Клиент отссылает введеный пользователем адрес на сервер
        cStreetRequestByShortName        = 23,//Клиент просит передать список улиц
        sStreetsList                     = 24,//Сервер посылает список улиц
        sAlert                           = 25,//Сервер просит клиент проинформировать пользователя об особых условиях
        cRawData                         = 26,//Клиент посылает сырые данные
        cMMS                             = 27,//Клиент посылает на сервер ММС
        sPhotoInspection                 = 28,//Сервер просит клиента сделать фотографию
        cPhotoInspection                 = 29,//Клиент посылает фотографию на сервер
        sPhotoInspectionResult           = 30,//Сервер посылает результат проверки фотографии
        cClientOptions                   = 31,//Клиент посылает список клиентских настроек
        sSetState                        = 32,//Переход на новое состояние
        /// <summary>
        /// Members follow numeric order, not the exchange: cMmsPart sits between a state change and
        /// its confirmation.
        /// </summary>
        cMmsPart                         = 33,
        cSetStateConfirm                 = 34,//Клиент подтверждает переход на новое состояние
        cGetClientInfo                   = 35,
        sClientInfo                      = 36,
        cRequestSpecialList              = 37,
        cRequestDriverInfo               = 38,
        cLogMessage                      = 39,
        cLogonBackground                 = 40,
        sDriverInfo                      = 41,
        sDriverPhotoCheckResult          = 42,
        sTaxometerReciveDataConfirm      = 45,
        cGpsData_Coords                  = 46,
        cGpsData_Activity                = 47,
        cConfirmReciveMessage            = 48,
        cConfirmReadMessage              = 49,
        cOrderJournalPartSerial          = 50,
        cClientNotifiedToExit            = 51,
        cCustomSelectResult              = 55,
        cSelectedCommandCode             = 58,
        cInputValues                     = 59,
        sUpdateCustomSelect              = 60,
        cQueryStandartMessages           = 61,
        sStandartMessagesList            = 62,
        cMessageFromTerminal             = 63,

        sCustomList                      = 64,
        cClientSelectListItem            = 65,

        sSetCurrentInfo                  = 66,
        cCustomListRefreshQuery          = 67,

        /// <summary>
        /// A separate id from cOrderJournalPartSerial (50); the two are not interchangeable.
        /// </summary>
        cOrderJournalPart                = 69,
        sOrderJournalPartRecived         = 70,
        cErrorMsg                        = 71,
        cOfferMsg                        = 72,

        sSetOnOrderSubState              = 73,
        cSetOnOrderSubStateError         = 74,

        sNeedUpdate                      = 75,
        sUpdateFileURL                   = 76,

        cManualRequestUpdate             = 77,
        sUpdateFileData                  = 78,
        sUpdateFileDataPart              = 79,

        sZCP                             = 80,
        cZCP                             = 81,

        cMessageToDev                    = 82,

        sAreasInfoUpdate                 = 83,
        cGetAreasInfo                    = 84,

        /// <summary>
        /// 0x0FFF is 4095, far above every other id, and it has neither a c nor an s prefix.
        /// </summary>
        Ping                             = 0x0FFF
    }
}
