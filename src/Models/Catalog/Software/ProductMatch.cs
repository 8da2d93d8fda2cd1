/*
 * Describes a catalog software product as a data contract: identity, family, manufacturer, UNSPSC
 * commodity and class, edition, platform, license classification, main function, description and
 * custom attributes. Version points to one through its Product property.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software
{
    [DataContract]
    public class ProductMatch
    {
        public ProductMatch()
        {
        }

        #region - Result Only -
        /// <summary>
        /// Only the single main function; Version keeps the full function list separately.
        /// </summary>
        [DataMember(Name = "mainFunction")]
        public FunctionMatch MainFunction { get; set; }

        [DataMember(Name = "productId")]
        public Guid? ProductId { get; set; }

        [DataMember(Name = "family")]
        public string Family { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// A nested match object, unlike the plain manufacturer string on HardwareFingerprint.
        /// </summary>
        [DataMember(Name = "manufacturer")]
        public ManufacturerMatch Manufacturer { get; set; }

        [DataMember(Name = "homePage")]
        public string HomePage { get; set; }

        /// <summary>
        /// Commodity and class share the UnspscEntity type and differ only by serialized name.
        /// </summary>
        [DataMember(Name = "unspscCommodity")]
        public UnspscEntity UnspscCommodity { get; set; }
        [DataMember(Name = "unspscClass")]
        public UnspscEntity UnspscClass { get; set; }

        [DataMember(Name = "edition")]
        public string Edition { get; set; }

        [DataMember(Name = "platform")]
        public string Platform { get; set; }

        /// <summary>
        /// The CustomAttributes member below has no explicit Name, so it serializes as
        /// CustomAttributes instead of a camelCase name.
        /// </summary>
        [DataMember(Name = "licenseClassification")]
        public LicenseClassificationMatch LicenseClassification { get; set; }
        /// <summary>
        /// Product custom attributes
        /// </summary>
        [DataMember]
        public Dictionary<string, string> CustomAttributes { get; set; }

        /// <summary>
        /// Last modification row of product
        /// </summary>
        [DataMember(Name = "lastModificationDate")]
        public DateTime? LastModificationDate { get; set; }

        /// <summary>
        /// Product description
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }
        #endregion

    }
}
