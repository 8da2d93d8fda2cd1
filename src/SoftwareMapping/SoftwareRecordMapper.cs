/*
 * Maps a catalog software record to a fingerprint. Name, version and id are copied directly, and
 * the evidence string selects the fingerprint type. The locale, publisher, product code and OS
 * version come from named properties. A null record gives a null result, and GetResult builds a
 * new fingerprint on each call.
 */
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software;
using EmbeddedResources.Decoding;

using System;
using System.Linq;

namespace SoftwareMapping
{
	class SoftwareRecordMapper : IFingerprintIdConcludingSource
	{
		/// <summary>
		/// Set once in the constructor, and it may be null.
		/// </summary>
		private readonly Software software;

		public SoftwareRecordMapper(Software software)
		{
			this.software = software;
		}

		public FingerprintModels.Fingerprint GetResult()
		{
			if (software != null)
			{
				// RefKey holds the record id in string form.
				FingerprintModels.Fingerprint fingerprint = new FingerprintModels.Fingerprint
				{
					FingerType = GetFingerType(software.Evidence),
					Name = software.Name,
					Version = software.Version,
					RefKey = software.Id.ToString()
				};
				// With no properties, the language, publisher, product code and OS stay unset.
				if (software.Property.Any())
				{
					// Names match ignoring case and the first match wins. A missing property gives
					// null.
					string languageCode = software.Property.FirstOrDefault(x => x.Name.Equals("LocaleID", StringComparison.OrdinalIgnoreCase))?.Value;
					fingerprint.LanguageCode = languageCode;
					string publisher = software.Property.FirstOrDefault(x => x.Name.Equals("Publisher", StringComparison.OrdinalIgnoreCase))?.Value;
					fingerprint.Publisher = publisher;
					string productCode = software.Property.FirstOrDefault(x => x.Name.Equals("ProductCode", StringComparison.OrdinalIgnoreCase))?.Value;
					// The product code is kept only if it parses as a GUID. Otherwise ProductCode
					// stays unset.
					if (!string.IsNullOrEmpty(productCode) && Guid.TryParse(productCode, out Guid parsedProductCode))
					{
						fingerprint.ProductCode = parsedProductCode;
					}
					string operatingSystem = software.Property.FirstOrDefault(x => x.Name.Equals("OSVersion", StringComparison.OrdinalIgnoreCase))?.Value;
					fingerprint.OS = operatingSystem;
				}
				return fingerprint;
			}
			return null;
		}

		private ushort? GetFingerType(string evidence)
		{
			// Null or empty evidence maps to type 0.
			if (string.IsNullOrEmpty(evidence))
			{
				return 0;
			}
			// Matching is on the lower-cased text, so ARP and arp select the same type.
			switch (evidence.ToLower())
			{
				case "add-remove programs":
					return (ushort)FingerprintType.Msi;
				case "arp":
					return (ushort)FingerprintType.AddRemovePrograms;
				case "awk":
					return (ushort)FingerprintType.Swidtag;
				case "deployment":
					return (ushort)FingerprintType.OperatingSystem;
				case "central_data_store":
					return (ushort)FingerprintType.NonWindows;
				case "manual":
					return (ushort)FingerprintType.File;
				default:
					// Any other evidence becomes NonWindows only if it equals a string loaded from
					// embedded resources, and otherwise 0.
					return evidence.ToLower() == ResourceDecryptor.LoadEmbeddedString(-1407605051 ^ -1407605241) ? (ushort)FingerprintType.NonWindows : (ushort)0;
			}
		}
	}
}
