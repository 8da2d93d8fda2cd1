namespace HardwareSummaries
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <summary>
    /// Identified by the HardwareId and HardwareSummaryId pair; FingerPrintId and IgnoreReason may
    /// be null.
    /// </summary>
    internal class HardwareSummary
    {
        [DataMember(Name = "HardwareId")]
        [Key]
        public Guid HardwareId { get; set; }

        [DataMember(Name = "HardwareSummaryId")]
        [Key]
        public Guid HardwareSummaryId { get; set; }

        [DataMember(Name = "FingerPrintId")]
        public Guid? FingerPrintId { get; set; }

        [DataMember(Name = "IgnoreReason")]
        public byte? IgnoreReason { get; set; }
    }
}
