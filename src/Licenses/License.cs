/*
 * Holds a license's title and description under its own LicenseId, alongside a separate
 * CatalogLicenseId.
 */
namespace Licenses
{

    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    internal class License
    {

        [DataMember(Name = "LicenseId")]
        [Key]
        public Guid LicenseId { get; set; }

        [DataMember(Name = "Title")] 
        public string? Title { get; set; }

        [DataMember(Name = "Description")]
        public string? Description { get; set; }

        /// <summary>
        /// Not nullable, so unlike Title and Description it always carries a value.
        /// </summary>
        [DataMember(Name = "CatalogLicenseId")]
        public Guid CatalogLicenseId { get; set; }
    }
}
