namespace SoftwareUnspscLinks
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <summary>
    /// Keyed by the pair UnspscKey and SoftwareId.
    /// </summary>
    internal class SoftwareUnspscLink
    {
        [DataMember(Name = "UnspscKey")]
        [Key]
        public string UnspscKey { get; set; }

        [DataMember(Name = "SoftwareId")]
        [Key]
        public Guid SoftwareId { get; set; }
    }
}
