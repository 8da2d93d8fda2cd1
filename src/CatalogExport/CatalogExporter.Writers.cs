using EmbeddedResources.Decoding;
using FingerprintModels;
using IgnoreReasons;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software;
using SoftwareEntities;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace CatalogExport
{
    internal partial class CatalogExporter
    {
        private async Task<IList<CveEntity>> FetchCvesAsync()
        {
            string url = string.Concat(GetTenantId().TrimEnd('/'), ResourceDecryptor.LoadEmbeddedString(-1191242686 ^ -1191233044));
            return await ApiClient.SendAsync<IList<string>, IList<CveEntity>>(NameIdPairs.Select(pair => pair.Key).ToList(), url, ResourceDecryptor.LoadEmbeddedString(-1011433363 ^ -1011421819)).ConfigureAwait(false);
        }

        private async Task<List<FingerprintMatch>> FetchFingerprintMatchesAsync(List<Fingerprint> fingerprints)
        {
            string url = string.Concat(GetTenantId().TrimEnd('/'), ResourceDecryptor.LoadEmbeddedString(-959551361 ^ -959560309));
            url += $"{ResourceDecryptor.LoadEmbeddedString(unchecked(1070685514 + 1012456119) ^ 2083132969)}{!GetIncludeDetails()}";
            url += $"{ResourceDecryptor.LoadEmbeddedString(-1960095389 >> 6 ^ -30637189)}{GetUseCache()}";
            url += ResourceDecryptor.LoadEmbeddedString(unchecked(-138655021 - -423110847) ^ 284450280);
            url += ResourceDecryptor.LoadEmbeddedString(417103275 ^ 417092371);
            if (!string.IsNullOrEmpty(GetTaskTarget()))
            {
                url = string.Concat(url, ResourceDecryptor.LoadEmbeddedString(834177733 ^ 834184647), GetTaskTarget());
            }

            return await ApiClient.SendAsync<List<Fingerprint>, List<FingerprintMatch>>(fingerprints, url, ResourceDecryptor.LoadEmbeddedString(unchecked(-1409911593 + 1034952315) ^ -374948166));
        }

        private async Task ExportReportAsync()
        {
            try
            {
                List<IgnoreReason>? differences = await ApiClient.FetchItemsAsync(ResourceDecryptor.LoadEmbeddedString(-47001543 >> 1 ^ -23509246)).ConfigureAwait(false);
                if (differences != null && differences.Any())
                {
                    Log.Debug($"{ResourceDecryptor.LoadEmbeddedString(1126668022 ^ 1126677724)}{differences?.Count ?? 0}{ResourceDecryptor.LoadEmbeddedString(-47001543 >> 1 ^ -23510412)}");
                    System.IO.FileInfo fileInfo = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(differences, ResourceDecryptor.LoadEmbeddedString(1126668022 ^ 1126669414), false, ProductCode, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                    ProductCode = fileInfo.FullName;
                }
            }
            catch (WebException wex)
            {
                if (wex.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.BadRequest)
                {
                    Log.Warn(ResourceDecryptor.LoadEmbeddedString(unchecked(1913033188 + 1637440709) ^ -744504307));
                }
                else
                {
                    Log.Error(ResourceDecryptor.LoadEmbeddedString(-1191242686 ^ -1191232740));
                    Log.Error(wex.Message);
                }
            }
        }

                private async Task WriteItemsAsync(int countToWrite)
                {
                    if (SoftwareItems.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(SoftwareItems, ResourceDecryptor.LoadEmbeddedString(-1082722564 ^ -1082720812), IncludeEditions, ProductLanguage, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        ProductLanguage = swFile.FullName;
                        IncludeEditions = true;
                        SoftwareItems.Clear();
                    }
                }

                private async Task WriteDetailsAsync(int countToWrite)
                {
                    if (LicenseRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(LicenseRecords, ResourceDecryptor.LoadEmbeddedString(1124630466 ^ 1124627710), IsIncremental, ProductCategory, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        ProductCategory = swFile.FullName;
                        IsIncremental = true;
                        LicenseRecords.Clear();
                    }
                }

                private async Task WriteSummaryAsync(int countToWrite)
                {
                    if (CweItems.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(CweItems, ResourceDecryptor.LoadEmbeddedString(-1011433363 ^ -1011430643), IncludeLicenses, ProductVersion, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        ProductVersion = swFile.FullName;
                        IncludeLicenses = true;
                        CweItems.Clear();
                    }
                }

                private async Task WriteTrailerAsync(int countToWrite)
                {
                    if (PatchRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(PatchRecords, ResourceDecryptor.LoadEmbeddedString(1017021109 ^ 1017024191), IncludeVendors, ProductSku, CancelToken, AgentConfiguration.TemporaryFilesDirectory, null).ConfigureAwait(false);
                        ProductSku = swFile.FullName;
                        IncludeVendors = true;
                        PatchRecords.Clear();
                    }
                }

                private async Task WriteHeaderAsync(int countToWrite)
                {
                    if (TagRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(TagRecords, ResourceDecryptor.LoadEmbeddedString(unchecked(-(1117721470)) ^ -1117722906), IncludeTags, ProductEdition, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        ProductEdition = swFile.FullName;
                        IncludeTags = true;
                        TagRecords.Clear();
                    }
                }

                private async Task WriteRowsAsync(int countToWrite)
                {
                    if (EditionRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(EditionRecords, ResourceDecryptor.LoadEmbeddedString(unchecked(-1735251849 + -2089353525) ^ 470363474), IncludeFiles, ProductFamily, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        ProductFamily = swFile.FullName;
                        IncludeFiles = true;
                        EditionRecords.Clear();
                    }
                }

                private async Task WriteRowsBatchAsync(int countToWrite)
                {
                    if (VendorRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(VendorRecords, ResourceDecryptor.LoadEmbeddedString(1532167178 ^ 1532169784), IncludeCwe, ProductRegion, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        ProductRegion = swFile.FullName;
                        IncludeCwe = true;
                        VendorRecords.Clear();
                    }
                }

                private async Task WriteFooterAsync(int countToWrite)
                {
                    if (SoftwareRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(SoftwareRecords, ResourceDecryptor.LoadEmbeddedString(-124562132 >> 4 ^ -7782872), SkipUnknownDrivers, ProductChannel, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        ProductChannel = swFile.FullName;
                        SkipUnknownDrivers = true;
                        SoftwareRecords.Clear();
                    }
                }

                private async Task WriteTotalsAsync(int countToWrite)
                {
                    if (SoftwareFileRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(SoftwareFileRecords, ResourceDecryptor.LoadEmbeddedString(2011998192 ^ 35457995 ^ 1978771361), SkipSystemPackages, ProductSource, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        ProductSource = swFile.FullName;
                        SkipSystemPackages = true;
                        SoftwareFileRecords.Clear();
                    }
                }

                private async Task WriteChecksumAsync(int countToWrite)
                {
                    if (ProductRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(ProductRecords, ResourceDecryptor.LoadEmbeddedString(unchecked(-(1174581481)) ^ -1174584099), ForceRefresh, ProductNotes, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        ProductNotes = swFile.FullName;
                        ForceRefresh = true;
                        ProductRecords.Clear();
                    }
                }
            }
}
