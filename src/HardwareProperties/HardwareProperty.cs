namespace HardwareProperties
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <summary>
    /// Keyed by PropertyId alone; PropertyName may be null.
    /// </summary>
    internal class HardwareProperty
    {
        [DataMember(Name = "PropertyId")]
        [Key]
        public Guid PropertyId { get; set; }

        [DataMember(Name = "PropertyName")]
        public string? PropertyName { get; set; }
    }
}
