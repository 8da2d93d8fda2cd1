/*
 * Connects a license to a software entry; only LicenseId is [Key], so the license id alone
 * identifies a link.
 */
namespace LicenseSoftwareLinks
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    internal class LicenseSoftwareLink
    {

        [DataMember(Name = "LicenseId")]
        [Key]
        public Guid LicenseId { get; set; }

        [DataMember(Name = "SoftwareId")]
        public Guid SoftwareId { get; set; }

    }
}
