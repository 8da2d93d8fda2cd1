/*
 * Data contract for a hardware model record that maps camel-case JSON member names onto
 * properties. Every member has a nullable type, so each one may be absent.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Hardware
{
	[DataContract]
	public class HardwareModel
	{
		[DataMember(Name = "hardwareModelId")]
		public Guid? HardwareModelId { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// The JSON member is hardwareProduct, although the property is named Product.
		/// </summary>
		[DataMember(Name = "hardwareProduct")]
		public HardwareProduct Product { get; set; }

		[DataMember(Name = "releaseDate")]
		public DateTime? ReleaseDate { get; set; }

		[DataMember(Name = "endOfLifeDate")]
		public DateTime? EndOfLifeDate { get; set; }

		[DataMember(Name = "form")]
		public string Form { get; set; }

		/// <summary>
		/// Specs is kept as a raw JSON object, so its keys are not fixed by this contract.
		/// </summary>
		[DataMember(Name = "specs")]
		public JObject Specs { get; set; }

		[DataMember(Name = "homepage")]
		public string HomePage { get; set; }

		[DataMember(Name = "lastModificationDate")]
		public DateTime? LastModificationDate { get; set; }
	}
}
