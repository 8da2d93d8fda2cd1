/*
 * UNSPSC entry serialized with a key, title, definition and a UnspscType value, each under its
 * lowercase DataMember name.
 */
using System.Runtime.Serialization;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model;


namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog
{
    [DataContract]
    public class UnspscEntity
    {
        [DataMember(Name = "key")]
        public string Key { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "definition")]
        public string Definition { get; set; }

        /// <summary>
        /// Not nullable, so an omitted type takes the enum's default value.
        /// </summary>
        [DataMember(Name = "type")]
        public UnspscType Type { get; set; }
    }
}
