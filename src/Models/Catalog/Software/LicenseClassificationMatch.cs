/*
 * Carries a catalog license classification, with a nullable id, a name and a description.
 * ProductMatch and Version each hold one.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software
{
    [DataContract]
    public class LicenseClassificationMatch
    {

        public LicenseClassificationMatch()
        {
        }

        /// <summary>
        /// Null when no catalog id was supplied.
        /// </summary>
        [DataMember(Name = "licenseClassificationId")]
        public Guid? LicenseClassificationId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }
    }
}
