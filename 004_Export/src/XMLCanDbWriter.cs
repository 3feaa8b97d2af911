/*
 * Serializes a CanDB network to the given stream as XML, with Network as root element.
 */
using System.IO;
using System.Xml.Serialization;

namespace CALVETIX.Export.CanDB
{
    public static class XMLCanDbWriter
    {
        public static void Write(Stream stream, CanDB canDb)
        {
            var serializer = new XmlSerializer(typeof(CanDB));
            serializer.Serialize(stream, canDb);
        }
    }
}
