/*
 * Keeps two process-wide lists of application view models, keyed "My Apps" and "App Library",
 * built from catalog metadata and the installed-apps registry query. InitializeApps matches every
 * catalog app against registry entries in parallel and collects the results in a bag. It then
 * merges them into the shared dictionary and reconciles apps added to or dropped from the catalog
 * since the previous call. The download, install and uninstall handlers then adjust these lists
 * one app at a time. GetAppsCatalogInfo relies on the metadata stored by InitializeApps, so
 * InitializeApps must run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Extensions;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels;
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;

namespace CyneRix.ClientApp.Services.Implementations
{
	public class ApplicationManager : IApplicationManager
	{
		/// <summary>
		/// Static, so every ApplicationManager instance reads and changes the same lists; names are
		/// compared case-insensitively throughout.
		/// </summary>
		private static readonly Dictionary<string, List<ApplicationViewModelBase>> applications = new Dictionary<string, List<ApplicationViewModelBase>>();

		/// <summary>
		/// Catalog from the previous InitializeApps call; while it is empty, InitializeApps
		/// computes no added or removed apps.
		/// </summary>
		private static List<ApplicationDto> cachedApps = new List<ApplicationDto>();

		private readonly IRegistryManager registryManager;

		private readonly ILogger logger;

		/// <summary>
		/// Stored by InitializeApps and read by GetAppsCatalogInfo; it is null before the first
		/// InitializeApps call.
		/// </summary>
		private static ApplicationMetadata metadata;

		public ApplicationManager(IRegistryManager registryManager, ILogger logger)
		{
			this.registryManager = registryManager;
			this.logger = logger;
		}

		public void HandleAppDownload(ApplicationDto app, ApplicationDownloaded @event)
		{
			// The registry values come from the event's app, while the view model below is built
			// from the app argument.
			registryManager.UpdateRegistry(new RegistryUpdateCommand(Path.Combine("SOFTWARE\\RallaTix\\DownloadedApps", @event.App.Name), new KeyValuePair<string, object>("DisplayName", @event.App.Name), new KeyValuePair<string, object>("AppPath", @event.DownloadedAppPath), new KeyValuePair<string, object>("Publisher", @event.App.Vendor), new KeyValuePair<string, object>("DisplayVersion", @event.App.Version)));
			// The entry is marked NotInstalled and its installation path is the folder holding the
			// downloaded file. If a later InitializeApps finds no registry match for it,
			// HandleAppUninstall drops it from My Apps.
			InstalledApplicationViewModel appModel = ModelHelper.CreateInstalledApplication(app, app.Name, null, string.Empty, Status.NotInstalled, @event.App.Version, app.AboutUrl, null, Path.GetDirectoryName(@event.DownloadedAppPath));
			AddApplicationToDictionary("My Apps", appModel);
		}

		public void HandleAppInstall(ApplicationDto app)
		{
			RegistryObject registryApp = registryManager.GetRegistryObject(RegistryQuery.InstalledAppsQuery, (RegistryObject ro) => ApplicationMatcher.IsMatch(app, ro) != null);
			if (registryApp != null && app != null)
			{
				RegistryObject regProp = registryManager.GetApplicationRegistryProperties(app);
				string displayName = registryApp.DisplayName;
				string displayIcon = registryApp.Get("DisplayIcon");
				string version = registryApp.Get("DisplayVersion");
				string aboutUrl = registryApp.AboutUrl;
				string uninstallString = registryApp.Get("UninstallString");
				string installationPath = registryApp.GetInstallationPath(app);
				InstalledApplicationViewModel appModel = ModelHelper.CreateInstalledApplication(app, displayName, regProp, displayIcon, null, version, aboutUrl, uninstallString, installationPath);
				AddApplicationToDictionary("My Apps", appModel);
				// Indexes App Library directly, so that key must already exist, as it does once
				// InitializeApps has added a library app.
				ApplicationViewModelBase currAppVm = applications["App Library"].FirstOrDefault((ApplicationViewModelBase a) => string.Equals(app.Name, a.Name, StringComparison.OrdinalIgnoreCase));
				if (currAppVm != null)
				{
					((LibraryApplicationViewModel)currAppVm).Status = InstallationStatus.Installed;
				}
			}
		}

		public IEnumerable<ApplicationViewModelBase> GetApps(string appsKey)
		{
			// Returns the shared list itself when the key exists, so later changes to the
			// dictionary's list show through; a missing key yields a fresh empty list.
			applications.TryGetValue(appsKey, out var apps);
			return apps ?? new List<ApplicationViewModelBase>();
		}

		public void InitializeApps(ApplicationMetadata appsMetadata)
		{
			AppsConcurrentBag bag = new AppsConcurrentBag();
			List<ApplicationDto> allApps = appsMetadata.AllApplications;
			IEnumerable<ApplicationDto> removedApps;
			// On the first call both diffs are empty and the full pass below covers every app.
			// Later calls diff by the comparer; for example, a cache of {A, B} and a catalog of
			// {B, C} gives removed {A} and new {C}.
			if (cachedApps.Count == 0)
			{
				removedApps = Array.Empty<ApplicationDto>();
			}
			else
			{
				// Except is deferred and only runs in the loops below, which happen before
				// cachedApps is replaced at the end.
				removedApps = cachedApps.Except(allApps, ApplicationDtoEqualityComparer.Default);
			}
			IEnumerable<ApplicationDto> newApps;
			if (cachedApps.Count == 0)
			{
				newApps = Array.Empty<ApplicationDto>();
			}
			else
			{
				newApps = allApps.Except(cachedApps, ApplicationDtoEqualityComparer.Default);
			}
			List<RegistryObject> registryObjects = registryManager.GetRegistryObjects(RegistryQuery.InstalledAppsQuery);
			// Each app always yields a library entry, plus either an installed entry or a name
			// queued for uninstall handling. Results go to the bag rather than the shared
			// dictionary, which is only touched by the sequential loops afterwards.
			Parallel.ForEach(allApps, delegate (ApplicationDto app)
			{
				RegistryObject registeredApp = ApplicationMatcher.IsMatch(app, registryObjects.ToArray());
				InstallationStatus status = InstallationStatus.NotInstalled;
				if (registeredApp != null)
				{
					status = InstallationStatus.Installed;
				}
				RegistryObject regProp = registryManager.GetApplicationRegistryProperties(app);
				string displayIcon = registeredApp?.Get("DisplayIcon") ?? string.Empty;
				bag.AddLibraryApp(ModelHelper.CreateLibraryApplication(app, status, regProp, registeredApp?.AboutUrl, displayIcon));
				if (registeredApp != null)
				{
					string displayName = registeredApp.DisplayName;
					string version = registeredApp.Get("DisplayVersion");
					string aboutUrl = registeredApp.AboutUrl;
					string uninstallString = registeredApp.UninstallArgs;
					string installationPath = registeredApp.GetInstallationPath(app);
					InstalledApplicationViewModel item = ModelHelper.CreateInstalledApplication(app, displayName, regProp, displayIcon, null, version, aboutUrl, uninstallString, installationPath);
					bag.AddInstalledApp(item);
				}
				else
				{
					bag.AddAppToRemove(app.Name);
				}
			});
			// Installed entries are merged before library entries, and removals run last. This way
			// an app without a registry match ends up with NotInstalled library status and no My
			// Apps entry, even if one existed before.
			foreach (InstalledApplicationViewModel installedApp in bag.InstalledApps)
			{
				AddApplicationToDictionary("My Apps", installedApp);
			}
			foreach (LibraryApplicationViewModel libApp in bag.LibraryApps)
			{
				AddApplicationToDictionary("App Library", libApp);
			}
			foreach (string appToRemove in bag.AppsToRemove)
			{
				HandleAppUninstall(appToRemove);
			}
			// A catalog app that was dropped is only cleaned up if its library entry still exists;
			// it loses both its My Apps and App Library entries.
			foreach (ApplicationDto r in removedApps)
			{
				ApplicationViewModelBase libraryApp = applications["App Library"].FirstOrDefault((ApplicationViewModelBase ap) => string.Equals(ap.Name, r.Name, StringComparison.OrdinalIgnoreCase));
				if (libraryApp != null)
				{
					HandleAppUninstall(r.Name);
					applications["App Library"].Remove(libraryApp);
				}
			}
			foreach (ApplicationDto a in newApps)
			{
				ApplicationViewModelBase libraryApp = applications["App Library"].FirstOrDefault((ApplicationViewModelBase ap) => string.Equals(ap.Name, a.Name, StringComparison.OrdinalIgnoreCase));
				if (libraryApp == null)
				{
					// Added only when no library entry with that name exists, with no registry
					// properties, about URL or icon.
					AddApplicationToDictionary("App Library", ModelHelper.CreateLibraryApplication(a, InstallationStatus.NotInstalled, null, null, null));
				}
			}
			cachedApps = allApps.ToList();
			metadata = appsMetadata;
		}

		public IEnumerable<UninstallApplicationModel> GetAppsToUninstall()
		{
			// Every installed-apps registry entry becomes a row. It is enriched by the first
			// library app that matches a name, vendor and type rebuilt from the view model. For
			// portable apps AppPath supplies the file path, install folder comes from Folder and
			// the uninstall argument from AppPath. Otherwise the DisplayIcon path and the entry's
			// own uninstall arguments are used. Publisher falls back to the company name in the
			// file's version info.
			return from ro in registryManager.GetRegistryObjects(RegistryQuery.InstalledAppsQuery)
				let regApp = GetApps("App Library").FirstOrDefault((ApplicationViewModelBase x) => ApplicationMatcher.IsMatch(new ApplicationDto
				{
					Name = x.Name,
					Vendor = x.Vendor,
					Type = ((!x.IsPortable) ? ApplicationType.Installer : ApplicationType.Portable)
				}, ro) != null)
				let appPath = ((regApp?.IsPortable == true) ? ro.Get("AppPath", string.Empty) : ro.Get("DisplayIcon", string.Empty))
				let fileMetadataAttributes = GetAttributes(appPath)
				let version = ro.Get("DisplayVersion", string.Empty)
				select new UninstallApplicationModel
				{
					AssociatedRegistryKey = ro.RegKey,
					DisplayName = ro.Get("DisplayName", string.Empty),
					DisplayVersion = version,
					Publisher = (ro.Get<string>("Publisher", null) ?? fileMetadataAttributes.Company),
					InstallDate = FormatDate(ro.Get("InstallLocation", string.Empty), ro.Get("InstallDate", string.Empty)),
					InstallFolder = (regApp?.IsPortable == true) ? ro.Get("Folder") : string.Empty,
					UninstallArgs = ((regApp?.IsPortable == true) ? ro.Get("AppPath") : ro.UninstallArgs),
					IconFile = ro.Get("DisplayIcon", string.Empty),
					IconUrl = regApp?.IconUrl ?? string.Empty,
					PmpcName = (regApp?.VelverenInternalName ?? string.Empty),
					IsPortable = (regApp?.IsPortable ?? false),
					IsLibraryApplication = (regApp != null)
				};
		}

		/// <summary>
		/// Merge rules: a missing key gets a new list, and an unknown name is appended. In App
		/// Library the new model replaces the old one. In My Apps, if both models are installed-app
		/// models, an idle existing entry is replaced outright; a busy one hands its operation
		/// status, progress and flags to the new model first, so an operation in progress keeps its
		/// state. Any other case keeps the existing entry.
		/// </summary>
		private static void AddApplicationToDictionary(string key, ApplicationViewModelBase appModel)
		{
			applications.TryGetValue(key, out var apps);
			if (apps == null)
			{
				applications[key] = new List<ApplicationViewModelBase> { appModel };
				return;
			}
			ApplicationViewModelBase existingModel = applications[key].Find((ApplicationViewModelBase x) => string.Equals(x.Name, appModel.Name, StringComparison.OrdinalIgnoreCase));
			if (existingModel == null)
			{
				applications[key].Add(appModel);
				return;
			}
			if (key != "App Library")
			{
				if (key != "My Apps" || !(existingModel is InstalledApplicationViewModel existingInstalledModel) || !(appModel is InstalledApplicationViewModel newModel))
				{
					return;
				}
				if (existingInstalledModel.OperationStatus == OperationStatus.Idle)
				{
					applications[key].Remove(existingModel);
					applications[key].Add(appModel);
					return;
				}
				newModel.OperationStatus = existingInstalledModel.OperationStatus;
				newModel.Progress = existingInstalledModel.Progress;
				newModel.IsBusy = existingInstalledModel.IsBusy;
				newModel.IsSelected = existingInstalledModel.IsSelected;
				newModel.IsAutoInstallEnabled = existingInstalledModel.IsAutoInstallEnabled;
				newModel.IsAutoScanEnabled = existingInstalledModel.IsAutoScanEnabled;
				newModel.IsAutoUpdateEnabled = existingInstalledModel.IsAutoUpdateEnabled;
				applications[key].Remove(existingInstalledModel);
				applications[key].Add(newModel);
			}
			else
			{
				applications[key].Remove(existingModel);
				applications[key].Add(appModel);
			}
		}

		/// <summary>
		/// Tries DateTime.TryParse first, then reads the text as four year digits, two month digits
		/// and two day digits. A parse failure, an impossible date or a date after today all land
		/// in the catch. There the creation time of the install location is used if available;
		/// otherwise the error is logged and an empty string is returned.
		/// </summary>
		private string FormatDate(string location, string input)
		{
			try
			{
				if (string.IsNullOrEmpty(input))
				{
					return string.Empty;
				}
				string trimmedInput = input.Trim();
				if (DateTime.TryParse(trimmedInput, out var dateTime))
				{
					// In a custom format, "/" is the current culture's date separator.
					return $"{dateTime:MM/dd/yyyy}";
				}
				int year = int.Parse(string.Join("", trimmedInput.Take(4)));
				int month = int.Parse(string.Join("", trimmedInput.Skip(4).Take(2)));
				int day = int.Parse(string.Join("", trimmedInput.Skip(6).Take(2)));
				DateTime result = new DateTime(year, month, day);
				if (result.Date <= DateTime.Today)
				{
					return $"{result:MM/dd/yyyy}";
				}
				throw new InvalidDataException("Incorrect install datetime");
			}
			catch (Exception ex)
			{
				DateTime? dateFromLocation = GetDateFromLocation(location);
				if (dateFromLocation.HasValue)
				{
					return $"{dateFromLocation:MM/dd/yyyy}";
				}
				logger.LogError("Failed to format date " + input + " due to error " + ex.Message);
				logger.LogException(ex);
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns null when the path names neither a file nor a folder, or when reading its
		/// creation time throws.
		/// </summary>
		private static DateTime? GetDateFromLocation(string location)
		{
			try
			{
				if (File.Exists(location))
				{
					return File.GetCreationTime(location);
				}
				if (Directory.Exists(location))
				{
					return Directory.GetCreationTime(location);
				}
			}
			catch
			{
			}
			return null;
		}

		public static (string Company, string Date) GetAttributes(string file)
		{
			// Keeps only the text before the first comma, which drops a trailing icon index from a
			// DisplayIcon value.
			string trimmedPath = file.Split(",").FirstOrDefault();
			if (string.IsNullOrEmpty(trimmedPath) || !File.Exists(trimmedPath))
			{
				return (Company: string.Empty, Date: string.Empty);
			}
			try
			{
				DateTime dateTime = File.GetCreationTime(trimmedPath);
				return (Company: FileVersionInfo.GetVersionInfo(trimmedPath).CompanyName, Date: dateTime.ToString("MM/dd/yyyy"));
			}
			catch
			{
			}
			return (Company: string.Empty, Date: string.Empty);
		}

		/// <summary>
		/// Names missing from either list are skipped. A library entry stays listed but is reset to
		/// NotInstalled, while a My Apps entry is removed.
		/// </summary>
		public void HandleAppUninstall(params string[] removedApps)
		{
			foreach (string removedApp in removedApps)
			{
				if (applications.TryGetValue("App Library", out var libraryApps) && libraryApps.Find((ApplicationViewModelBase x) => string.Equals(x.Name, removedApp, StringComparison.OrdinalIgnoreCase)) is LibraryApplicationViewModel libraryApp)
				{
					libraryApp.Status = InstallationStatus.NotInstalled;
				}
				if (applications.TryGetValue("My Apps", out var myApps))
				{
					ApplicationViewModelBase myApp = myApps.Find((ApplicationViewModelBase x) => string.Equals(x.Name, removedApp, StringComparison.OrdinalIgnoreCase));
					if (myApp != null)
					{
						applications["My Apps"].Remove(myApp);
					}
				}
			}
		}

		public IEnumerable<ApplicationViewModelBase> GetAllApps()
		{
			// Flattens every list, so an app in both My Apps and App Library appears twice.
			return from s in applications
				select s.Value into appModels
				from a in appModels
				select a;
		}

		public AppsCatalogInfo GetAppsCatalogInfo()
		{
			// Only installed-app models in My Apps are reported; any other model type is filtered
			// out.
			List<AppInfo> installedApps = GetApps("My Apps").OfType<InstalledApplicationViewModel>().Select(delegate (InstalledApplicationViewModel app)
			{
				return new AppInfo(app.Name, app.Version, app.Status);
			}).ToList();
			return new AppsCatalogInfo(metadata.Version, metadata.VersionDate, installedApps);
		}
	}
}
