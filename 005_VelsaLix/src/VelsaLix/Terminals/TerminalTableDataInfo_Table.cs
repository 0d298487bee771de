/*
 * Describes one table's state on the terminal by id, name, rows and a data hash, and converts it
 * to and from the text form "id;name;hash". The hash is either supplied by the caller or computed
 * from the rows and name on the first read of DataHash, then cached in data_hash.
 * GetSringPresentation writes the text form. TryParse reads it back into a new instance that
 * carries the stored hash instead of rows.
 */
using System;
using System.Text;
using GlobalTypes;

namespace VelsaLix.Terminals
{
    /// <summary>
    /// Информация о  состоянии таблицы на терминале
    /// </summary>
    public class TerminalTableDataInfo_Table : TerminalTableDataInfo
    {


        /// <summary>
        /// Сериализованное представление
        /// </summary>
        protected const int PART_NAME = 1;
        /// <summary>
        /// These are the positions of the name and the hash in the text split on ';'; the id is
        /// always part 0.
        /// </summary>
        protected const int PART_HASH = (short)2;

        /// <summary>
        /// Хэш-код данных таблицы
        /// </summary>        
        protected int? data_hash;

        #region public members


        public TerminalTableDataInfo_Table(int idTable) :
            this(idTable, null)
        {
        }

        private  IdStringUniqueCollection rows = new IdStringUniqueCollection ();

        public TerminalTableDataInfo_Table(int idTable, int? dataHash) :
            base(idTable)
        {
            data_hash = dataHash;
        }

        /// <summary>
        /// Видимые записи. Ключ: Id записи, Значение: строковое представление записи
        /// </summary>
        public IdStringUniqueCollection Rows
        {
            get
            {
                return rows;
            }

            set
            {

                if (rows != value)
                {
                    rows = value;
                }
            }
        }

        public string Name{get;set;}
        /// <summary>
        /// Хэш-код данных таблицы
        /// </summary>        
        public int DataHash
        {
            get
            {
                // The hash is computed only while data_hash is null. After that the cached value
                // is returned even if Rows or Name change, unless a new value is assigned through
                // the setter.
                if (data_hash == null)
                {
                    if (Rows == null)
                    {
                        data_hash = 2;
                    }
                    else
                    {
                        data_hash = 2;
                        foreach (IdString row in Rows)
                        {
                            // Each row mixes in its key, each UTF-8 byte of its text (null text
                            // counts as empty), and its Tag. For example, one row with key 1, text
                            // "A" (byte 65), Tag 0 and no Name gives 2^1 = 3, then 3 ^ ((3<<2) ^
                            // 65) = 3 ^ 77 = 78, then 78 ^ 0 = 78.
                            data_hash ^= row.KeyValueAsInt;
                            foreach (byte b in Encoding.UTF8.GetBytes(row.StringValue??""))
                            {
                                data_hash = data_hash ^ ((data_hash << 2) ^ b);
                            }
                            data_hash = data_hash ^ (row.Tag);

                        }
                        if (!String.IsNullOrEmpty(Name))
                        {
                            //строка, только если есть!
                            foreach (byte b in Encoding.UTF8.GetBytes(Name))
                            {
                                data_hash = data_hash ^ ((data_hash << 2) ^ b);
                            }
                        }
                       
                        
                    }
                }
                return data_hash.Value;
            }
            set
            {
                if (data_hash != value)
                {
                    data_hash = value;
                }
            }
        }


        #endregion



        #region implemented abstract members of TableInfoBase

        /// <summary>
        /// Expects exactly three ';'-separated parts, so a name that contains ';' gives more parts
        /// and the method returns false. Int16.Parse and Int32.Parse throw on non-numeric or
        /// out-of-range numbers instead of returning false.
        /// </summary>
        public static bool TryParse(string stringRepresentation, out TerminalTableDataInfo_Table tableInfo)
        {
            tableInfo = null;
            if (String.IsNullOrEmpty(stringRepresentation))
            {
                return false;
            }
            string[] parts = stringRepresentation.Split(';');
            if (parts.Length != 3)
            {
                return false;
            }

            string name = parts[TerminalTableDataInfo_Table.PART_NAME];
            short idTable = Int16.Parse(parts[0]);
            int dataHash = Int32.Parse(parts[TerminalTableDataInfo_Table.PART_HASH]);
            // The parsed hash is passed in, so DataHash returns it as is instead of computing it
            // from the empty rows.
            tableInfo = new TerminalTableDataInfo_Table(idTable, dataHash);
            tableInfo.Name = name;

            return true;
        }

        public override string GetSringPresentation()
        {
            // The id is cast to short to match Int16.Parse in TryParse. Reading DataHash here
            // computes and caches the hash if none was given. String.Format writes a null Name as
            // an empty part.
            return String.Format("{0};{1};{2}",
                (short)IdTable,Name,
                DataHash);
        }
        #endregion


    }
}
