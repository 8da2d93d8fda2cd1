/*
 * Summarizes one software entry: SoftwareSummaryId and CatalogSoftwareId both carry [Key] and
 * together form its identity, with an optional fingerprint id and an optional ignore reason.
 */
namespace SoftwareSummaries
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    internal class SoftwareSummary
    {

        [DataMember(Name = "SoftwareSummaryId")] 
        [Key]
        public Guid SoftwareSummaryId { get; set; }

        [DataMember(Name = "CatalogSoftwareId")]
        [Key]
        public Guid CatalogSoftwareId { get; set; }
        
        [DataMember(Name = "FingerPrintId")]
        public Guid? FingerPrintId { get; set; }

        /// <summary>
        /// Nullable byte, so a set value lies in 0 to 255 and an absent one stays null.
        /// </summary>
        [DataMember(Name = "IgnoreReason")]
        public Byte? IgnoreReason { get; set; }


    }
}
