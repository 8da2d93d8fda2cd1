namespace ComputerHardwareRecords
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <summary>
    /// Both properties carry Key, forming a composite key of computer id and hardware id.
    /// </summary>
    internal class ComputerHardware
    {
        [DataMember(Name = "ComputerId")]
        [Key]
        public string ComputerId { get; set; }

        [DataMember(Name = "HardwareId")]
        [Key]
        public Guid HardwareId { get; set; }
    }
}
