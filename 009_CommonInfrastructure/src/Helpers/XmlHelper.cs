using System.IO;
using System.Xml.Serialization;

namespace Common.Infrastructure.Helpers
{
    public static class XmlHelper
    {
        /// <summary>
        /// Reads an object from its XML serialization; throws when the text is not such a document.
        /// </summary>
        public static T FromXmlString<T>(this string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
