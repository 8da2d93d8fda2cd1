/*
 * Data contracts that pair a hardware product with a match confidence. They describe that product
 * by family, manufacturer, UNSPSC commodity and class, tier and modification date.
 */
using System;
using System.Runtime.Serialization;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Hardware
{
	[DataContract]
	public class HardwareProductMatch
	{
		/// <summary>
		/// Confidence is not nullable, so a record without it keeps the default of 0.
		/// </summary>
		[DataMember(Name = "confidence")]
		public short Confidence { get; set; }

		[DataMember(Name = "hardwareProduct")]
		public HardwareProduct Product { get; set; }
	}

	[DataContract]
	public class HardwareProduct
	{
		[DataMember(Name = "hardwareProductId")]
		public Guid? HardwareProductId { get; set; }

		[DataMember(Name = "family")]
		public string Family { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "manufacturer")]
		public ManufacturerMatch Manufacturer { get; set; }

		/// <summary>
		/// The JSON name is homePage here, while HardwareModel uses homepage, so the two contracts
		/// differ in casing.
		/// </summary>
		[DataMember(Name = "homePage")]
		public string HomePage { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "unspscCommodity")]
		public UnspscEntity UnspscCommodity { get; set; }

		[DataMember(Name = "unspscClass")]
		public UnspscEntity UnspscClass { get; set; }

		/// <summary>
		/// Nullable, so a product with no tier keeps null instead of the enum's first value.
		/// </summary>
		[DataMember(Name = "tier")]
		public EnumTier? Tier { get; set; }

		[DataMember(Name = "lastModificationDate")]
		public DateTime? LastModificationDate { get; set; }
	}
}
