/*
 * Ties a software entry to a function, with both ids marked [Key] and a flag marking the main
 * pairing.
 */
namespace ExportModels
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    internal class FunctionSoftwareLink
    {

        [DataMember(Name = "FunctionId")]
        [Key]
        public Guid? FunctionId { get; set; }

        [DataMember(Name = "SoftwareId")]
        [Key]
        public Guid SoftwareId { get; set; }

        /// <summary>
        /// Starts false, so a link counts as main only when the flag is set to true.
        /// </summary>
        [DataMember(Name = "IsMain")]
        public bool IsMain { get; set; } = false;

    }
}
