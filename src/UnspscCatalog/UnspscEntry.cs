namespace UnspscCatalog
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model;

    /// <summary>
    /// Keyed by the string UnspscKey alone; Definition and Title may be null.
    /// </summary>
    internal class UnspscEntry
    {
        [DataMember(Name = "Definition")]
        public string? Definition { get; set; }

        [DataMember(Name = "UnspscKey")]
        [Key]
        public string UnspscKey { get; set; }

        [DataMember(Name = "Title")]
        public string? Title { get; set; }

        [DataMember(Name = "Type")]
        public UnspscType Type { get; set; }
    }
}
