/*
 * Describes a software package for XML serialization, written under the root name Package. The
 * base class holds the shared name, version and evidence attributes and a property list. Software
 * adds Id and install date attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model
{
    [XmlRoot("Package")]
    public class Software : InventoryData
    {
        [XmlAttribute]
        public Guid Id { get; set; }
        [XmlAttribute]
        public string InstallDate { get; set; }
    }

    public abstract class InventoryData
    {
        /// <summary>
        /// Abstract constructor, ensures that Property collection is properly initialized for successor classes
        /// </summary>
        protected InventoryData()
        {
            // With an empty list, callers can add properties without a null check.
            Property = new List<Property>();
        }

        [XmlAttribute]
        public string Evidence { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Version { get; set; }
        /// <summary>
        /// XmlElement writes each item as a repeated Property element, with no wrapping list
        /// element.
        /// </summary>
        [XmlElement]
        public List<Property> Property { get; set; }
    }
}
