/*
 * Two table-data contracts. ITableStorageUser lets a view ask for tables and rows through events,
 * some of which return the data at once, and receive data through RecivedTable and
 * RecivedTableRow. ITableInfoListener receives the same data tagged with a table id.
 */
using System;
using VelsaLix;
using VelsaLix.Terminals;

using System.Runtime.Serialization.Formatters.Binary;
using Max.Communications;
using System.Windows.Forms;

namespace Max.ViewRepresentersForStates
{
    interface ITableStorageUser
    {
        event RequetTableInfoDelegate OnGetTable;
        event RequetTableRowInfoDelegate OnGetTableRow;
        event AddWaitTableInfoDelegate OnAddWaitTableInfo;
        event AddWaitTableRowInfoDelegate OnAddWaitTableRowInfo;
        event EventHandler OnCheckIsWaiting;
        event WaitingDelegate OnWaiting;

        void RecivedTable(TerminalTableDataInfo_Table table);
        void RecivedTableRow(TerminalTableDataInfo_Row row);
    }
}

namespace Max.Resources
{
    public interface ITableInfoListener
    {
        void RecivedTable(short idTable,TerminalTableDataInfo_Table table);
        void RecivedTableRow(short idTable,TerminalTableDataInfo_Row row );
    }
}
