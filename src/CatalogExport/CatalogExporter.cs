using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Calsafen.GalbeFen.DataHub.Shared.Helpers;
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

	private readonly string ServerUrl;

	private CancellationToken CancelToken;

	private readonly DriverType DriverType;

	private readonly string ApiKey;

	private readonly string TenantId;

	private readonly string TaskTarget;

	private readonly int BatchSize;

	private readonly int TimeoutSeconds;

	private readonly int MaxRetries;

	private float Progress;

	private int BatchLimit;

	private bool IncludeDetails;

	private bool UseCache;

	private readonly bool IsDryRun;

	private readonly List<Software> SoftwareItems;

	private readonly List<SoftwareVulnerability> VulnerabilityItems;

	private readonly List<UnspscEntry> SoftwareRecords;

	private readonly List<SoftwareUnspscLink> SoftwareFileRecords;

	private readonly List<SoftwareCwe> CweItems;

	private readonly List<KeyValuePair<string, Guid>> NameIdPairs;

	private readonly List<SoftwareVulnerabilityLink> AliasRecords;

	private readonly List<Functions.Function> LicenseRecords;

	private readonly List<ExportModels.FunctionSoftwareLink> PatchRecords;

	private readonly List<SoftwareSummaries.SoftwareSummary> ProductRecords;

	private readonly List<Licenses.License> EditionRecords;

	private readonly List<LicenseSoftwareLinks.LicenseSoftwareLink> VendorRecords;

	private readonly List<Manufacturers.Manufacturer> TagRecords;

	private readonly SoftwareExporter SoftwareExporter;

	private readonly HashSet<string> ProcessedNames;

	private readonly HashSet<string> ExcludedNames;

	private readonly HashSet<Guid> SeenIds;

	private readonly HashSet<SoftwareIdentity> SeenRecords;

	private readonly Dictionary<Guid, Guid> IdMap;

	private readonly Dictionary<Guid, Guid> ReverseIdMap;

	public HashSet<string> SkippedNames;

	private bool IsVerbose;

	private bool IsIncremental;

	private bool IncludeVendors;

	private bool IncludePatches;

	private bool IncludeLicenses;

	private bool IncludeEditions;

	private bool IncludeTags;

	private bool IncludeFiles;

	private bool IncludeCwe;

	private bool SkipUnknownDrivers;

	private bool SkipSystemPackages;

	private bool ForceRefresh;

	private string ProductName;

	private string ProductVersion;

	private string ProductPublisher;

	private string ProductEdition;

	private string ProductLanguage;

	private string ProductCode;

	private string ProductFamily;

	private string ProductCategory;

	private string ProductSku;

	private string ProductRegion;

	private string ProductChannel;

	private string ProductSource;

	private string ProductNotes;

	private readonly IConfiguration AgentConfiguration;

	private readonly ITaskStatusReporter StatusReporter;

	public HttpApiClient ApiClient;

	private readonly int PageSize;

	private readonly bool IsReducedMode;

	private readonly float WarningThreshold;

	private List<string> WarningMessages;

	private string GetServerUrl()
	{
		return ServerUrl;
	}

	private DriverType GetDriverType()
	{
		return DriverType;
	}

	private string GetApiKey()
	{
		return ApiKey;
	}

	private string GetTenantId()
	{
		return TenantId;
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

	public bool GetUseCache()
	{
		return UseCache;
	}

	public void SetUseCache(bool value)
	{
		UseCache = value;
	}

	private bool GetIsDryRun()
	{
		return IsDryRun;
	}

	public List<string> GetWarningMessages()
	{
		return WarningMessages;
	}

	public void SetWarningMessages(List<string> value)
	{
		WarningMessages = value;
	}

	private string[] GetConfiguredValues()
	{
		return new string[] { ProductCode, ProductLanguage, ProductPublisher, ProductEdition, ProductName, ProductFamily, ProductVersion, ProductCategory, ProductSku, ProductRegion, ProductChannel, ProductSource, ProductNotes };
	}

	public CatalogExporter(IConfiguration configuration, TaskToExecutePayLoad payload, int sqlTimeout, ITaskStatusReporter statusReporter, CancellationToken cancellationToken, bool isReducedMode = false)
	{
		WarningThreshold = 90f;
		CollectorOptionsScope scope = new CollectorOptionsScope();
		scope.ScaleProgress = isReducedMode;
		scope.Owner = this;
		CancelToken = cancellationToken;
		AgentConfiguration = configuration;
		StatusReporter = statusReporter;
		IsReducedMode = scope.ScaleProgress;
		SetWarningMessages(new List<string>());
		if (IsReducedMode)
		{
			WarningThreshold /= 2f;
		}
		string driverName = JsonHelper.GetString(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(1539207697 >> 5 ^ 48099890), null)?.ToLowerInvariant();
		if (driverName == ResourceDecryptor.LoadEmbeddedString(-1011433363 ^ -1011433001) || driverName == ResourceDecryptor.LoadEmbeddedString(-1138541155 ^ -1138541483))
		{
			DriverType = DriverType.MySql;
		}
		else
		{
			DriverType = DriverType.MsSql;
		}
		ServerUrl = JsonHelper.GetString(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(unchecked(1913033188 + 1637440709) ^ -744493197), null);
		ApiKey = JsonHelper.GetString(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(1126668022 ^ 1126667642), null);
		TenantId = JsonHelper.GetString(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(1224255316 ^ 1224254718), null);
		TaskTarget = JsonHelper.GetString(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(2062845895 ^ 2062847981), null);
		BatchSize = JsonHelper.GetInt(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(-1301840630 ^ -1614778108 ^ 765920340), 0);
		TimeoutSeconds = JsonHelper.GetInt(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(unchecked(1913033188 + 1637440709) ^ -744493721), 300);
		MaxRetries = JsonHelper.GetInt(payload.JobParameters, ResourceDecryptor.LoadEmbeddedString(1611016290 << 1 ^ -1072933964), 5);
		SetBatchLimit(JsonHelper.GetInt(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(unchecked(-268544393 + -540202076) ^ -808746501), 100));
		SetIncludeDetails(JsonHelper.GetBool(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(-1721383706 ^ 1319344840 ^ -674867642), false));
		SetUseCache(JsonHelper.GetBool(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(1126668022 ^ 1126669926), true));
		PageSize = JsonHelper.GetInt(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(1951243659 ^ 1951243271), 10000);
		IsDryRun = JsonHelper.GetBool(payload.TaskParameters, ResourceDecryptor.LoadEmbeddedString(834177733 ^ 834178727), false);
		if (string.IsNullOrEmpty(GetServerUrl()))
		{
			throw new InvalidOperationException(ResourceDecryptor.LoadEmbeddedString(~-426306315 ^ 426305798));
		}
		if (string.IsNullOrEmpty(GetApiKey()))
		{
			throw new InvalidOperationException(ResourceDecryptor.LoadEmbeddedString(-1991897079 ^ -697783559 ^ 1596898932));
		}
		if (string.IsNullOrEmpty(GetTenantId()))
		{
			throw new InvalidOperationException(ResourceDecryptor.LoadEmbeddedString(unchecked(-968693703 - 1113235207) ^ -2081927706));
		}
		ProcessedNames = new HashSet<string>();
		SeenIds = new HashSet<Guid>();
		ExcludedNames = new HashSet<string>();
		IdMap = new Dictionary<Guid, Guid>();
		SkippedNames = new HashSet<string>();
		ReverseIdMap = new Dictionary<Guid, Guid>();
		SoftwareItems = new List<Software>();
		VulnerabilityItems = new List<SoftwareVulnerability>();
		SoftwareRecords = new List<UnspscEntry>();
		SoftwareFileRecords = new List<SoftwareUnspscLink>();
		NameIdPairs = new List<KeyValuePair<string, Guid>>();
		CweItems = new List<SoftwareCwe>();
		AliasRecords = new List<SoftwareVulnerabilityLink>();
		LicenseRecords = new List<Functions.Function>();
		PatchRecords = new List<ExportModels.FunctionSoftwareLink>();
		ProductRecords = new List<SoftwareSummaries.SoftwareSummary>();
		SeenRecords = new HashSet<SoftwareIdentity>();
		EditionRecords = new List<Licenses.License>();
		VendorRecords = new List<LicenseSoftwareLinks.LicenseSoftwareLink>();
		TagRecords = new List<Manufacturers.Manufacturer>();
		ApiClient = new HttpApiClient(AgentConfiguration, GetApiKey(), GetMaxRetries(), GetTimeoutSeconds(), GetTenantId());
		SoftwareExporter = new SoftwareExporter();
		SoftwareExporter.OnLogInfoChanged += DelegateCache.Instance.LogInfo;
		SoftwareExporter.SqlTimeout = sqlTimeout;
		SoftwareExporter.OnProgressChanged += scope.ReportProgress;
	}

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
