/*
 * Name and value pair that XML serialization writes as two attributes on one element.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model
{
    [DebuggerDisplay("Name={Name}; Value={Value}")]
    public class Property
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances when reading.
        /// </summary>
        public Property() { }
        public Property(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Value { get; set; }
    }
}
