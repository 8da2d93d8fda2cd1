/*
 * Describes one catalog version of a software product as a data contract. It holds identity,
 * version string, language, platform, license classification, functions and the owning
 * ProductMatch. It also holds release, end-of-life and extended-support dates, each with a status
 * and a details object. Inside this namespace the name Version resolves to this class rather than
 * System.Version.
 */
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software
{
    [DataContract]
    public class Version
    {
        public Version()
        {

        }


        /// <summary>
        /// Product Version Id from Catalog
        /// </summary>
        [DataMember(Name = "versionId")]
        public Guid? VersionId { get; set; }

        /// <summary>
        /// Product version
        /// </summary>
        [DataMember(Name = "productVersion")]
        public string ProductVersion { get; set; }

        /// <summary>
        /// Language from Catalog
        /// </summary>
        [DataMember(Name = "languageCode")]
        public string Language { get; set; }

        /// <summary>
        /// Version custom attributes
        /// </summary>
        [DataMember(Name = "customAttributes")]
        public Dictionary<string, string> CustomAttributes { get; set; }

        /// <summary>
        /// Display Language
        /// </summary>
        [DataMember(Name = "language")]
        public string DisplayLanguage 
        { 
            // Recomputed from Language on every read through the GetDisplayLanguage extension. It
            // goes out under "language" while the raw code goes out as "languageCode".
            get => Language.GetDisplayLanguage();
            // The empty setter lets the serializer treat this as a read-write member. Any incoming
            // language value is discarded, and the next read recomputes it from Language.
            set { }
        }
        

        /// <summary>
        /// Platform from Catalog
        /// </summary>
        [DataMember(Name = "platform")]
        public string Platform { get; set; }

        /// <summary>
        /// The product this version belongs to; both this class and ProductMatch carry their own
        /// Platform and LicenseClassification.
        /// </summary>
        [DataMember(Name = "product")]
        public ProductMatch Product { get; set; }

        /// <summary>
        /// Version license classification
        /// </summary>
        [DataMember(Name = "licenseClassification")]
        public LicenseClassificationMatch LicenseClassification { get; set; }

        [DataMember(Name = "commercialModel")]
        public string CommercialModel { get; set; }

        /// <summary>
        /// All three dates are nullable, and each has a matching status and details member further
        /// down.
        /// </summary>
        [DataMember(Name = "releaseDate")]
        public DateTime? ReleaseDate { get; set; }

        [DataMember(Name = "endOfLifeDate")]
        public DateTime? EndOfLifeDate { get; set; }

        [DataMember(Name = "extendedSupportDate")]
        public DateTime? ExtendedSupportDate { get; set; }

        /// <summary>
        /// Full List of product functions
        /// </summary>
        [DataMember(Name = "functions")]
        public List<FunctionMatch> Functions { get; set; }

        /// <summary>
        /// Last modification row
        /// </summary>
        [DataMember(Name = "lastModificationDate")]
        public DateTime? LastModificationDate { get; set; }

        /// <summary>
        /// The release date pairs EnumReleaseDateStatus with ReleaseDateDetails, while both support
        /// dates share EnumSupportDateStatus and SupportDateDetails.
        /// </summary>
        [DataMember(Name = "releaseDateStatus")]
        public EnumReleaseDateStatus? ReleaseDateStatus { get; set; }
        [DataMember(Name = "releaseDateDetails")]
        public ReleaseDateDetails ReleaseDateDetails { get; set; }
        [DataMember(Name = "endOfLifeDateStatus")]
        public EnumSupportDateStatus? EndOfLifeDateStatus { get; set; }
        [DataMember(Name = "endOfLifeDateDetails")]
        public SupportDateDetails EndOfLifeDateDetails { get; set; }
        [DataMember(Name = "extendedSupportDateStatus")]
        public EnumSupportDateStatus? ExtendedSupportDateStatus { get; set; }
        [DataMember(Name = "extendedSupportDateDetails")]
        public SupportDateDetails ExtendedSupportDateDetails { get; set; }


    }
}
