/*
 * Keeps an in-memory cache of terminal tables keyed by table id, backed by a text file, and shared
 * by the whole process under one lock. The cache is filled from the file on first use. GetTable
 * and GetTableRow answer from the cache when the stored hash matches. On a miss they record the
 * caller as a listener and ask the server through Program.taxiClientController, then return null.
 * Data from the server arrives through AddTablesInfo or AddTableInfo, which update the cache, call
 * the waiting listeners and rewrite the file.
 */
using System;
using System.Collections.Generic;
using GlobalTypesWM;
using Max.Communications;
using VelsaLix.Terminals;

namespace Max.Resources
{
    public static class TablesStorage
    {
        /// <summary>
        /// Null until CheckTables runs. Every code path creates each SortedList with exactly one
        /// pair, so Keys[0] is the table header and Values[0] is its row list.
        /// </summary>
        static Dictionary<short, SortedList<TerminalTableDataInfo_Table, List<TerminalTableDataInfo_Row>>> tables = null;
        static object sync_tables = new object();

        public static string FILE_NAME = "tables.dat";
        /// <summary>
        /// Listeners that wait for whole tables. UpdateTableListeners does not remove them, so they
        /// are called again on each later update of the same table.
        /// </summary>
        static Dictionary<short, List<ITableInfoListener>> tableListeners = new Dictionary<short, List<ITableInfoListener>>();
        /// <summary>
        /// Listeners that wait for one row, keyed by table id and then by row id. AddTableInfo(row)
        /// removes a row's list once it has called the listeners in it.
        /// </summary>
        static Dictionary<short, Dictionary<string, List<ITableInfoListener>>> rowListeners = new Dictionary<short, Dictionary<string, List<ITableInfoListener>>>();

        /// <summary>
        /// Every public entry point calls this first. The field is assigned before LoadTables, so
        /// LoadTables adds into it. The lock is re-entrant for the same thread, so the nested lock
        /// in LoadTables is allowed.
        /// </summary>
        private static void CheckTables()
        {
            lock (sync_tables)
            {
                if (tables == null)
                {
                    tables = new Dictionary<short, SortedList<TerminalTableDataInfo_Table, List<TerminalTableDataInfo_Row>>>();
                    LoadTables();
                }
            }
        }

        /// <summary>
        /// Each piece of text is tried first as a table header and then as a row. Text that parses
        /// as neither is logged and skipped.
        /// </summary>
        private static void LoadTables()
        {
            lock (sync_tables)
            {
                try
                {
                    foreach (string str in FileUtils.ReadAllText(FILE_NAME, ";"))
                    {
                        TerminalTableDataInfo_Table tbl = null;
                        TerminalTableDataInfo_Row row = null;
                        if (TerminalTableDataInfo_Table.TryParse(str, out tbl))
                        {
                            // A duplicate table id makes Add throw. The catch below then ends the
                            // whole load.
                            tables.Add((short)tbl.IdTable, new SortedList<TerminalTableDataInfo_Table, List<TerminalTableDataInfo_Row>>() { { tbl, new List<TerminalTableDataInfo_Row>() } });
                            continue;
                        }
                        if (TerminalTableDataInfo_Row.TryParse(str, out row))
                        {
                            // A row needs its table's header to have been read earlier. SaveTables
                            // writes each header before its rows for this reason. An orphan row
                            // throws and ends the load.
                            tables[(short)row.IdTable].Values[0].Add(row);
                            // Each row is kept twice: once in the row list and once as an IdString
                            // in the header's Rows collection.
                            tables[(short)row.IdTable].Keys[0].Rows.Add(new GlobalTypes.IdString(row.IdRow, row.Data) 
                            { 
                                Tag = row.Tag,
                                Tag2 = row.Tag2
                            });
                            continue;
                        }

                        GlobalTypesWM.Diagnostics.l.Logger.Write(string.Format("Строка данного формата не обрабатывается: {0}", str));
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops loading, but the tables read before it stay in the cache.
                    ExceptionUtils.Process("Ошибка при загрузке кэша таблиц", ex);
                }
            }
        }

        /// <summary>
        /// Returns the cached row list itself, not a copy, or null if the table is not cached.
        /// Unlike GetTable, it never asks the server for data.
        /// </summary>
        public static List<TerminalTableDataInfo_Row> GetTableRows(short idTable)
        {
            CheckTables();

            lock (sync_tables)
            {
                return tables.ContainsKey(idTable) ? tables[idTable].Values[0] : null;
            }
        }

        /// <summary>
        /// Rebuilds the whole file text. Each table writes its header line first, then one line per
        /// row, which is the order LoadTables needs.
        /// </summary>
        private static void SaveTables()
        {
            lock (sync_tables)
            {
                try
                {
                    string str = string.Empty;
                    foreach (var kvp in tables)
                    {
                        str += kvp.Value.Keys[0].GetSringPresentation() + Environment.NewLine;
                        foreach (TerminalTableDataInfo_Row tableRow in kvp.Value.Values[0])
                            str += tableRow.GetSringPresentation() + Environment.NewLine;
                    }
                    FileUtils.WriteAllText(FILE_NAME, str);
                }
                catch (Exception ex)
                {
                    ExceptionUtils.Process("Ошибка при сохранении кэша таблиц", ex);
                }
            }
        }

        /// <summary>
        /// On a cache hit, it clears every row Description and every header Rows ShortStringValue,
        /// calls the listener at once, and returns the header. Example: the cached DataHash is 7,
        /// tableHash is 9 and checkHash is true. The table and its rows are dropped, the listener
        /// is queued, the table is requested and null is returned. The listener is called later
        /// from UpdateTableListeners.
        /// </summary>
        public static TerminalTableDataInfo_Table GetTable(short idTable, int tableHash, ITableInfoListener listener, bool checkHash)
        {
            CheckTables();

            lock (sync_tables)
            {
                if (tables.ContainsKey(idTable))
                {
                    if (!checkHash || tables[idTable].Keys[0].DataHash == tableHash)
                    {
                        var tbl = tables[idTable].Keys[0];
                        foreach (var row in tables[idTable].Values[0])
                            row.Description = string.Empty;
                        if (tables[idTable].Keys[0].Rows != null)
                        {
                            foreach (var idr in tables[idTable].Keys[0].Rows)
                                idr.ShortStringValue = string.Empty;
                        }
                        if (listener != null)
                            listener.RecivedTable(idTable, tbl);
                        return tbl;
                    }
                    else
                    {
                        // Removing the stale entry makes AddTableInfo(table) add the fresh header
                        // with an empty row list, instead of updating the old hash.
                        tables.Remove(idTable);
                    }
                }

                // With a null listener, only the request is sent.
                if (!tableListeners.ContainsKey(idTable))
                    tableListeners.Add(idTable, new List<ITableInfoListener>());
                if (listener != null)
                    tableListeners[idTable].Add(listener);

                Program.taxiClientController.RequestTable((TerminalTableId)idTable);

                return null;
            }
        }

        /// <summary>
        /// Matches the row id with an ordinal comparison and, when checkHash is true, also matches
        /// the byte hash. A row with a different hash stays cached until AddTableInfo(row) replaces
        /// it.
        /// </summary>
        public static TerminalTableDataInfo_Row GetTableRow(short idTable, string idRow, byte rowHash, ITableInfoListener listener, bool checkHash)
        {
            CheckTables();

            lock (sync_tables)
            {
                if (tables.ContainsKey(idTable))
                {
                    foreach (TerminalTableDataInfo_Row row in tables[idTable].Values[0])
                        if (row.IdRow == idRow && (!checkHash || row.DataHash == rowHash))
                        {
                            if (listener != null)
                                listener.RecivedTableRow(idTable, row);
                            return row;
                        }
                }

                if (!rowListeners.ContainsKey(idTable))
                    rowListeners.Add(idTable, new Dictionary<string, List<ITableInfoListener>>());
                if (!rowListeners[idTable].ContainsKey(idRow))
                    rowListeners[idTable].Add(idRow, new List<ITableInfoListener>());
                if (listener != null)
                    rowListeners[idTable][idRow].Add(listener);

                Program.taxiClientController.RequestRow((TerminalTableId)idTable, idRow);

                return null;
            }
        }

        /// <summary>
        /// Creates an empty header with the given hash only if the table is absent. An existing
        /// header is returned with its hash left as it is. It does not save the file or call
        /// listeners.
        /// </summary>
        public static TerminalTableDataInfo_Table AddTable(short idTable, int dataHash)
        {
            CheckTables();

            lock (sync_tables)
            {
                if (!tables.ContainsKey(idTable))
                {
                    TerminalTableDataInfo_Table tbl = new TerminalTableDataInfo_Table((int)idTable, dataHash);
                    tables.Add(idTable, new SortedList<TerminalTableDataInfo_Table, List<TerminalTableDataInfo_Row>>() { { tbl, new List<TerminalTableDataInfo_Row>() } });
                    return tbl;
                }
                else
                    return tables[idTable].Keys[0];
            }
        }

        /// <summary>
        /// Replaces a row by id. The first match is removed from the row list using ordinal
        /// comparison, and from the header's Rows using case-insensitive comparison. Then the new
        /// row is added to both. If the table is unknown, a header is created without a hash.
        /// </summary>
        public static void AddTableInfo(TerminalTableDataInfo_Row tableRow)
        {
            CheckTables();
            lock (sync_tables)
            {
                TerminalTableDataInfo_Table tbl = null;
                if (!tables.ContainsKey((short)tableRow.IdTable))
                {
                    tbl = new TerminalTableDataInfo_Table((int)tableRow.IdTable);
                    tables.Add((short)tableRow.IdTable, new SortedList<TerminalTableDataInfo_Table, List<TerminalTableDataInfo_Row>>() { { tbl, new List<TerminalTableDataInfo_Row>() } });
                }
                else
                {
                    tbl = tables[(short)tableRow.IdTable].Keys[0];
                }

                for (int i = 0; i < tables[(short)tableRow.IdTable].Values[0].Count; i++)
                    if (tables[(short)tableRow.IdTable].Values[0][i].IdRow == tableRow.IdRow)
                    {
                        tables[(short)tableRow.IdTable].Values[0].RemoveAt(i);
                        break;
                    }
                for (int i = 0; i < tbl.Rows.Count; i++)
                    if (tbl.Rows[i].KeyValue.Equals(tableRow.IdRow, StringComparison.CurrentCultureIgnoreCase))
                    {
                        tbl.Rows.RemoveAt(i);
                        break;
                    }
                tables[(short)tableRow.IdTable].Values[0].Add(tableRow);
                tbl.Rows.Add(new GlobalTypes.IdString(tableRow.IdRow, tableRow.Data)
                {
                    Tag = tableRow.Tag,
                    Tag2 = tableRow.Tag2,
                    ShortStringValue = tableRow.Description,
                });

                // The file is saved only when some caller was waiting for this row. Other rows
                // stay in memory until a later save.
                if (rowListeners.ContainsKey((short)tableRow.IdTable) && rowListeners[(short)tableRow.IdTable].ContainsKey(tableRow.IdRow))
                {
                    foreach (ITableInfoListener listener in rowListeners[(short)tableRow.IdTable][tableRow.IdRow])
                        listener.RecivedTableRow((short)tableRow.IdTable, tableRow);
                    rowListeners[(short)tableRow.IdTable].Remove(tableRow.IdRow);
                    SaveTables();
                }
            }
        }

        /// <summary>
        /// A new table is stored with the given header object and no rows. For a known table, only
        /// the hash is updated and its cached rows are kept.
        /// </summary>
        public static void AddTableInfo(TerminalTableDataInfo_Table tbl)
        {
            CheckTables();
            lock (sync_tables)
            {
                if (!tables.ContainsKey((short)tbl.IdTable))
                {
                    tables.Add((short)tbl.IdTable, new SortedList<TerminalTableDataInfo_Table, List<TerminalTableDataInfo_Row>>() { { tbl, new List<TerminalTableDataInfo_Row>() } });
                }
                else
                {
                    tables[(short)tbl.IdTable].Keys[0].DataHash = tbl.DataHash;
                }

                UpdateTableListeners((short)tbl.IdTable);
            }
        }

        /// <summary>
        /// Takes no lock of its own and expects the table to be cached whenever listeners exist for
        /// it. It always saves the file, even when no listeners are registered.
        /// </summary>
        public static void UpdateTableListeners(short idTable)
        {
            if (tableListeners.ContainsKey(idTable))
            {
                foreach (ITableInfoListener listener in tableListeners[idTable])
                    listener.RecivedTable(idTable, tables[idTable].Keys[0]);
            }
            SaveTables();
        }

        /// <summary>
        /// Handles items in list order, so a row that comes before its table's header creates a
        /// header without a hash. A null list is ignored. An unknown item type throws after the
        /// earlier items have already been applied.
        /// </summary>
        public static void AddTablesInfo(List<TerminalTableDataInfo> tablesData)
        {
            if (tablesData != null)
            {
                foreach (TerminalTableDataInfo tbl in tablesData)
                {
                    if (tbl is TerminalTableDataInfo_Row)
                    {
                        AddTableInfo((TerminalTableDataInfo_Row)tbl);
                        continue;
                    }
                    if (tbl is TerminalTableDataInfo_Table)
                    {
                        AddTableInfo((TerminalTableDataInfo_Table)tbl);
                        continue;
                    }

                    throw new ArgumentException(string.Format("Данный тип информации о таблице не поддерживается: {0}", tbl.GetType()));
                }
            }
        }
    }
}
