/*
 * Links a computer to a catalog software entry, and the two [Key] properties together identify
 * each link.
 */
namespace ComputerSoftwareLinks
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    internal class ComputerSoftwareLink
    {

        /// <summary>
        /// Serialized under the name CatalogSoftwareId rather than the property name.
        /// </summary>
        [DataMember(Name = "CatalogSoftwareId")]
        [Key]
        public Guid SoftwareId { get; set; }

        [DataMember(Name = "ComputerId")]
        [Key]
        public string ComputerId { get; set; }
    }
}
