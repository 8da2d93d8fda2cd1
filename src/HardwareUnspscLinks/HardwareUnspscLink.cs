namespace HardwareUnspscLinks
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <summary>
    /// Keyed by the pair UnspscKey and HardwareId.
    /// </summary>
    internal class HardwareUnspscLink
    {
        [DataMember(Name = "UnspscKey")]
        [Key]
        public string UnspscKey { get; set; }

        [DataMember(Name = "HardwareId")]
        [Key]
        public Guid HardwareId { get; set; }
    }
}
