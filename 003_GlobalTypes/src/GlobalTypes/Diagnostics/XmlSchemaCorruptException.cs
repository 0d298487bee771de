using System.Xml;

namespace GlobalTypes.Diagnostics
{
    /// <summary>
    /// Generates signal if parsing of xml document has failed
    /// </summary>
    public class XmlSchemaCorruptException : XmlException
    {
        /// <summary>
        /// Creates an instance with corresponding message attached
        /// </summary>
        public XmlSchemaCorruptException() : base("Неверная структура xml-документа")
        {
        }
    }
}
