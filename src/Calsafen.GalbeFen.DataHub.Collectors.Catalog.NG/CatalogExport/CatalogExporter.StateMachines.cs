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
    private Task<IEnumerable<SoftwareVulnerability>> ConvertCveEntitiesAsync(IList<CveEntity> vulnerabilities)
    {
        ConvertCveState stateMachine = default;
        stateMachine.builder = AsyncTaskMethodBuilder<IEnumerable<SoftwareVulnerability>>.Create();
        stateMachine.vulnerabilities = vulnerabilities;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    private Task<IEnumerable<SoftwareVulnerabilityLink>> FetchPendingSoftwareAsync()
    {
        CveSoftwareLinkBuilder stateMachine = default;
        stateMachine.builder = AsyncTaskMethodBuilder<IEnumerable<SoftwareVulnerabilityLink>>.Create();
        stateMachine.owner = this;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    private IEnumerable<SoftwareSummary> EnumerateVulnerabilityRecords(IEnumerable<Fingerprint> fingerprints, Guid softwareId, byte? ignoreReason)
    {
        return new FingerprintLinkEnumerable(-2)
        {
            FingerprintSource = fingerprints,
            SoftwareId = softwareId,
            IgnoreReasonValue = ignoreReason
        };
    }

    private partial struct ExportStateMachine
    {
        private ConfiguredTaskAwaitable<IList<string>>.ConfiguredTaskAwaiter filesAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            try
            {
                if (state != 0)
                {
                    filesAwaiter = owner.PerformCatalogImportAndReturnFiles().ConfigureAwait(false).GetAwaiter();
                    if (!filesAwaiter.IsCompleted)
                    {
                        state = 0;
                        Builder.AwaitUnsafeOnCompleted(ref filesAwaiter, ref this);
                        return;
                    }
                }
                state = -2;
                Builder.SetResult(filesAwaiter.GetResult());
            }
            catch (Exception exception)
            {
                state = -2;
                Builder.SetException(exception);
            }
        }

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
            try
            {
                if (State != 0)
                {
                    cvesAwaiter = Owner.FetchCvesAsync().ConfigureAwait(false).GetAwaiter();
                    if (!cvesAwaiter.IsCompleted)
                    {
                        State = 0;
                        Builder.AwaitUnsafeOnCompleted(ref cvesAwaiter, ref this);
                        return;
                    }
                }
                State = -2;
                Builder.SetResult(cvesAwaiter.GetResult());
            }
            catch (Exception exception)
            {
                State = -2;
                Builder.SetException(exception);
            }
        }

        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    private struct FetchFingerprintMatchesStateMachine : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder<List<ProductMatch2>> Builder;
        public CatalogExporter Owner;
        public List<Fingerprint> fingerprints;
        private ConfiguredTaskAwaitable<List<ProductMatch2>>.ConfiguredTaskAwaiter matchesAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            try
            {
                if (State != 0)
                {
                    matchesAwaiter = Owner.FetchFingerprintMatchesAsync(fingerprints).ConfigureAwait(false).GetAwaiter();
                    if (!matchesAwaiter.IsCompleted)
                    {
                        State = 0;
                        Builder.AwaitUnsafeOnCompleted(ref matchesAwaiter, ref this);
                        return;
                    }
                }
                State = -2;
                Builder.SetResult(matchesAwaiter.GetResult());
            }
            catch (Exception exception)
            {
                State = -2;
                Builder.SetException(exception);
            }
        }

        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }
}
