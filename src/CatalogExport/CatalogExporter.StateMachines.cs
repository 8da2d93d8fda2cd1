using System.Runtime.CompilerServices;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software;
using FingerprintModels;
using SoftwareEntities;
using SoftwareSummaries;
using SoftwareVulnerabilityLinks;

namespace CatalogExport;

internal partial class CatalogExporter
{
    /// <summary>
    /// Starts the ConvertCveState machine in state -1, meaning not started. The returned task
    /// completes when the machine calls SetResult or SetException on its builder.
    /// </summary>
    private Task<IEnumerable<SoftwareVulnerability>> ConvertCveEntitiesAsync(IList<CveEntity> vulnerabilities)
    {
        ConvertCveState stateMachine = default;
        stateMachine.builder = AsyncTaskMethodBuilder<IEnumerable<SoftwareVulnerability>>.Create();
        stateMachine.vulnerabilities = vulnerabilities;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    /// <summary>
    /// Starts the link builder in state -1 with this exporter as owner. The returned task completes
    /// when the machine sets a result or an exception.
    /// </summary>
    private Task<IEnumerable<SoftwareVulnerabilityLink>> CreateVulnerabilityLinksAsync()
    {
        CveSoftwareLinkBuilder stateMachine = default;
        stateMachine.builder = AsyncTaskMethodBuilder<IEnumerable<SoftwareVulnerabilityLink>>.Create();
        stateMachine.owner = this;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    private IEnumerable<SoftwareSummary> EnumerateSummaryRecords(IEnumerable<Fingerprint> fingerprints, Guid softwareId, byte? ignoreReason)
    {
        return new FingerprintLinkEnumerable(-2)
        {
            FingerprintSource = fingerprints,
            SoftwareId = softwareId,
            IgnoreReasonValue = ignoreReason
        };
    }

    /// <summary>
    /// One step of a state machine that awaits a single task and completes with its result.
    /// </summary>
    private static void AwaitResult<TStateMachine, TResult>(ref TStateMachine stateMachine, ref int state, ref AsyncTaskMethodBuilder<TResult> builder,
        ref ConfiguredTaskAwaitable<TResult>.ConfiguredTaskAwaiter awaiter, Func<Task<TResult>> start) where TStateMachine : IAsyncStateMachine
    {
        // State 0 means MoveNext was resumed after a pending await, so the stored awaiter is read.
        // Any other state starts the task.
        try
        {
            if (state != 0)
            {
                awaiter = start().ConfigureAwait(false).GetAwaiter();
                // While the task is still running, state 0 is stored and the builder calls
                // MoveNext again on completion. The awaiter is passed by ref so that it lives in
                // the machine's field across that resume.
                if (!awaiter.IsCompleted)
                {
                    state = 0;
                    builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                    return;
                }
            }
            // -2 marks the machine finished, by result or by exception. Exceptions from start() or
            // GetResult fault the returned task instead of reaching the caller of MoveNext.
            state = -2;
            builder.SetResult(awaiter.GetResult());
        }
        catch (Exception exception)
        {
            state = -2;
            builder.SetException(exception);
        }
    }

    private partial struct ExportStateMachine
    {
        private ConfiguredTaskAwaitable<IList<string>>.ConfiguredTaskAwaiter filesAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            var exporter = owner;
            // Owner is copied to a local because a lambda inside a struct cannot capture this.
            AwaitResult(ref this, ref state, ref Builder, ref filesAwaiter, () => exporter.PerformCatalogImportAndReturnFiles());
        }

        /// <summary>
        /// The builder receives the boxed copy of the machine, and that copy is the one resumed
        /// afterwards.
        /// </summary>
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    private struct FetchCvesStateMachine : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder<IList<CveEntity>> Builder;
        public CatalogExporter Owner;
        private ConfiguredTaskAwaitable<IList<CveEntity>>.ConfiguredTaskAwaiter cvesAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            var exporter = Owner;
            AwaitResult(ref this, ref State, ref Builder, ref cvesAwaiter, () => exporter.FetchCvesAsync());
        }

        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    private struct FetchFingerprintMatchesStateMachine : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder<List<FingerprintMatch>> Builder;
        public CatalogExporter Owner;
        public List<Fingerprint> fingerprints;
        private ConfiguredTaskAwaitable<List<FingerprintMatch>>.ConfiguredTaskAwaiter matchesAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            var exporter = Owner;
            // The batch is copied to a local for the same reason as the owner: the lambda cannot
            // capture this.
            var batch = fingerprints;
            AwaitResult(ref this, ref State, ref Builder, ref matchesAwaiter, () => exporter.FetchFingerprintMatchesAsync(batch));
        }

        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }
}
