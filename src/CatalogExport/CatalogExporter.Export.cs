/*
 * Streams software batches from PrepareSoftwareExport, collects fingerprints for each batch in
 * parallel, maps them to product matches and turns each distinct match into software, summary,
 * UNSPSC and optionally vulnerability records in the class's shared collections. After each match
 * the accumulated records are handed to the Write*Async methods with PageSize, and after the last
 * batch everything left is written with 0. Vulnerability names are buffered in NameIdPairs and
 * resolved in pages, with one more fetch for the remainder after the loop. Paths from GetFilePaths
 * are then added to the written-file list and returned. On any exception, including cancellation,
 * the directories of those files are deleted and the exception is rethrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FingerprintModels;
using Newtonsoft.Json.Linq;
using Calsafen.GalbeFen.DataHub.Shared.Helpers;
using SoftwareEntities;

namespace CatalogExport;

internal partial class CatalogExporter
{
    /// <summary>
    /// Exports the catalog software batch by batch and returns the paths of the written files.
    /// Removes the directories of the written files if the export fails.
    /// </summary>
    /// <returns>List of written file paths</returns>
    private async Task<IList<string>> PerformCatalogImportAndReturnFiles()
    {
        // Everything, including the rethrow from the WebException handler and cancellation, lands
        // in the outer catch, so any failure removes output written so far.
        try
        {
            // WithCancellation passes the token to the async enumerator, so cancellation can also
            // stop the batch stream itself.
            await foreach (var softwares in PrepareSoftwareExport().WithCancellation(CancelToken))
            {
                // A new collector per batch keeps fingerprints from earlier batches out of this
                // batch's mapping request.
                var collector = new FingerprintCollector();
                CancelToken.ThrowIfCancellationRequested();

                await StatusReporter.ReportProgressAsync(GetProgress()).ConfigureAwait(false);

                // Parallel.ForEach calls Collect from several threads at once, so the target must
                // be a thread-safe bag, and a fresh one per batch.
                collector.Fingerprints = new ConcurrentBag<Fingerprint>();

                // Collect fingerprints in parallel
                Parallel.ForEach(softwares, collector.Collect);

                try
                {
                    // ToList snapshots the bag; ConcurrentBag does not keep insertion order, so
                    // the order of fingerprints sent can differ between runs.
                    var matches = await MapFingerprintsAsync(collector.Fingerprints.ToList()).ConfigureAwait(false);
                    // A null result skips only this batch, and the loop goes on with the next one.
                    if (matches == null)
                        continue;

                    Log.Debug($"Matched {matches.Count} products from {collector.Fingerprints.Count} fingerprints.");

                    // Skip products sharing a fingerprint with a product already taken
                    var uniqueMatches = new List<FingerprintMatch>();
                    // Holds every RefKey already claimed within this batch; it is rebuilt per
                    // batch, so duplicates across batches are not caught here.
                    var refKeys = new HashSet<string>();

                    // The first match to claim a RefKey wins. Example: A has r1, r2 and B has r2,
                    // r3, so A is kept, B is skipped on r2, and r3 stays unclaimed for later
                    // matches.
                    foreach (var match in matches)
                    {
                        var duplicate = false;

                        foreach (var fingerprint in match.Fingerprints)
                        {
                            if (refKeys.Contains(fingerprint.RefKey))
                            {
                                Log.Debug("Skipping product with duplicate fingerprint " + fingerprint.RefKey + ".");
                                duplicate = true;
                                break;
                            }
                        }

                        if (!duplicate)
                        {
                            uniqueMatches.Add(match);
                            // All of the kept match's keys are claimed only after the check has
                            // passed, so a match never blocks itself.
                            refKeys.UnionWith(match.Fingerprints.Select(fingerprint => fingerprint.RefKey));
                        }
                    }

                    foreach (var match in uniqueMatches)
                    {
                        CancelToken.ThrowIfCancellationRequested();

                        // softwareId is passed by ref, so ResolveSoftware can replace this fresh
                        // Guid; the value after the call is the one used for summaries and CVE
                        // pairs.
                        var softwareId = Guid.NewGuid();
                        var software = ResolveSoftware(match, ref softwareId);
                        var isMissing = software == null;

                        // Summary and UNSPSC records are added even when no software was resolved;
                        // only the software and vulnerability steps below are skipped.
                        SummaryRecords.AddRange(EnumerateSummaryRecords(match.Fingerprints, softwareId, match.IgnoreReason));
                        UnspscRecords.AddRange(CollectUnspscEntries(software, match, isMissing));

                        if (isMissing)
                            continue;

                        SoftwareItems.Add(software);

                        // displayName feeds only the debug message after a CVE fetch.
                        if (GetCollectVulnerabilities())
                        {
                            var displayName = software.Name;
                            if (!string.IsNullOrEmpty(software.Version))
                                displayName = displayName + " " + software.Version;

                            if (match.Vulnerabilities != null && match.Vulnerabilities.Any())
                            {
                                foreach (var names in match.Vulnerabilities.Values)
                                {
                                    foreach (var name in names)
                                    {
                                        // SeenCveIds spans the whole export, so each CVE name is
                                        // paired only with the first software that reports it, and
                                        // later software with the same name gets no pair.
                                        if (!SeenCveIds.Contains(name))
                                        {
                                            NameIdPairs.Add(new KeyValuePair<string, Guid>(name, softwareId));
                                            SeenCveIds.Add(name);
                                        }
                                    }
                                }
                            }

                            // The fetch runs only once the buffer is larger than PageSize. With a
                            // PageSize of 500 it runs at 501 pairs, and smaller remainders wait
                            // for the fetch after the loop.
                            if (NameIdPairs.Count > PageSize)
                            {
                                // The CWE, vulnerability and link records below are built from
                                // this page of CVEs.
                                var cves = await FetchVulnerabilitiesAsync().ConfigureAwait(false);

                                if (cves.Any())
                                {
                                    CweItems.AddRange(ExtractDistinctCwes(cves));
                                    VulnerabilityItems.AddRange(await ConvertCveEntitiesAsync(cves).ConfigureAwait(false));
                                    VulnerabilityLinkRecords.AddRange(await CreateVulnerabilityLinksAsync().ConfigureAwait(false));
                                    Log.Debug($"Done matching CVE for {cves.Count} CVEs for ... {displayName}");
                                }

                                // Cleared even when no CVEs came back, so those names are not
                                // requested again; SeenCveIds still blocks them.
                                NameIdPairs.Clear();
                            }

                            // Each match ends with every Write*Async called with PageSize; the
                            // pass after the loop calls them again with 0.
                            await WriteCwesAsync(PageSize).ConfigureAwait(false);
                            await WriteVulnerabilitiesAsync(PageSize).ConfigureAwait(false);
                            await WriteVulnerabilityLinksAsync(PageSize).ConfigureAwait(false);
                        }

                        await WriteSoftwareAsync(PageSize).ConfigureAwait(false);
                        await WriteFunctionsAsync(PageSize).ConfigureAwait(false);
                        await WriteFunctionLinksAsync(PageSize).ConfigureAwait(false);
                        await WriteManufacturersAsync(PageSize).ConfigureAwait(false);
                        await WriteLicensesAsync(PageSize).ConfigureAwait(false);
                        await WriteLicenseLinksAsync(PageSize).ConfigureAwait(false);
                        await WriteUnspscAsync(PageSize).ConfigureAwait(false);
                        await WriteUnspscLinksAsync(PageSize).ConfigureAwait(false);
                        await WriteSummariesAsync(PageSize).ConfigureAwait(false);
                    }
                }
                catch (WebException wex)
                {
                    JObject browseInfoJson;

                    // The response body, if any, is parsed only so its "message" field can be
                    // added to the rethrown exception.
                    if (wex.Response != null)
                    {
                        using var r = new StreamReader(wex.Response.GetResponseStream());

                        var raw = await r.ReadToEndAsync();

                        if (!string.IsNullOrEmpty(raw))
                        {
                            try
                            {
                                browseInfoJson = JObject.Parse(raw);
                            }
                            catch (Exception)
                            {
                                // A body that is not valid JSON is replaced by a fixed JSON object
                                // built from this template string.
                                var instance = "${baseUrl}/rest/2.0/repos/example_repo/path/example_file/?bi";
                                browseInfoJson = JObject.Parse("{\n    \"type\": \"file\",\n    \"browseUrl\": \"" + instance + "\",\n    \"presentationUrl\": \"" + instance + "\"\n}");
                            }
                        }
                        else
                        {
                            // An empty body and a missing response both fall back to the same
                            // fixed JSON object.
                            browseInfoJson = JObject.Parse("{\n    \"type\": \"fetch_failed\",\n    \"browseUrl\": \"\",\n    \"presentationUrl\": \"\"\n}");
                        }
                    }
                    else
                    {
                        browseInfoJson = JObject.Parse("{\n    \"type\": \"fetch_failed\",\n    \"browseUrl\": \"\",\n    \"presentationUrl\": \"\"\n}");
                    }

                    Log.Debug(wex.Message);
                    Log.Debug(wex.InnerException?.ToString());
                    Log.Debug(wex.StackTrace);
                    Log.Debug("---------------------------------------------------------");

                    // When this returns true, the error is only logged and the next batch
                    // continues; this batch's matches are lost.
                    if (GetShouldRaiseException())
                    {
                        Log.Warn($"Retrying file download in {GetBatchLimit()} seconds...");
                    }
                    else
                    {
                        // The thrown exception leaves both loops and reaches the outer catch,
                        // which deletes output before rethrowing.
                        throw new Exception(wex.Message + JsonHelper.GetString(browseInfoJson, "message", null));
                    }
                }
            }

            // Checked after the last batch so that the final fetch and the writes do not start
            // once cancellation was requested.
            CancelToken.ThrowIfCancellationRequested();

            await StatusReporter.ReportProgressAsync(ProgressLimit).ConfigureAwait(false);

            // Flushes the last pairs that never exceeded PageSize inside the loop.
            if (NameIdPairs.Count > 0)
            {
                var cves = await FetchVulnerabilitiesAsync().ConfigureAwait(false);

                if (cves.Any())
                {
                    CweItems.AddRange(ExtractDistinctCwes(cves));
                    VulnerabilityItems.AddRange(await ConvertCveEntitiesAsync(cves).ConfigureAwait(false));
                    VulnerabilityLinkRecords.AddRange(await CreateVulnerabilityLinksAsync().ConfigureAwait(false));
                }

                NameIdPairs.Clear();
            }

            CancelToken.ThrowIfCancellationRequested();

            await RunAsync().ConfigureAwait(false);

            // The same writers as in the loop, now with 0, so records still held below PageSize
            // get written.
            await WriteSoftwareAsync(0).ConfigureAwait(false);
            await WriteVulnerabilitiesAsync(0).ConfigureAwait(false);
            await WriteCwesAsync(0).ConfigureAwait(false);
            await WriteFunctionsAsync(0).ConfigureAwait(false);
            await WriteFunctionLinksAsync(0).ConfigureAwait(false);
            await WriteVulnerabilityLinksAsync(0).ConfigureAwait(false);
            await WriteLicensesAsync(0).ConfigureAwait(false);
            await WriteLicenseLinksAsync(0).ConfigureAwait(false);
            await WriteManufacturersAsync(0).ConfigureAwait(false);
            await WriteUnspscAsync(0).ConfigureAwait(false);
            await WriteUnspscLinksAsync(0).ConfigureAwait(false);
            await WriteSummariesAsync(0).ConfigureAwait(false);

            // Null entries from GetFilePaths are skipped, so the returned list holds only real
            // paths.
            foreach (var value in GetFilePaths())
            {
                if (value != null)
                    GetWrittenFiles().Add(value);
            }

            // Sizes of the shared lookup sets and maps, logged once at the end for diagnostics.
            Log.Debug($"Export finished with {SeenRecords.Count} seen records.");
            Log.Debug($"Export finished with {SeenCveIds.Count} vulnerability names.");
            Log.Debug($"Export finished with {ProcessedNames.Count} processed names.");
            Log.Debug($"Export finished with {SeenIds.Count} seen identifiers.");
            Log.Debug($"Export finished with {ManufacturerIdMap.Count} reverse identifier entries.");
            Log.Debug($"Export finished with {LicenseIdMap.Count} identifier entries.");

            return GetWrittenFiles();
        }
        catch (Exception)
        {
            // Remove partially written output before passing the error on
            try
            {
                // Merges the written-file list with the current file paths, so files not yet moved
                // into that list at failure time are cleaned up as well.
                var files = new List<string>();
                files.AddRange(GetWrittenFiles());

                foreach (var value in GetFilePaths())
                {
                    if (value != null)
                        files.Add(value);
                }

                // Each deletion is guarded on its own, so one failing directory does not stop the
                // others from being removed.
                foreach (var file in files)
                {
                    try
                    {
                        // The whole containing directory is deleted recursively, not just the
                        // file. When several files share a directory, the Exists check skips it
                        // after its first deletion.
                        var directory = Path.GetDirectoryName(file);
                        if (Directory.Exists(directory))
                            Directory.Delete(directory, true);
                    }
                    catch
                    {
                        // Ignore cleanup failures
                    }
                }
            }
            catch
            {
                // Ignore cleanup failures
            }

            // A bare throw rethrows the original exception with its stack trace once cleanup is
            // done, whether or not the cleanup worked.
            throw;
        }
    }
}
