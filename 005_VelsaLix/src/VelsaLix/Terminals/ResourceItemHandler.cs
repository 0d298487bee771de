/*
 * Represents one terminal resource item: id, type, raw bytes and a one-byte data hash. The string
 * constructor and GetAsString use the same text form, four fields joined by ';' with the data in
 * hex. The string and Int32 views decode RawData on first use and cache the result.
 */
using System;
using System.Text;
using GlobalTypes;

namespace VelsaLix.Terminals
{
    /* Structure of one resource item in terminal:
     * +-----+------+------+--------+
     * | Id  | Type | Data | DPHash |
     * +-----+------+------+--------+
     * Id     - is unique resource item Identifier in terminal data
     * Type   - describes how to parse data
     * Data   - item data
     * DPHash - data hash
     */
    public class ResourceItemHandler
    {
        /// <summary>
        /// These caches are filled on the first view call. Assigning RawData later does not clear
        /// them.
        /// </summary>
        String viewAsString;
        Int32? intValue = null;
        
        public ResourceItemHandler(Int16 id)
        {
            Id = id;
        }

        /// <summary>
        /// Throws ArgumentException for a null or empty string, or when splitting on ';' does not
        /// give exactly four parts. The id, type and hash parts must be valid Int16, Int16 and Byte
        /// numbers, or Parse throws.
        /// </summary>
        public ResourceItemHandler(String resourceItemAsString)
        {
            if (String.IsNullOrEmpty(resourceItemAsString)) throw new ArgumentException("Описание ресурса не задано");
            String[] viewParts = resourceItemAsString.Split(';');
            if (viewParts.Length != 4) throw new ArgumentException("Описание ресурса некорректно - должно быть 4 части, а на самом деле " + viewParts.Length);
            Id = Int16.Parse(viewParts[0]);
            Type = (ResourceItemType)Int16.Parse(viewParts[1]);
            RawData = BinUtils.ConvertHexStringToBytes(viewParts[2]);
            DataHash = Byte.Parse(viewParts[3]);
        }

        public Int16 Id { get; set; }
        public ResourceItemType Type { get; set; }
        public Byte[] RawData { get; set; }
        public Byte DataHash { get; set; }

        /// <summary>
        /// XOR of all bytes. Example: {0x0A, 0x0B} gives 0x0A ^ 0x0B = 0x01. A null or empty array
        /// gives 0.
        /// </summary>
        public static Byte Hash(Byte[] data)
        {
            Byte hash = 0;
            if (data != null) foreach (Byte b in data) hash ^= b;
            return hash;
        }

        // Wiews:
        public String GetValue_String()
        {
            // Decodes RawData as UTF-8. It throws if RawData is null.
            if (viewAsString == null) viewAsString = Encoding.UTF8.GetString(RawData, 0, RawData.Length);
            return viewAsString;
        }

        public Int32 GetValue_Int32()
        {
            if (!intValue.HasValue) intValue = BinUtils.GetInt32(RawData, 0);
            return intValue.Value;
        }

        // Save
        public String GetAsString()
        {
            // Writes Type as an Int16 because that is how the string constructor parses it back.
            // DataHash is written as stored and is not recomputed from RawData.
            return String.Format("{0};{1};{2};{3}", Id, (Int16)Type, BinUtils.ConvertBytesToHexString(RawData), DataHash);
        }
    }
}
