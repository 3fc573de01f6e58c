/*
 * Gives each entity an Id, persistence flags and a runtime state, plus XML round-tripping through
 * an XmlSerializer built for the object's runtime type. Serializing writes the object under a root
 * element named by its full type name. Deserializing reads a new object from such XML and copies
 * its properties onto this instance, so an entity is loaded in place.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Fenlalio.CommonLibrary.Entities
{
    public enum RuntimeStateEnum
    {
        New,
        Loaded
    }

    public class EntityList<T> : List<T>
    {
    }

    public abstract class EntityBase
    {
        public long Id { get; set; }
        public bool IsAccessingPersistence { get; set; }
        public bool AvoidPersist { get; set; }
        public bool WasNew { get; set; }
        public bool IsDirty { get; set; }
        public bool UpdateChildren { get; set; }
        public RuntimeStateEnum RuntimeState { get; set; }

        private XmlSerializer GetSerializer()
        {
            // The root element is the full type name, for example
            // Fenlalio.CommonLibrary.Entities.Documents.Document, and XML read here must use it.
            // DeserializeObjects.SerializeObject writes the bare class name as root instead.
            return new XmlSerializer(GetType(), new XmlRootAttribute(GetType().FullName));
        }

        public void SerializeToXml(XmlWriter writer)
        {
            GetSerializer().Serialize(writer, this);
        }

        public void DeserializeFromXml(XmlReader reader)
        {
            // Throws InvalidOperationException when the XML does not match, for example because
            // the root element differs. This happens before any property of this object changes.
            object read = GetSerializer().Deserialize(reader);
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                // Copies every public property that has both a getter and a setter, Id and the
                // flags included. A property missing from the XML is therefore reset to the value
                // a new instance has, not kept.
                if (property.CanRead && property.CanWrite)
                {
                    property.SetValue(this, property.GetValue(read, null), null);
                }
            }
        }
    }
}
