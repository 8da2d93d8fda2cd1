/*
 * Turns the exporter's CVE lists into vulnerability rows and distinct CWE rows, maps software
 * records to fingerprints and fingerprint matches, and emits one summary row per fingerprint tied
 * to a catalog software id. ExtractDistinctCwes shares the exporter's ProcessedNames set, so a CWE
 * id emitted once is skipped by every later call on the same instance. The async methods here only
 * load a state machine with its owner and inputs, start it and return its task; the work happens
 * in that machine's MoveNext. CollectorOptionsScope reports progress through its owner, keeping
 * the higher of the current and new values and clamping new values to between 5 and ProgressLimit.
 */
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CatalogExport
{
    internal partial class CatalogExporter
    {
        /// <summary>
        /// Takes the CWE of each CVE that has one with a non-null id, keeps only ids not yet in
        /// ProcessedNames, and maps those to SoftwareCwe rows. ProcessedNames is a field of the
        /// exporter, so ids from earlier calls are skipped too: for CVEs whose CWE ids are A, A and
        /// B, a first call returns two rows (A, B) and a second call with the same list returns
        /// none.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareCwe> ExtractDistinctCwes(System.Collections.Generic.IList<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity> vulnerabilities)
        {
            System.Collections.Generic.List<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CweEntity> cwes = new System.Collections.Generic.List<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CweEntity>();
            // CVEs whose Cwe or Cwe.Id is null are filtered out before the duplicate check, so
            // ProcessedNames is never asked about a null id here.
            foreach (Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CweEntity cwe in vulnerabilities.Where((Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity cve) => cve.Cwe != null && cve.Cwe.Id != null).Select((Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity cve) => cve.Cwe))
            {
                // The id is added to ProcessedNames as soon as its CWE is kept, which also drops
                // repeats inside this one list, not only across calls.
                if (!ProcessedNames.Contains(cwe.Id))
                {
                    cwes.Add(cwe);
                    ProcessedNames.Add(cwe.Id);
                }
            }
            // ToList runs the projection once now, so enumerating the result several times does
            // not build new SoftwareCwe objects each time.
            return cwes.Select((Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CweEntity item) => new Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareCwe
            {
                CweId = item.Id,
                Name = item.Name,
                Description = item.Description
            }).ToList();
        }

        /// <summary>
        /// Loads a state machine with this exporter as owner and state -1, then Builder.Start runs
        /// its first MoveNext synchronously on the calling thread; the returned task completes when
        /// the machine calls SetResult or SetException.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CatalogExporter.FetchCvesStateMachine))]
        private System.Threading.Tasks.Task<System.Collections.Generic.IList<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity>> FetchVulnerabilitiesAsync()
        {
            CatalogExporter.FetchCvesStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<System.Collections.Generic.IList<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity>>.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            // The machine is a struct passed by ref, and the builder boxes it if it has to
            // suspend, so every field has to be set before Start; assignments made after Start
            // would not reach the boxed copy.
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Same launch steps as FetchVulnerabilitiesAsync, except that the fingerprint list is
        /// stored on the machine before Start so the mapping works on the list passed in.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CatalogExporter.FetchFingerprintMatchesStateMachine))]
        private System.Threading.Tasks.Task<System.Collections.Generic.List<SoftwareEntities.FingerprintMatch>> MapFingerprintsAsync(System.Collections.Generic.List<FingerprintModels.Fingerprint> fingerprints)
        {
            CatalogExporter.FetchFingerprintMatchesStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<System.Collections.Generic.List<SoftwareEntities.FingerprintMatch>>.Create();
            stateMachine.Owner = this;
            stateMachine.fingerprints = fingerprints;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Runs once, before CatalogExporter is first used, so Log is set before any nested type
        /// here writes through it.
        /// </summary>
        static CatalogExporter()
        {
            Bootstrap.StartupHelper.Initialize();
            Log = LogManager.GetLogger(typeof(CatalogExporter));
        }

        /// <summary>
        /// Holds one shared Instance and static delegate fields whose types match its instance
        /// methods. Nothing in this class assigns those delegate fields, so they stay null until
        /// code outside the class sets them.
        /// </summary>
        [System.Serializable]
        private sealed class DelegateCache
        {
            public static readonly CatalogExporter.DelegateCache Instance;
            public static Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.SoftwareExporter.LogInfoDelegate LogInfoHandler;
            public static System.Func<VersionMatching.VersionMatch, ushort> ConfidenceSelector;
            public static System.Func<VersionMatching.VersionMatch, ushort> ConfidenceSelectorSecond;
            public static System.Func<System.Collections.Generic.KeyValuePair<string, System.Guid>, SoftwareVulnerabilityLinks.SoftwareVulnerabilityLink> LinkSelector;
            public static System.Func<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity, bool> HasCweFilter;
            public static System.Func<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity, Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CweEntity> CweSelector;
            public static System.Func<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CweEntity, Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareCwe> SoftwareCweSelector;
            public static System.Func<System.Collections.Generic.KeyValuePair<string, System.Guid>, string> CveIdSelector;

            /// <summary>
            /// Instance is built once, the first time the class is touched, and all callers share
            /// it.
            /// </summary>
            static DelegateCache()
            {
                Bootstrap.StartupHelper.Initialize();
                Instance = new CatalogExporter.DelegateCache();
            }

            public DelegateCache()
            {
                Bootstrap.StartupHelper.Initialize();
            }

            /// <summary>
            /// Writes through CatalogExporter's static Log, which CatalogExporter's static
            /// constructor sets.
            /// </summary>
            internal void LogInfo(string message)
            {
                Log.Info(message);
            }

            internal ushort GetConfidence(VersionMatching.VersionMatch match)
            {
                return match.Confidence;
            }

            /// <summary>
            /// Returns exactly what GetConfidence returns; both read match.Confidence unchanged.
            /// </summary>
            internal ushort GetFindingConfidence(VersionMatching.VersionMatch match)
            {
                return match.Confidence;
            }

            /// <summary>
            /// Key becomes the CVE id and Value the software id, the same mapping as the lambda in
            /// CveSoftwareLinkBuilder.
            /// </summary>
            internal SoftwareVulnerabilityLinks.SoftwareVulnerabilityLink ToSoftwareLink(System.Collections.Generic.KeyValuePair<string, System.Guid> pair)
            {
                return new SoftwareVulnerabilityLinks.SoftwareVulnerabilityLink
                {
                    CveId = pair.Key,
                    SoftwareId = pair.Value
                };
            }

            /// <summary>
            /// Same test as the filter in ExtractDistinctCwes: a CVE qualifies only when both Cwe
            /// and Cwe.Id are non-null.
            /// </summary>
            internal bool HasCwe(Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity cve)
            {
                return cve.Cwe != null && cve.Cwe.Id != null;
            }

            internal Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CweEntity GetCwe(Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity cve)
            {
                return cve.Cwe;
            }

            /// <summary>
            /// Copies the same three fields as the projection at the end of ExtractDistinctCwes.
            /// </summary>
            internal Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareCwe ToSoftwareCwe(Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CweEntity cwe)
            {
                return new Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareCwe
                {
                    CweId = cwe.Id,
                    Name = cwe.Name,
                    Description = cwe.Description
                };
            }

            /// <summary>
            /// Keeps only the key, which ToSoftwareLink treats as the CVE id, and drops the
            /// software id.
            /// </summary>
            internal string GetCveId(System.Collections.Generic.KeyValuePair<string, System.Guid> pair)
            {
                return pair.Key;
            }
        }

        /// <summary>
        /// Carries a scaling flag and the exporter whose progress it updates; Owner is dereferenced
        /// without a null check in ReportProgress, so it has to be set first.
        /// </summary>
        private sealed class CollectorOptionsScope
        {
            public bool ScaleProgress;
            public CatalogExporter Owner;

            public CollectorOptionsScope()
            {
                Bootstrap.StartupHelper.Initialize();
            }

            /// <summary>
            /// Logs the message, halves the value when scaling is on, then stores either the
            /// current progress (if higher) or the new value clamped to 5..ProgressLimit. Example
            /// with ScaleProgress on, current 20 and ProgressLimit 90: input 60 halves to 30, beats
            /// 20 and is stored; input 30 halves to 15, loses to 20, and 20 is written back; input
            /// 8 is not halved and also loses to 20.
            /// </summary>
            internal void ReportProgress(string message, float progress)
            {
                Log.Info(message);
                // Only values above 10 are halved, so 10 stays 10, while 10.5 becomes 5.25 and
                // still passes the lower clamp of 5.
                if (ScaleProgress && progress > 10f)
                {
                    progress /= 2f;
                }
                // When the current value is higher it is written back unchanged; otherwise values
                // under 5 become 5 and values over ProgressLimit become ProgressLimit. A current
                // value already above ProgressLimit is kept, because the first comparison wins.
                Owner.SetProgress(Owner.GetProgress() > progress ? Owner.GetProgress() : progress < 5f ? 5f : progress > Owner.ProgressLimit ? Owner.ProgressLimit : progress);
            }
        }

        /// <summary>
        /// Collect builds one fingerprint per software record and adds it to a ConcurrentBag, so
        /// several threads can call it at once; the bag keeps no insertion order. Fingerprints has
        /// to be assigned before the first Collect.
        /// </summary>
        private sealed class FingerprintCollector
        {
            public System.Collections.Concurrent.ConcurrentBag<FingerprintModels.Fingerprint> Fingerprints;

            public FingerprintCollector()
            {
                Bootstrap.StartupHelper.Initialize();
            }

            internal void Collect(Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model.Software software)
            {
                SoftwareMapping.SoftwareRecordMapper mapper = new SoftwareMapping.SoftwareRecordMapper(software);
                FingerprintModels.Fingerprint fingerprint = mapper.GetResult();
                Fingerprints.Add(fingerprint);
            }
        }

        /// <summary>
        /// Holds one identity so MatchesTarget can be passed as a predicate; equality is decided by
        /// SoftwareIdentity.Equals called on the argument, with Target as the other side.
        /// </summary>
        private sealed class MatchRecordHolder
        {
            public SoftwareIdentities.SoftwareIdentity Target;

            public MatchRecordHolder()
            {
                Bootstrap.StartupHelper.Initialize();
            }

            internal bool MatchesTarget(SoftwareIdentities.SoftwareIdentity identity)
            {
                return identity.Equals(Target);
            }
        }

        /// <summary>
        /// Lazy sequence that yields one SoftwareSummary per fingerprint in FingerprintSource, each
        /// carrying SoftwareId and IgnoreReasonValue. The object is both sequence and enumerator,
        /// and GetEnumerator copies the public inputs into private fields at the moment it is
        /// called.
        /// </summary>
        private sealed class FingerprintLinkEnumerable : System.Collections.Generic.IEnumerable<SoftwareSummaries.SoftwareSummary>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<SoftwareSummaries.SoftwareSummary>, System.Collections.IEnumerator, System.IDisposable
        {
            /// <summary>
            /// 0 means ready to open the source, -3 inside the loop with the inner enumerator open,
            /// 1 paused after a yield, -1 finished or opening, and -2 disposed or not yet
            /// enumerated.
            /// </summary>
            private int state;
            private SoftwareSummaries.SoftwareSummary current;
            private int ownerThreadId;
            private System.Collections.Generic.IEnumerable<FingerprintModels.Fingerprint> fingerprints;

            /// <summary>
            /// Public inputs set by whoever builds the sequence; changing them later affects only
            /// enumerators taken after the change.
            /// </summary>
            public System.Collections.Generic.IEnumerable<FingerprintModels.Fingerprint> FingerprintSource;

            private System.Guid softwareId;

            public System.Guid SoftwareId;

            private System.Nullable<byte> ignoreReason;

            public System.Nullable<byte> IgnoreReasonValue;

            /// <summary>
            /// Open only while state is -3 or 1; it is disposed when the source runs out, when
            /// MoveNext throws, or by Dispose.
            /// </summary>
            private System.Collections.Generic.IEnumerator<FingerprintModels.Fingerprint> fingerprintEnumerator;

            [System.Diagnostics.DebuggerHidden]
            public FingerprintLinkEnumerable(int initialState)
            {
                Bootstrap.StartupHelper.Initialize();
                state = initialState;
                // Lets GetEnumerator reuse this instance only on the thread that created it.
                ownerThreadId = System.Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// Only states -3 and 1 hold an open inner enumerator, so only they dispose it. The
            /// empty try makes the disposal run as a finally block, and the object always ends in
            /// state -2.
            /// </summary>
            [System.Diagnostics.DebuggerHidden]
            void System.IDisposable.Dispose()
            {
                int currentState = state;
                if (currentState == -3 || currentState == 1)
                {
                    try
                    {
                    }
                    finally
                    {
                        DisposeEnumerator();
                    }
                }
                fingerprintEnumerator = null;
                state = -2;
            }

            /// <summary>
            /// State 0 opens the source, state 1 resumes after the last yield, and any other state
            /// returns false. Each successful step builds one summary, sets state 1 and returns
            /// true. If any step throws, completed stays false and the finally disposes this object
            /// before the exception leaves.
            /// </summary>
            bool System.Collections.IEnumerator.MoveNext()
            {
                bool completed = false;
                try
                {
                    switch (state)
                    {
                        case 0:
                            state = -1;
                            // State is -1 while the source's GetEnumerator runs, so a throw there
                            // leaves nothing for Dispose to release; -3 afterwards marks the inner
                            // enumerator as open.
                            fingerprintEnumerator = fingerprints.GetEnumerator();
                            state = -3;
                            break;
                        case 1:
                            state = -3;
                            break;
                        default:
                            completed = true;
                            return false;
                    }
                    if (fingerprintEnumerator.MoveNext())
                    {
                        FingerprintModels.Fingerprint fingerprint = fingerprintEnumerator.Current;
                        // RefKey has to be a GUID string. Guid.Parse throws on anything else, and
                        // the finally then disposes the enumerator, so that exception ends the
                        // sequence.
                        current = new SoftwareSummaries.SoftwareSummary
                        {
                            CatalogSoftwareId = softwareId,
                            SoftwareSummaryId = System.Guid.Parse(fingerprint.RefKey),
                            FingerPrintId = fingerprint.FingerprintId,
                            IgnoreReason = ignoreReason
                        };
                        state = 1;
                        completed = true;
                        return true;
                    }
                    // The source is exhausted: DisposeEnumerator sets state to -1, so later
                    // MoveNext calls fall into default and return false.
                    DisposeEnumerator();
                    fingerprintEnumerator = null;
                    completed = true;
                    return false;
                }
                finally
                {
                    if (!completed)
                    {
                        (this as System.IDisposable).Dispose();
                    }
                }
            }

            /// <summary>
            /// Sets state to -1 before disposing, so a later Dispose call sees neither -3 nor 1 and
            /// does not dispose the inner enumerator a second time.
            /// </summary>
            private void DisposeEnumerator()
            {
                state = -1;
                if (fingerprintEnumerator != null)
                {
                    fingerprintEnumerator.Dispose();
                }
            }


            SoftwareSummaries.SoftwareSummary System.Collections.Generic.IEnumerator<SoftwareSummaries.SoftwareSummary>.Current { [System.Diagnostics.DebuggerHidden] get { return current; } }

            [System.Diagnostics.DebuggerHidden]
            void System.Collections.IEnumerator.Reset()
            {
                // There is no rewind; a new pass needs a new GetEnumerator call.
                throw new System.NotSupportedException();
            }

            object System.Collections.IEnumerator.Current { [System.Diagnostics.DebuggerHidden] get { return current; } }

            [System.Diagnostics.DebuggerHidden]
            System.Collections.Generic.IEnumerator<SoftwareSummaries.SoftwareSummary> System.Collections.Generic.IEnumerable<SoftwareSummaries.SoftwareSummary>.GetEnumerator()
            {
                CatalogExporter.FingerprintLinkEnumerable enumerable;
                // The first call on the creating thread flips state from -2 to 0 and reuses this
                // object; a call while that enumeration is active sees a state other than -2 and
                // gets a separate instance, so two passes never share a position.
                if (state == -2 && ownerThreadId == System.Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    enumerable = this;
                }
                else
                {
                    // The fresh instance starts in state 0, ready for its first MoveNext.
                    enumerable = new CatalogExporter.FingerprintLinkEnumerable(0);
                }
                enumerable.fingerprints = FingerprintSource;
                enumerable.softwareId = SoftwareId;
                enumerable.ignoreReason = IgnoreReasonValue;
                return enumerable;
            }

            [System.Diagnostics.DebuggerHidden]
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return (this as System.Collections.Generic.IEnumerable<SoftwareSummaries.SoftwareSummary>).GetEnumerator();
            }
        }

        /// <summary>
        /// Turns each CVE into a SoftwareVulnerability row in list order. MoveNext contains no
        /// await, so one call builds the whole list and ends the task with SetResult, or with
        /// SetException on the first failure.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct ConvertCveState : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int state;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<System.Collections.Generic.IEnumerable<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareVulnerability>> builder;
            public System.Collections.Generic.IList<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity> vulnerabilities;
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                int initialState = state;
                System.Collections.Generic.IEnumerable<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareVulnerability> result;
                try
                {
                    System.Collections.Generic.List<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareVulnerability> list = new System.Collections.Generic.List<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareVulnerability>();
                    System.Collections.Generic.IEnumerator<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity> enumerator = vulnerabilities.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity cve = enumerator.Current;
                            Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareVulnerability vulnerability = new Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareVulnerability
                            {
                                CveId = cve.Id
                            };
                            // Cwe is optional here, so CVEs without one get a null CweId instead
                            // of being skipped as in ExtractDistinctCwes.
                            vulnerability.CweId = cve.Cwe?.Id;
                            vulnerability.Score = cve.Scoring;
                            // PublishDate is formatted with a pattern returned by
                            // LoadEmbeddedString, so the stored text follows whatever that
                            // resource holds.
                            vulnerability.Published = cve.PublishDate.ToString(EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1407605051 ^ -1407602871));
                            vulnerability.Summary = cve.Summary;
                            // The separator also comes from LoadEmbeddedString. A null References
                            // stays null, while an empty list joins to an empty string.
                            vulnerability.References = ((cve.References != null) ? string.Join(EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1809550003 ^ 1809551587), cve.References) : null);
                            vulnerability.CveStatus = cve.Status;
                            list.Add(vulnerability);
                        }
                    }
                    finally
                    {
                        // With a negative starting state, the enumerator is disposed on both a
                        // normal loop exit and an exception.
                        if (initialState < 0 && enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }
                    result = list;
                }
                catch (System.Exception exception)
                {
                    // State -2 marks the machine finished before the task is faulted with the
                    // exception.
                    state = -2;
                    builder.SetException(exception);
                    return;
                }
                state = -2;
                builder.SetResult(result);
            }

            [System.Diagnostics.DebuggerHidden]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Makes one link per entry in the owner's NameIdPairs. The Select is deferred: the task
        /// completes at once, pairs are read only when the result is enumerated, and entries added
        /// to NameIdPairs before then appear in the links.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct CveSoftwareLinkBuilder : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int state;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<System.Collections.Generic.IEnumerable<SoftwareVulnerabilityLinks.SoftwareVulnerabilityLink>> builder;
            public CatalogExporter owner;

            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                CatalogExporter exporter = owner;
                System.Collections.Generic.IEnumerable<SoftwareVulnerabilityLinks.SoftwareVulnerabilityLink> links;
                try
                {
                    // Select checks its source right away, so a null NameIdPairs faults the task
                    // here, while errors during a later enumeration surface in the consumer and
                    // not in the task.
                    links = exporter.NameIdPairs.Select((System.Collections.Generic.KeyValuePair<string, System.Guid> pair) => new SoftwareVulnerabilityLinks.SoftwareVulnerabilityLink
                    {
                        CveId = pair.Key,
                        SoftwareId = pair.Value
                    });
                }
                catch (System.Exception exception)
                {
                    state = -2;
                    builder.SetException(exception);
                    return;
                }
                state = -2;
                builder.SetResult(links);
            }

            [System.Diagnostics.DebuggerHidden]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private partial struct ExportStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            /// <summary>
            /// Fields the export machine keeps while it is suspended. Their types show what it
            /// awaits: batches of software records from a cancelable async stream, fingerprint
            /// matches, the CVE list, vulnerability rows, links, and text from a web response.
            /// </summary>
            public int state;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<System.Collections.Generic.IList<string>> Builder;
            public CatalogExporter owner;
            private CatalogExporter.FingerprintCollector collector;
            /// <summary>
            /// Enumerator over batches of software records; boolAwaiter has the type returned by
            /// its MoveNextAsync and valueAwaiter the type returned by its DisposeAsync.
            /// </summary>
            private System.Runtime.CompilerServices.ConfiguredCancelableAsyncEnumerable<System.Collections.Generic.IEnumerable<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model.Software>>.Enumerator softwareEnumerator;
            private object pendingAwaiter;
            private int awaitIndex;
            private System.Collections.Generic.IEnumerable<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model.Software> softwares;
            private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter softwareAwaiter;
            private object pendingState;
            private int pendingIndex;
            private System.Runtime.CompilerServices.ConfiguredTaskAwaitable<System.Collections.Generic.List<SoftwareEntities.FingerprintMatch>>.ConfiguredTaskAwaiter fingerprintAwaiter;
            private System.Collections.Generic.List<SoftwareEntities.FingerprintMatch>.Enumerator fingerprintEnum;
            private string responseText;
            private System.Collections.Generic.IList<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity> vulnerabilityList;
            private System.Runtime.CompilerServices.ConfiguredTaskAwaitable<System.Collections.Generic.IList<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.CveEntity>>.ConfiguredTaskAwaiter vulnerabilityAwaiter;
            private System.Runtime.CompilerServices.ConfiguredTaskAwaitable<System.Collections.Generic.IEnumerable<Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.SoftwareVulnerability>>.ConfiguredTaskAwaiter vulnerabilityRowAwaiter;
            private System.Collections.Generic.List<SoftwareVulnerabilityLinks.SoftwareVulnerabilityLink> links;
            private System.Runtime.CompilerServices.ConfiguredTaskAwaitable<System.Collections.Generic.IEnumerable<SoftwareVulnerabilityLinks.SoftwareVulnerabilityLink>>.ConfiguredTaskAwaiter linkAwaiter;
            /// <summary>
            /// Holds a caught WebException and a reader over a response; textAwaiter is a plain
            /// TaskAwaiter&lt;string&gt;, so that await keeps the captured context, unlike the
            /// configured awaiters above.
            /// </summary>
            private System.Net.WebException webError;
            private System.IO.StreamReader responseReader;
            private System.Runtime.CompilerServices.TaskAwaiter<string> textAwaiter;
            private System.Runtime.CompilerServices.ConfiguredValueTaskAwaitable<bool>.ConfiguredValueTaskAwaiter boolAwaiter;
            private System.Runtime.CompilerServices.ConfiguredValueTaskAwaitable.ConfiguredValueTaskAwaiter valueAwaiter;
        }
    }
}
