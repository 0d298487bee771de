/*
 * Describes terminal table data. TerminalTableDataInfo carries a table id, maps busy-list and
 * ready-list ids back to a base table id, and sorts by the id's low 16 bits.
 * TerminalTableDataInfo_Row adds a row id, two tags, data, a description and a one-byte XOR hash,
 * and converts to and from a seven-field semicolon-separated string. CustomListItem_TableRow is a
 * list entry whose equality depends only on its row id, compared ignoring case.
 */
using System;
using System.Text;

namespace VelsaLix.Terminals
{
	/////////////////////////////////////////////////////////////////////////////
	// Table Id
	/////////////////////////////////////////////////////////////////////////////
	#region TableDataInfo

	public abstract class TerminalTableDataInfo :IComparable
	{
		#region Constants

		protected const int PART_ID_TABLE    = 0;

		#endregion

		#region Methods

		abstract public string GetSringPresentation();

		#endregion

		#region Constructors

		public TerminalTableDataInfo(int idTable)
		{
			IdTable = idTable;
		}

		#endregion

		#region Properties

		public int IdTable {
			get; 
			set;
		}

		public TerminalTableId TableType
		{
			get
			{
				if (TerminalTableIdUtils.IsBusyList(IdTable))
				{
					// Busy-list ids are offset by 7000: if IsBusyList accepts 7012, the table type
					// is 12. The busy check runs first, so an id that both helpers accept is
					// treated as busy.
					return (TerminalTableId)(IdTable - 7000);
				}
				if (TerminalTableIdUtils.IsReadyList(IdTable))
				{
					// Ready-list ids are offset by 8000 instead.
					return (TerminalTableId)(IdTable - 8000);
				}
				return (TerminalTableId)IdTable;
			}
		}

		#endregion
		/// <summary>
		/// Реализация интерфейса сортировки элементов внутри таблицы
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public Int32 CompareTo(Object obj)
		{
			// Any object that is neither a TerminalTableDataInfo nor a CustomListItem_Table, including null, sorts as equal.
			if (obj is TerminalTableDataInfo)
				return ((Int16)IdTable).CompareTo((Int16)((TerminalTableDataInfo)obj).IdTable);
			// A CustomListItem_Table is compared by its IdTable with the same Int16 truncation as
			// above, where for example 70000 becomes 4464.
			if (!(obj is CustomListItem_Table))
				return 0;

			return ((Int16)IdTable).CompareTo((Int16)((CustomListItem_Table)obj).IdTable);
		}
	}

	#endregion

	#region TableDataInfo_Row

	public class TerminalTableDataInfo_Row : TerminalTableDataInfo
	{
		#region Constants

		/// <summary>
		/// These part indexes match the token order written by GetSringPresentation and read by
		/// TryParse: table 0, row 1, tags 2 and 3, data 4, description 5, hash 6.
		/// </summary>
		protected const int PART_ID_ROW      = 1;
		protected const int PART_TAG         = 2;
		protected const int PART_TAG2        = 3;
		protected const int PART_DATA        = 4;
		protected const int PART_DESCRIPTION = 5;
		protected const int PART_HASH        = 6;

		#endregion

		#region Constructors

		public TerminalTableDataInfo_Row(int idTable, string idRow)
			:
			base(idTable)
		{
			IdRow = idRow;
		}

		#endregion

		#region Properties

		public string IdRow { get; set; }
		public Int32 Tag { get; set; }
		public Int32 Tag2 { get; set; }
		public string Data { get; set; }
		public string Description { get; set; }
		protected Byte? data_hash = null;
		/// <summary>
		/// XOR of all UTF-8 bytes of the value, with null counted as empty: AB gives 0x41 ^ 0x42 =
		/// 0x03.
		/// </summary>
		public static Byte GetHash(string value)
		{
			Byte stringHash = 0;
			foreach (Byte stringByte in Encoding.UTF8.GetBytes(value ?? ""))
			{
				stringHash ^= stringByte;
			}
			return stringHash;
		}
		/// <summary>
		/// Until a hash is set, the getter recomputes the same XOR from Data on every read; once a
		/// hash is set, the stored value is returned even if Data later changes.
		/// </summary>
		public Byte DataHash
		{
			get
			{
				if (!data_hash.HasValue)
				{
					var stringHash = 0;
					foreach (var stringByte in Encoding.UTF8.GetBytes(Data ?? ""))
					{
						stringHash ^= stringByte;
					}
					return (byte)stringHash;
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

		#region Methods
		/// <summary>
		/// Returns false for a null or empty string or for any token count other than seven.
		/// Malformed numbers still throw from the Parse calls, and a ';' inside data or description
		/// changes the token count and fails the parse.
		/// </summary>
		public static bool TryParse(string stringRepresentation, out TerminalTableDataInfo_Row rowInfo)
		{
			rowInfo = null;
			if (string.IsNullOrEmpty(stringRepresentation)) return false;
			string[] tokens = stringRepresentation.Split(new char[] { ';' });
			if (tokens.Length != 7) return false;
			// The table id is read as Int16, matching the cast in GetSringPresentation, so an id
			// outside that range throws OverflowException.
			Int16 idTable = Int16.Parse(tokens[0]);
			string idRow = tokens[1];
			Int32 tag = Int32.Parse(tokens[2]);
			Int32 tag2 = Int32.Parse(tokens[3]);
			string data = tokens[4];
			string description = tokens[5];
			Byte dataHash = Byte.Parse(tokens[6]);
			// DataHash is set from the text, so a parsed row keeps the transmitted hash instead of
			// recomputing it from Data.
			rowInfo = new TerminalTableDataInfo_Row(idTable, idRow)
			{
				Data = data,
				Description = description,
				Tag = (int)tag,
				Tag2 = (int)tag2,
				DataHash = dataHash
			};
			return true;
		}
		/// <summary>
		/// Writes the seven fields that TryParse expects; if no hash was set, DataHash computes one
		/// from Data here.
		/// </summary>
		public override string GetSringPresentation()
		{
			return string.Format("{0};{1};{2};{3};{4};{5};{6}",
				(Int16)IdTable,
				IdRow,
				(Tag),
				(Tag2),
				Data,
				Description,
				DataHash);
		}
		#endregion
	}

	#endregion

	public class CustomListItem_TableRow : CustomListItem_Table
	{

		public CustomListItem_TableRow(TerminalTableId idTable, String idRow, int dataHash)
			: base(idTable, dataHash)
		{
			IdRow = idRow;
		}
		public String IdRow { get; set; }

		#region compare

		/// <summary>
		/// Rows are equal when both row ids are null or empty, or when they match ignoring case
		/// under the current culture; the table id and hash held by the base are not compared.
		/// </summary>
		public static bool operator ==(CustomListItem_TableRow a, CustomListItem_TableRow b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			if (string.IsNullOrEmpty(a.IdRow) && string.IsNullOrEmpty(b.IdRow))
			{
				return true;
			}

			return (a.IdRow ?? String.Empty).Equals(b.IdRow, StringComparison.CurrentCultureIgnoreCase);
		}

		public static bool operator !=(CustomListItem_TableRow a, CustomListItem_TableRow b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{

			if (obj == null)
			{
				return false;
			}

			// Anything that is not a CustomListItem_TableRow becomes null, and Equals then returns
			// false.
			CustomListItem_TableRow p = obj as CustomListItem_TableRow;

			return Equals(p);
		}

		public bool Equals(CustomListItem_TableRow p)
		{

			if ((object)p == null)
			{
				return false;
			}

			return (IdRow ?? String.Empty).Equals(p.IdRow, StringComparison.CurrentCultureIgnoreCase);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion compare
	}
}
