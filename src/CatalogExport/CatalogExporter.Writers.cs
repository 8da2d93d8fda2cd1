/*
 * Fetches CVE and fingerprint-match data from an API rooted at GetApiBaseUrl and buffers catalog
 * records of several kinds into CSV files. The ten batched writers share one pattern: records
 * collect in a list field, and once its count exceeds the given threshold they go through
 * CsvWriterReaderHelper.WriteRecordsAsync. Each writer then stores the returned file path, sets
 * its Written flag and clears the list. Later calls pass that path and flag back, so each record
 * kind goes to one file across many batches. Ignore reasons are fetched and written in a single
 * pass.
 */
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
        /// <summary>
        /// Sends the Key of every NameIdPairs entry as a list of strings and returns the API's list
        /// of CveEntity. The base URL's trailing slashes are trimmed before the embedded path is
        /// appended, so a base ending in "/" does not yield a doubled separator.
        /// </summary>
        private async Task<IList<CveEntity>> FetchCvesAsync()
        {
            string url = string.Concat(GetApiBaseUrl().TrimEnd('/'), ResourceDecryptor.LoadEmbeddedString(-1191242686 ^ -1191233044));
            return await ApiClient.SendAsync<IList<string>, IList<CveEntity>>(NameIdPairs.Select(pair => pair.Key).ToList(), url, ResourceDecryptor.LoadEmbeddedString(-1011433363 ^ -1011421819)).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the query URL from the base, an embedded path and flag settings, then posts the
        /// given fingerprints and returns the matches.
        /// </summary>
        private async Task<List<FingerprintMatch>> FetchFingerprintMatchesAsync(List<Fingerprint> fingerprints)
        {
            string url = string.Concat(GetApiBaseUrl().TrimEnd('/'), ResourceDecryptor.LoadEmbeddedString(-959551361 ^ -959560309));
            // The flag is inverted before formatting, so GetIncludeDetails() returning true
            // appends "False", and false appends "True".
            url += $"{ResourceDecryptor.LoadEmbeddedString(unchecked(1070685514 + 1012456119) ^ 2083132969)}{!GetIncludeDetails()}";
            // Interpolating a bool writes "True" or "False" with no inversion, unlike the line
            // above.
            url += $"{ResourceDecryptor.LoadEmbeddedString(-1960095389 >> 6 ^ -30637189)}{GetCollectVulnerabilities()}";
            url += ResourceDecryptor.LoadEmbeddedString(unchecked(-138655021 - -423110847) ^ 284450280);
            url += ResourceDecryptor.LoadEmbeddedString(417103275 ^ 417092371);
            // The target segment is added only for a non-null, non-empty task target; otherwise
            // the URL ends after the fixed segments above.
            if (!string.IsNullOrEmpty(GetTaskTarget()))
            {
                url = string.Concat(url, ResourceDecryptor.LoadEmbeddedString(834177733 ^ 834184647), GetTaskTarget());
            }

            // This await has no ConfigureAwait(false), unlike the other awaits in this file, so it
            // resumes on any captured context.
            return await ApiClient.SendAsync<List<Fingerprint>, List<FingerprintMatch>>(fingerprints, url, ResourceDecryptor.LoadEmbeddedString(unchecked(-1409911593 + 1034952315) ^ -374948166));
        }

        /// <summary>
        /// Writes ignore reasons to IgnoreReasonFilePath in one pass. A BadRequest is only a
        /// warning, other WebExceptions are logged as errors, and any other exception type reaches
        /// the caller.
        /// </summary>
        private async Task ExportIgnoreReasonsAsync()
        {
            try
            {
                List<IgnoreReason>? ignoreReasons = await ApiClient.FetchItemsAsync(ResourceDecryptor.LoadEmbeddedString(-47001543 >> 1 ^ -23509246)).ConfigureAwait(false);
                // A null or empty result writes nothing and leaves IgnoreReasonFilePath as it was.
                if (ignoreReasons != null && ignoreReasons.Any())
                {
                    Log.Debug($"{ResourceDecryptor.LoadEmbeddedString(1126668022 ^ 1126677724)}{ignoreReasons?.Count ?? 0}{ResourceDecryptor.LoadEmbeddedString(-47001543 >> 1 ^ -23510412)}");
                    // Passes false in the position where the batched writers pass their Written
                    // flag.
                    System.IO.FileInfo fileInfo = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(ignoreReasons, ResourceDecryptor.LoadEmbeddedString(1126668022 ^ 1126669414), false, IgnoreReasonFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                    // Keeps the path the helper actually wrote, which later steps read from the
                    // field.
                    IgnoreReasonFilePath = fileInfo.FullName;
                }
            }
            catch (WebException wex)
            {
                // Only an HttpWebResponse carrying status 400 takes the warning branch; a
                // WebException with no response, such as a connection failure, goes to the error
                // branch.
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

                /// <summary>
                /// Flushes SoftwareItems only when its count is strictly above countToWrite. With a
                /// threshold of 1000, 1000 buffered items stay and 1001 are written. A threshold of
                /// 0 flushes any non-empty buffer.
                /// </summary>
                private async Task WriteSoftwareAsync(int countToWrite)
                {
                    if (SoftwareItems.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(SoftwareItems, ResourceDecryptor.LoadEmbeddedString(-1082722564 ^ -1082720812), SoftwareWritten, SoftwareFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        // Reusing the returned path lets the next batch target the same file.
                        SoftwareFilePath = swFile.FullName;
                        // Set after the first write and passed on later calls, so later batches
                        // reach the helper with true instead of false.
                        SoftwareWritten = true;
                        // Clearing comes last, so if the write throws, the buffered records stay
                        // for a retry rather than being lost.
                        SoftwareItems.Clear();
                    }
                }

                /// <summary>
                /// Same threshold, path and flag pattern as WriteSoftwareAsync, applied to
                /// FunctionRecords.
                /// </summary>
                private async Task WriteFunctionsAsync(int countToWrite)
                {
                    if (FunctionRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(FunctionRecords, ResourceDecryptor.LoadEmbeddedString(1124630466 ^ 1124627710), FunctionsWritten, FunctionFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        FunctionFilePath = swFile.FullName;
                        FunctionsWritten = true;
                        FunctionRecords.Clear();
                    }
                }

                /// <summary>
                /// Same pattern, applied to CweItems with CweFilePath and CwesWritten.
                /// </summary>
                private async Task WriteCwesAsync(int countToWrite)
                {
                    if (CweItems.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(CweItems, ResourceDecryptor.LoadEmbeddedString(-1011433363 ^ -1011430643), CwesWritten, CweFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        CweFilePath = swFile.FullName;
                        CwesWritten = true;
                        CweItems.Clear();
                    }
                }

                /// <summary>
                /// Same pattern for FunctionLinkRecords, but it passes null where the other writers
                /// pass ConfigureColumn.
                /// </summary>
                private async Task WriteFunctionLinksAsync(int countToWrite)
                {
                    if (FunctionLinkRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(FunctionLinkRecords, ResourceDecryptor.LoadEmbeddedString(1017021109 ^ 1017024191), FunctionLinksWritten, FunctionLinkFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, null).ConfigureAwait(false);
                        FunctionLinkFilePath = swFile.FullName;
                        FunctionLinksWritten = true;
                        FunctionLinkRecords.Clear();
                    }
                }

                /// <summary>
                /// Same pattern, applied to ManufacturerRecords.
                /// </summary>
                private async Task WriteManufacturersAsync(int countToWrite)
                {
                    if (ManufacturerRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(ManufacturerRecords, ResourceDecryptor.LoadEmbeddedString(unchecked(-(1117721470)) ^ -1117722906), ManufacturersWritten, ManufacturerFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        ManufacturerFilePath = swFile.FullName;
                        ManufacturersWritten = true;
                        ManufacturerRecords.Clear();
                    }
                }

                /// <summary>
                /// Same pattern, applied to LicenseRecords.
                /// </summary>
                private async Task WriteLicensesAsync(int countToWrite)
                {
                    if (LicenseRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(LicenseRecords, ResourceDecryptor.LoadEmbeddedString(unchecked(-1735251849 + -2089353525) ^ 470363474), LicensesWritten, LicenseFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        LicenseFilePath = swFile.FullName;
                        LicensesWritten = true;
                        LicenseRecords.Clear();
                    }
                }

                /// <summary>
                /// Same pattern, applied to LicenseLinkRecords.
                /// </summary>
                private async Task WriteLicenseLinksAsync(int countToWrite)
                {
                    if (LicenseLinkRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(LicenseLinkRecords, ResourceDecryptor.LoadEmbeddedString(1532167178 ^ 1532169784), LicenseLinksWritten, LicenseLinkFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        LicenseLinkFilePath = swFile.FullName;
                        LicenseLinksWritten = true;
                        LicenseLinkRecords.Clear();
                    }
                }

                /// <summary>
                /// Same pattern, applied to UnspscRecords.
                /// </summary>
                private async Task WriteUnspscAsync(int countToWrite)
                {
                    if (UnspscRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(UnspscRecords, ResourceDecryptor.LoadEmbeddedString(-124562132 >> 4 ^ -7782872), UnspscWritten, UnspscFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        UnspscFilePath = swFile.FullName;
                        UnspscWritten = true;
                        UnspscRecords.Clear();
                    }
                }

                /// <summary>
                /// The buffer is SoftwareUnspscRecords, while the flag and path are
                /// UnspscLinksWritten and UnspscLinkFilePath; a change to one name needs the others
                /// kept in step.
                /// </summary>
                private async Task WriteUnspscLinksAsync(int countToWrite)
                {
                    if (SoftwareUnspscRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(SoftwareUnspscRecords, ResourceDecryptor.LoadEmbeddedString(2011998192 ^ 35457995 ^ 1978771361), UnspscLinksWritten, UnspscLinkFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        UnspscLinkFilePath = swFile.FullName;
                        UnspscLinksWritten = true;
                        SoftwareUnspscRecords.Clear();
                    }
                }

                /// <summary>
                /// Same pattern, applied to SummaryRecords; a final call with 0 writes any
                /// remaining summaries.
                /// </summary>
                private async Task WriteSummariesAsync(int countToWrite)
                {
                    if (SummaryRecords.Count > countToWrite)
                    {
                        System.IO.FileInfo swFile = await Calsafen.GalbeFen.DataHub.Shared.Helpers.CsvWriterReaderHelper.WriteRecordsAsync(SummaryRecords, ResourceDecryptor.LoadEmbeddedString(unchecked(-(1174581481)) ^ -1174584099), SummariesWritten, SummaryFilePath, CancelToken, AgentConfiguration.TemporaryFilesDirectory, ConfigureColumn).ConfigureAwait(false);
                        SummaryFilePath = swFile.FullName;
                        SummariesWritten = true;
                        SummaryRecords.Clear();
                    }
                }
            }
}
