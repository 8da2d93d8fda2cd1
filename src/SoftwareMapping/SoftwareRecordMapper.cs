using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model;
using EmbeddedResources.Decoding;

using System;
using System.Linq;

namespace SoftwareMapping
{
	class SoftwareRecordMapper : IFingerprintIdConcludingSource
	{
		private readonly Software software;

		public SoftwareRecordMapper(Software software)
		{
			this.software = software;
		}

		public FingerprintModels.Fingerprint GetResult()
		{
			if (software != null)
			{
				FingerprintModels.Fingerprint fingerprint = new FingerprintModels.Fingerprint
				{
					FingerType = GetFingerType(software.Evidence),
					Name = software.Name,
					Version = software.Version,
					RefKey = software.Id.ToString()
				};
				if (software.Property.Any())
				{
					string languageCode = software.Property.FirstOrDefault(x => x.Name.Equals("LocaleID", StringComparison.OrdinalIgnoreCase))?.Value;
					fingerprint.LanguageCode = languageCode;
					string publisher = software.Property.FirstOrDefault(x => x.Name.Equals("Publisher", StringComparison.OrdinalIgnoreCase))?.Value;
					fingerprint.Publisher = publisher;
					string productCode = software.Property.FirstOrDefault(x => x.Name.Equals("ProductCode", StringComparison.OrdinalIgnoreCase))?.Value;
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
			if (string.IsNullOrEmpty(evidence))
			{
				return 0;
			}
			switch (evidence.ToLower())
			{
				case "add-remove programs":
					return 3;
				case "arp":
					return 4;
				case "awk":
					return 6;
				case "deployment":
					return 7;
				case "central_data_store":
					return 5;
				case "manual":
					return 9;
				default:
					return evidence.ToLower() == ResourceDecryptor.LoadEmbeddedString(-1407605051 ^ -1407605241) ? (ushort)5 : (ushort)0;
			}
		}
	}
}
