/*
 * Serializable license record keyed by its own Guid, carrying a title, a description and a second
 * Guid.
 */
using System;
using System.Runtime.Serialization;

namespace App.Licensing
{
    internal class LicenseEntry
    {
        [DataMember(Name = "LicenseId")]
        [System.ComponentModel.DataAnnotations.Key]
        public Guid LicenseId { get; set; }
        [DataMember(Name = "Title")]
        public string Title { get; set; }
        [DataMember(Name = "Description")]
        public string Description { get; set; }
        /// <summary>
        /// Separate from the LicenseId key, and nothing in this class ties the two values together.
        /// </summary>
        [DataMember(Name = "CatalogLicenseId")]
        public Guid CatalogLicenseId { get; set; }
    }
}
