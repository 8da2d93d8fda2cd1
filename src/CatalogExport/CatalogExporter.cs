/*
 * Prepares a catalog export from a task payload. The constructor reads connection, database, API
 * and paging settings from the payload's job and task parameters. It then picks a MySQL or MS SQL
 * driver, rejects missing required values, and creates the empty collections, the HTTP API client
 * and the SoftwareExporter. ExecuteAsync starts ExportStateMachine with this instance as owner, so
 * the export relies on the state the constructor leaves. Progress from SoftwareExporter passes
 * through a CollectorOptionsScope whose ScaleProgress follows the reduced-mode flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Calsafen.GalbeFen.DataHub.Shared.Helpers;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Extractor.Enums;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors.Status;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Interfaces;
using Calsafen.GalbeFen.DataHub.Agent.Shared.Collectors;
using EmbeddedResources.Decoding;
using WebApiClient;
using SoftwareIdentities;
using SoftwareUnspscLinks;
using SoftwareVulnerabilityLinks;
using UnspscCatalog;

namespace CatalogExport;

internal partial class CatalogExporter
{
	private static readonly ILog Log;

	private readonly string ConnectionString;

	private CancellationToken CancelToken;

	private readonly DriverType DriverType;

	private readonly string CatalogDbName;

	private readonly string ApiBaseUrl;

	private readonly string TaskTarget;

	private readonly int BatchSize;

	private readonly int TimeoutSeconds;

	private readonly int MaxRetries;

	/// <summary>
	/// Nothing in the constructor sets this, so it starts at 0 until SetProgress is called.
	/// </summary>
	private float Progress;

	/// <summary>
	/// Falls back to TaskConfigs.PagingOffsetDefault when the task parameters lack its key.
	/// </summary>
	private int BatchLimit;

	private bool IncludeDetails;

	private bool CollectVulnerabilities;

	private readonly bool ShouldRaiseException;

	/// <summary>
	/// The constructor creates every record list and lookup set below empty and adds nothing to
	/// them.
	/// </summary>
	private readonly List<Software> SoftwareItems;

	private readonly List<SoftwareVulnerability> VulnerabilityItems;

	private readonly List<UnspscEntry> UnspscRecords;

	private readonly List<SoftwareUnspscLink> SoftwareUnspscRecords;

	private readonly List<SoftwareCwe> CweItems;

	private readonly List<KeyValuePair<string, Guid>> NameIdPairs;

	private readonly List<SoftwareVulnerabilityLink> VulnerabilityLinkRecords;

	private readonly List<Functions.Function> FunctionRecords;

	private readonly List<ExportModels.FunctionSoftwareLink> FunctionLinkRecords;

	private readonly List<SoftwareSummaries.SoftwareSummary> SummaryRecords;

	private readonly List<Licenses.License> LicenseRecords;

	private readonly List<LicenseSoftwareLinks.LicenseSoftwareLink> LicenseLinkRecords;

	private readonly List<Manufacturers.Manufacturer> ManufacturerRecords;

	private readonly SoftwareExporter SoftwareExporter;

	private readonly HashSet<string> ProcessedNames;

	private readonly HashSet<string> ProcessedUnspscKeys;

	private readonly HashSet<Guid> SeenIds;

	private readonly HashSet<SoftwareIdentity> SeenRecords;

	private readonly Dictionary<Guid, Guid> LicenseIdMap;

	private readonly Dictionary<Guid, Guid> ManufacturerIdMap;

	/// <summary>
	/// Unlike the private readonly collections around it, this set is public and assignable, so
	/// callers can read or replace it.
	/// </summary>
	public HashSet<string> SeenCveIds;

	/// <summary>
	/// These flags keep their default of false, because the constructor sets none of them.
	/// </summary>
	private bool VulnerabilitiesWritten;

	private bool FunctionsWritten;

	private bool FunctionLinksWritten;

	private bool VulnerabilityLinksWritten;

	private bool CwesWritten;

	private bool SoftwareWritten;

	private bool ManufacturersWritten;

	private bool LicensesWritten;

	private bool LicenseLinksWritten;

	private bool UnspscWritten;

	private bool UnspscLinksWritten;

	private bool SummariesWritten;

	/// <summary>
	/// These paths stay null after construction, and GetFilePaths returns them as they are, nulls
	/// included.
	/// </summary>
	private string VulnerabilityFilePath;

	private string CweFilePath;

	private string VulnerabilityLinkFilePath;

	private string ManufacturerFilePath;

	private string SoftwareFilePath;

	private string IgnoreReasonFilePath;

	private string LicenseFilePath;

	private string FunctionFilePath;

	private string FunctionLinkFilePath;

	private string LicenseLinkFilePath;

	private string UnspscFilePath;

	private string UnspscLinkFilePath;

	private string SummaryFilePath;

	private readonly IConfiguration AgentConfiguration;

	private readonly ITaskStatusReporter StatusReporter;

	public HttpApiClient ApiClient;

	/// <summary>
	/// Defaults to 10000 when the task parameters do not give a value.
	/// </summary>
	private readonly int PageSize;

	private readonly bool IsReducedMode;

	/// <summary>
	/// This is 90, or 45 in reduced mode, because the constructor halves it after setting it.
	/// </summary>
	private readonly float ProgressLimit;

	/// <summary>
	/// SetWrittenFiles stores the list reference it is given, so whoever passed the list still
	/// shares it.
	/// </summary>
	private List<string> WrittenFiles;

	private string GetConnectionString()
	{
		return ConnectionString;
	}

	private DriverType GetDriverType()
	{
		return DriverType;
	}

	private string GetCatalogDbName()
	{
		return CatalogDbName;
	}

	private string GetApiBaseUrl()
	{
		return ApiBaseUrl;
	}

	private string GetTaskTarget()
	{
		return TaskTarget;
	}

	private int GetBatchSize()
	{
		return BatchSize;
	}

	private int GetTimeoutSeconds()
	{
		return TimeoutSeconds;
	}

	private int GetMaxRetries()
	{
		return MaxRetries;
	}

	public float GetProgress()
	{
		return Progress;
	}

	public void SetProgress(float value)
	{
		Progress = value;
	}

	public int GetBatchLimit()
	{
		return BatchLimit;
	}

	public void SetBatchLimit(int value)
	{
		BatchLimit = value;
	}

	public bool GetIncludeDetails()
	{
		return IncludeDetails;
	}

	public void SetIncludeDetails(bool value)
	{
		IncludeDetails = value;
	}

	public bool GetCollectVulnerabilities()
	{
		return CollectVulnerabilities;
	}

	public void SetCollectVulnerabilities(bool value)
	{
		CollectVulnerabilities = value;
	}

	private bool GetShouldRaiseException()
	{
		return ShouldRaiseException;
	}

	public List<string> GetWrittenFiles()
	{
		return WrittenFiles;
	}

	public void SetWrittenFiles(List<string> value)
	{
		WrittenFiles = value;
	}

	/// <summary>
	/// Builds a new 13-element array on each call, always in this order and starting with
	/// IgnoreReasonFilePath, so callers can rely on the positions.
	/// </summary>
	private string[] GetFilePaths()
	{
		return new string[] { IgnoreReasonFilePath, SoftwareFilePath, VulnerabilityLinkFilePath, ManufacturerFilePath, VulnerabilityFilePath, LicenseFilePath, CweFilePath, FunctionFilePath, FunctionLinkFilePath, LicenseLinkFilePath, UnspscFilePath, UnspscLinkFilePath, SummaryFilePath };
	}

	/// <summary>
	/// Throws InvalidOperationException when the connection string, catalog database name or API
	/// base URL is null or empty. Every other setting falls back to a default.
	/// </summary>
	public CatalogExporter(IConfiguration configuration, TaskToExecutePayLoad payload, int sqlTimeout, ITaskStatusReporter statusReporter, CancellationToken cancellationToken, bool isReducedMode = false)
	{
		// This is set before the reduced-mode check so that halving yields 45 rather than leaving
		// 90.
		ProgressLimit = 90f;
		// The scope holds the reduced-mode flag and this owner. Its ReportProgress is subscribed
		// to SoftwareExporter progress at the end of the constructor.
		CollectorOptionsScope scope = new CollectorOptionsScope();
		scope.ScaleProgress = isReducedMode;
		scope.Owner = this;
		CancelToken = cancellationToken;
		AgentConfiguration = configuration;
		StatusReporter = statusReporter;
		// Reading the flag back from the scope keeps IsReducedMode and the scope's ScaleProgress
		// equal.
		IsReducedMode = scope.ScaleProgress;
		SetWrittenFiles(new List<string>());
		if (IsReducedMode)
		{
			ProgressLimit /= 2f;
		}
		// The null-conditional call leaves driverName null when the key is missing, and
		// lower-casing makes the comparison below ignore case.
		string driverName = JsonHelper.GetString(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(1539207697 >> 5 ^ 48099890), null)?.ToLowerInvariant();
		// Either of the two accepted names selects MySQL. Any other value, including null, selects
		// MS SQL.
		if (driverName == ResourceDecryptor.LoadEmbeddedString(-1011433363 ^ -1011433001) || driverName == ResourceDecryptor.LoadEmbeddedString(-1138541155 ^ -1138541483))
		{
			DriverType = DriverType.MySql;
		}
		else
		{
			DriverType = DriverType.MsSql;
		}
		// These three required values default to null and are validated after all parameters are
		// read.
		ConnectionString = JsonHelper.GetString(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(unchecked(1913033188 + 1637440709) ^ -744493197), null);
		CatalogDbName = JsonHelper.GetString(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(1126668022 ^ 1126667642), null);
		ApiBaseUrl = JsonHelper.GetString(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(1224255316 ^ 1224254718), null);
		// TaskTarget and the settings after it come from task parameters, except timeout and
		// retries, which come from job parameters.
		TaskTarget = JsonHelper.GetString(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(2062845895 ^ 2062847981), null);
		// Defaults when a key is absent are batch size 0, timeout 300, retries 5, details off,
		// vulnerability collection on, page size 10000 and exception raising off.
		BatchSize = JsonHelper.GetInt(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(-1301840630 ^ -1614778108 ^ 765920340), 0);
		TimeoutSeconds = JsonHelper.GetInt(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(unchecked(1913033188 + 1637440709) ^ -744493721), 300);
		MaxRetries = JsonHelper.GetInt(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(1611016290 << 1 ^ -1072933964), 5);
		SetBatchLimit(JsonHelper.GetInt(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(unchecked(-268544393 + -540202076) ^ -808746501), TaskConfigs.PagingOffsetDefault));
		SetIncludeDetails(JsonHelper.GetBool(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(-1721383706 ^ 1319344840 ^ -674867642), false));
		SetCollectVulnerabilities(JsonHelper.GetBool(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(1126668022 ^ 1126669926), true));
		PageSize = JsonHelper.GetInt(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(1951243659 ^ 1951243271), 10000);
		ShouldRaiseException = JsonHelper.GetBool(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(834177733 ^ 834178727), false);
		// The checks run in this order, so a payload missing several values reports only the first
		// of them.
		if (string.IsNullOrEmpty(GetConnectionString()))
		{
			throw new InvalidOperationException(ResourceDecryptor.LoadEmbeddedString(~-426306315 ^ 426305798));
		}
		if (string.IsNullOrEmpty(GetCatalogDbName()))
		{
			throw new InvalidOperationException(ResourceDecryptor.LoadEmbeddedString(-1991897079 ^ -697783559 ^ 1596898932));
		}
		if (string.IsNullOrEmpty(GetApiBaseUrl()))
		{
			throw new InvalidOperationException(ResourceDecryptor.LoadEmbeddedString(unchecked(-968693703 - 1113235207) ^ -2081927706));
		}
		// Collections are created only after validation passes, so a rejected payload allocates
		// none of them.
		ProcessedNames = new HashSet<string>();
		SeenIds = new HashSet<Guid>();
		ProcessedUnspscKeys = new HashSet<string>();
		LicenseIdMap = new Dictionary<Guid, Guid>();
		SeenCveIds = new HashSet<string>();
		ManufacturerIdMap = new Dictionary<Guid, Guid>();
		SoftwareItems = new List<Software>();
		VulnerabilityItems = new List<SoftwareVulnerability>();
		UnspscRecords = new List<UnspscEntry>();
		SoftwareUnspscRecords = new List<SoftwareUnspscLink>();
		NameIdPairs = new List<KeyValuePair<string, Guid>>();
		CweItems = new List<SoftwareCwe>();
		VulnerabilityLinkRecords = new List<SoftwareVulnerabilityLink>();
		FunctionRecords = new List<Functions.Function>();
		FunctionLinkRecords = new List<ExportModels.FunctionSoftwareLink>();
		SummaryRecords = new List<SoftwareSummaries.SoftwareSummary>();
		SeenRecords = new HashSet<SoftwareIdentity>();
		LicenseRecords = new List<Licenses.License>();
		LicenseLinkRecords = new List<LicenseSoftwareLinks.LicenseSoftwareLink>();
		ManufacturerRecords = new List<Manufacturers.Manufacturer>();
		// The client is built after validation, so it receives a non-empty database name and base
		// URL together with the parsed retry count and timeout.
		ApiClient = new HttpApiClient(AgentConfiguration, GetCatalogDbName(), GetMaxRetries(), GetTimeoutSeconds(), GetApiBaseUrl());
		SoftwareExporter = new SoftwareExporter();
		// Log messages from SoftwareExporter are forwarded to the shared DelegateCache logger.
		SoftwareExporter.OnLogInfoChanged += DelegateCache.Instance.LogInfo;
		// The SQL timeout goes straight to SoftwareExporter and is not stored on this class.
		SoftwareExporter.SqlTimeout = sqlTimeout;
		// SoftwareExporter progress goes to the scope created above, which carries the
		// reduced-mode flag.
		SoftwareExporter.OnProgressChanged += scope.ReportProgress;
	}

	/// <summary>
	/// Creates ExportStateMachine as a value with state -1 and this instance as owner.
	/// Builder.Start runs it on the calling thread until its first await that does not complete at
	/// once. The returned task finishes with the IList&lt;string&gt; result the machine sets, or
	/// faults with its exception.
	/// </summary>
	public Task<IList<string>> ExecuteAsync()
	{
		ExportStateMachine stateMachine = default;
		stateMachine.Builder = AsyncTaskMethodBuilder<IList<string>>.Create();
		stateMachine.owner = this;
		stateMachine.state = -1;
		stateMachine.Builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}
}
