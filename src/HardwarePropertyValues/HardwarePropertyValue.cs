namespace HardwarePropertyValues
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <summary>
    /// Two [Key] properties: a row is identified by the HardwareId and PropertyId pair.
    /// </summary>
    internal class HardwarePropertyValue
    {
        [DataMember(Name = "HardwareId")]
        [Key]
        public Guid HardwareId { get; set; }

        [DataMember(Name = "PropertyId")]
        [Key]
        public Guid PropertyId { get; set; }

        [DataMember(Name = "PropertyValue")]
        public string? PropertyValue { get; set; }
    }
}
