/*
 * Turns any object into XML text and back with an XmlSerializer built for the object's runtime
 * type. The root element is the bare class name unless the class sets XmlRoot.
 */
using System.IO;
using System.Xml.Serialization;

namespace Fenlalio.CommonLibrary.Serialization
{
    public static class DeserializeObjects
    {
        public static string SerializeObject(object item)
        {
            using (StringWriter writer = new StringWriter())
            {
                // A null item throws NullReferenceException at GetType. The XML declaration says
                // utf-16, the encoding StringWriter reports.
                new XmlSerializer(item.GetType()).Serialize(writer, item);
                return writer.ToString();
            }
        }

        /// <summary>
        /// item only supplies the type: a new object is read and returned, and item stays
        /// untouched. The caller casts the result, as FileFactory does with a fresh ProcedureRules.
        /// </summary>
        public static object GetDeserializeObjectsFromString(object item, string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return new XmlSerializer(item.GetType()).Deserialize(reader);
            }
        }
    }
}
