/*
 * Turns a fingerprint match into one Software export row. Along the way it fills shared buffers of
 * license, manufacturer and function records and their links, and it also flushes buffered
 * vulnerability rows and links to CSV files. ResolveSoftware picks the highest-confidence match
 * and checks its software identity against SeenRecords. It reuses catalog ids already held in
 * LicenseIdMap, ManufacturerIdMap and SeenIds, so each license, manufacturer and function row is
 * added once. The ref softwareId is the id stamped on new rows; for a repeated identity it is
 * replaced with the first recorded id. Each write method flushes its list past a threshold, keeps
 * the returned path and written flag, then clears the list.
 */
using EmbeddedResources.Decoding;
using ExportModels;
using Functions;
using SoftwareIdentities;
using LicenseSoftwareLinks;
using Licenses;
using Manufacturers;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using VersionCatalog.Extensions;

namespace CatalogExport
{
    internal partial class CatalogExporter
    {
        /// <summary>
        /// Returns null in two cases: the identity was already seen, in which case softwareId is
        /// rewritten to the earlier id, or an exception was caught and logged. Otherwise it returns
        /// a Software row; for an ignored status or a missing match, that row carries only the id
        /// and the status name.
        /// </summary>
        private Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.Software ResolveSoftware(SoftwareEntities.FingerprintMatch fingerprintMatch, ref Guid softwareId)
        {
            // Only the presence of a first fingerprint is checked. The throw sits outside the try,
            // so it reaches the caller instead of being logged and turned into null.
            var fingerprint = fingerprintMatch.Fingerprints?.FirstOrDefault();
            if (fingerprint == null)
                throw new InvalidOperationException(ResourceDecryptor.LoadEmbeddedString(966853037 ^ 966855021));

            // MaxBy picks the match with the highest Confidence; a null or empty Matches list
            // leaves match null.
            var match = fingerprintMatch.Matches?.MaxBy(x => x.Confidence);
            var matchVersion = match?.Version;

            try
            {
                // Ignored matches and fingerprints without any match skip every shared collection,
                // so no license, manufacturer or function rows are produced for them.
                if (fingerprintMatch.Status == FingerprintMatchStatus.Ignore || match is null)
                    return new Software()
                    {
                        SoftwareId = softwareId,
                        Status = Enum.GetName(typeof(FingerprintMatchStatus), fingerprintMatch.Status)
                    };
                // Stays null when the product has no manufacturer id, which leaves
                // Software.ManufacturerId empty.
                Guid? manufacturerTableId = null;
                if (match is not null)
                {
                    var identity = new SoftwareIdentity(matchVersion?.VersionId, match?.Version?.Product?.Name, match?.Version?.Product?.Manufacturer?.Name, matchVersion?.ProductVersion, Enum.GetName(typeof(FingerprintMatchStatus), fingerprintMatch?.Status), matchVersion?.DisplayLanguage, matchVersion?.Platform, softwareId);
                    if (identity == null)
                    {
                        Log.Error(ResourceDecryptor.LoadEmbeddedString(unchecked(-1409911593 + 1034952315) ^ -374957138));
                    }
                    // Identity equality decides duplicates. A repeat returns null before any
                    // license, manufacturer or function rows are added, and it hands back the
                    // softwareId of the first occurrence so the caller can point at that row.
                    if (SeenRecords.Contains(identity))
                    {
                        if (identity == null)
                        {
                            Log.Error(ResourceDecryptor.LoadEmbeddedString(2011998192 ^ 35457995 ^ 1978770701));
                        }
                        var seenIdentity = SeenRecords.FirstOrDefault(a => a.Equals(identity));
                        softwareId = seenIdentity.SoftwareId;
                        return null;
                    }

                    // A fresh LicenseId is generated every time, but it is replaced below when the
                    // catalog license is already mapped.
                    var license = new License()
                    {
                        LicenseId = Guid.NewGuid(),
                    };
                    bool hasLicense = false;
                    // The version-level license classification takes precedence over the
                    // product-level one, and only one of them is used. A null
                    // LicenseClassificationId makes .Value throw, and the catch turns that into a
                    // null result.
                    if (match?.Version?.LicenseClassification != null)
                    {
                        license.Title = match.Version.LicenseClassification.Name;
                        license.Description = match.Version.LicenseClassification.Description;
                        license.CatalogLicenseId = match.Version.LicenseClassification.LicenseClassificationId.Value;
                        hasLicense = true;
                    }
                    else if (match?.Version?.Product?.LicenseClassification != null)
                    {
                        license.Title = match.Version.Product.LicenseClassification.Name;
                        license.Description = match.Version.Product.LicenseClassification.Description;
                        license.CatalogLicenseId = match.Version.Product.LicenseClassification.LicenseClassificationId.Value;
                        hasLicense = true;
                    }

                    if (hasLicense)
                    {
                        // Example: the first software with catalog license X stores its new Guid
                        // A. A later one with X generates Guid B, which is swapped for A, so only
                        // one license row exists and both links use A.
                        if (!LicenseIdMap.ContainsKey(license.CatalogLicenseId))
                        {
                            LicenseRecords.Add(license);
                            LicenseIdMap.Add(license.CatalogLicenseId, license.LicenseId);
                        }
                        else
                        {
                            license.LicenseId = LicenseIdMap[license.CatalogLicenseId];
                        }
                        var softwareLicense = new LicenseSoftwareLink()
                        {
                            LicenseId = license.LicenseId,
                            SoftwareId = softwareId
                        };
                        // A link is added for every software that has a license, even when the
                        // license row itself was reused.
                        LicenseLinkRecords.Add(softwareLicense);
                    }

                    // Manufacturer rows follow the same catalog-id map pattern as licenses; the
                    // Guid created for a repeat is discarded in favour of the mapped one.
                    if (match?.Version?.Product?.Manufacturer?.ManufacturerId.HasValue == true)
                    {
                        var manufacturer = new Manufacturer()
                        {
                            CatalogManufacturerId = match.Version.Product.Manufacturer.ManufacturerId.Value,
                            HomePage = match.Version.Product.Manufacturer.Homepage,
                            Name = match.Version.Product.Manufacturer.Name,
                            ManufacturerId = Guid.NewGuid(),
                            LastModificationDate = match.Version.Product.Manufacturer.LastModificationDate
                        };
                        if (!ManufacturerIdMap.ContainsKey(manufacturer.CatalogManufacturerId))
                        {
                            ManufacturerRecords.Add(manufacturer);
                            ManufacturerIdMap.Add(manufacturer.CatalogManufacturerId, manufacturer.ManufacturerId);

                            manufacturerTableId = manufacturer.ManufacturerId;
                        }
                        else
                            manufacturerTableId = ManufacturerIdMap[manufacturer.CatalogManufacturerId];
                    }

                    // The identity is recorded only after licenses and manufacturers are handled,
                    // so a later duplicate finds it at the check above.
                    SeenRecords.Add(identity);
                }
                // Functions are deduplicated by FunctionId through SeenIds. A link row is still
                // added for each function of every resolved software, including functions without
                // an id.
                foreach (var f in match.Version?.Functions ?? [])
                {
                    if (f.FunctionId != null && f.FunctionId.HasValue && !SeenIds.Contains(f.FunctionId.Value))
                    {
                        var function = new Function()
                        {
                            FunctionId = f.FunctionId,
                            Title = f.Name,
                            Description = f.Description
                        };
                        FunctionRecords.Add(function);
                        SeenIds.Add(f.FunctionId.Value);
                    }

                    // IsMain is true only when the product's main function id equals this
                    // function's id; any missing part in that chain yields false.
                    var functionSoftware = new FunctionSoftwareLink()
                    {
                        SoftwareId = softwareId,
                        FunctionId = f.FunctionId,
                        IsMain = matchVersion?.Product?.MainFunction?.FunctionId?.Equals(f.FunctionId) ?? false
                    };
                    FunctionLinkRecords.Add(functionSoftware);
                }

                // Date fields are stored as strings, formatted with format strings loaded from
                // embedded resources. The latest-version fields come from match.LatestVersion
                // rather than from the matched version.
                Software ?software = new Software()
                {
                    SoftwareId = softwareId,
                    Status = Enum.GetName(typeof(FingerprintMatchStatus), fingerprintMatch.Status),
                    Edition = matchVersion?.Product?.Edition,
                    ExtendedSupportDateStatus = matchVersion?.GetExtendedSupportStatusName(),
                    ExtendedSupportDateClaim = matchVersion?.ExtendedSupportDateDetails?.GetClaimTypeName(),
                    ExtendedSupportDate = matchVersion?.GetExtendedSupportDate(),

                    Confidence = match?.Confidence,
                    ManufacturerId = manufacturerTableId,
                    VersionId = matchVersion?.VersionId,
                    ProductId = matchVersion?.Product?.ProductId,
                    Name = match?.Version?.Product?.Name,
                    Vendor = match?.Version?.Product?.Manufacturer?.Name,
                    Version = matchVersion?.ProductVersion,
                    Description = matchVersion?.Product?.Description,
                    Architecture = matchVersion?.Platform,
                    Language = matchVersion?.DisplayLanguage,
                    ProductPlatform = matchVersion?.Product?.Platform,
                    Website = matchVersion?.Product?.HomePage,
                    ProductFamily = matchVersion?.Product?.Family,
                    ReleaseDateStatus = matchVersion?.GetReleaseDateStatusName(),
                    ReleaseDateClaim = matchVersion?.ReleaseDateDetails.GetClaimTypeName(),
                    ReleaseDate = matchVersion?.GetReleaseDate()?.ToString(ResourceDecryptor.LoadEmbeddedString(729990012 ^ 1480128635 ^ 1941582475)),
                    EndOfLifeDateStatus = matchVersion?.GetEndOfLifeStatusName(),
                    EndOfLifeDateClaim = matchVersion?.EndOfLifeDateDetails?.GetClaimTypeName(),
                    EndOfLifeDate = matchVersion?.GetEndOfLifeDate()?.ToString(ResourceDecryptor.LoadEmbeddedString(1892392585 ^ 1892390661)),
                    Support = matchVersion?.GetEndOfLifeText(ResourceDecryptor.LoadEmbeddedString(2145790642 ^ 2145788734)),
                    License = matchVersion.GetLicenseClassificationName(),
                    CommercialModel = matchVersion.CommercialModel,
                    CustomAttributes = matchVersion.MergeCustomAttributes(Log),
                    LatestReleaseDate = match?.LatestVersion?.ReleaseDate?.ToString(ResourceDecryptor.LoadEmbeddedString(741152849 ^ 741151197)),
                    LatestVersion = match?.LatestVersion?.ProductVersion,
                    VersionLastModificationDate = matchVersion?.LastModificationDate,
                    ProductLastModificationDate = matchVersion?.Product?.LastModificationDate,
                };
                return software;
            }
            catch (Exception e)
            {
                // Any failure while building records is logged with its message, inner message and
                // stack trace, then swallowed. Records already added to the shared lists before
                // the failure stay there.
                Log.Error(ResourceDecryptor.LoadEmbeddedString(unchecked(-243375639 - 1265088762) ^ -1508466357));
                Log.Error(e.Message);
                if (e.InnerException != null)
                {
                    Log.Error(e.InnerException?.Message);
                }
                Log.Error(e.StackTrace);
            }
            return null;
        }

        private async Task RunAsync()
        {
            // Only the ignore-reason export is awaited here.
            await ExportIgnoreReasonsAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// countToWrite is a threshold: the buffer is written only when it holds more items than
        /// that. The default 0 flushes any non-empty buffer; with 1000, nothing is written at
        /// exactly 1000 items, but a write happens at 1001.
        /// </summary>
        private async Task WriteVulnerabilitiesAsync(int countToWrite = 0)
        {
            if (VulnerabilityItems.Count > countToWrite)
            {
                // The current written flag and stored path are passed to the helper, and the
                // returned file path is kept for the next call.
                System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(VulnerabilityItems, ResourceDecryptor.LoadEmbeddedString(987776648 >> 5 ^ 30869710), VulnerabilitiesWritten, VulnerabilityFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                VulnerabilityFilePath = swFile.FullName;
                VulnerabilitiesWritten = true;
                // Clearing after the write keeps items from being written twice; if the write
                // throws, the buffer is kept.
                VulnerabilityItems.Clear();
            }
        }
        /// <summary>
        /// Same threshold-and-flush pattern as WriteVulnerabilitiesAsync, applied to link records
        /// with their own path and written flag.
        /// </summary>
        private async Task WriteVulnerabilityLinksAsync(int countToWrite = 0)
        {
            if (VulnerabilityLinkRecords.Count > countToWrite)
            {
                System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(VulnerabilityLinkRecords, ResourceDecryptor.LoadEmbeddedString(417103275 ^ 417101591), VulnerabilityLinksWritten, VulnerabilityLinkFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                VulnerabilityLinkFilePath = swFile.FullName;
                VulnerabilityLinksWritten = true;
                VulnerabilityLinkRecords.Clear();
            }
        }
    }
}
