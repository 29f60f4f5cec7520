/*
 * Runs a WPF launcher window that decides, for the selected environment, whether to install,
 * update or start an application build, and can also upgrade the launcher itself. The constructor
 * reads command-line options, then InitApp builds the settings and starts the auto-updater. If a
 * launcher update is pending, the window offers only that. Otherwise Set_Enviroment works out
 * local paths, reads the local and online versions and release notes, and StartAppAsync picks a
 * state. Each state method sets the labels and Status, and the play button handler switches on
 * Status to launch, download and unzip, or fetch the launcher installer. Path and URL properties
 * are recomputed from the settings suffix on every read, and downloads report to the progress bar
 * through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using com.melroria.AutoUpdater;
using MeldeRen.Utility;

namespace MeldeRen
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Built once in InitApp; Set_Enviroment changes its defaultEnviroment, which changes the
		/// suffix used by every derived file name and URL below.
		/// </summary>
		private ILauncherSettings _settings;
		/// <summary>
		/// Replaced on each download call and passed to the zip extraction, so extraction progress
		/// reaches Update_Unzip_Progress.
		/// </summary>
		public Progress<UpdateProgress> _progress;


		/// <summary>
		/// Folder the build is unzipped into, and the working directory of the launched exe; the
		/// download step deletes it before each download.
		/// </summary>
		private string _buildDirectory;
        private string _rootPath;
        
        /// <summary>
        /// These three paths and _buildDirectory are set only in Set_Enviroment, so they stay unset
        /// while a launcher upgrade is pending.
        /// </summary>
        private string _localVersion_FullPath_Filename;
        private string _appZip_FullPath_Filename;
        private string _appExe_FullPath_Filename;

        /// <summary>
        /// Null means the online version could not be read; Set_Enviroment shuts the app down when
        /// this holds and nothing is installed locally.
        /// </summary>
        private AppVersion _onLineVersion = null;
        private string  _ReleaseNotesText;
        /// <summary>
        /// Once true, later double-clicks on the environment button return at once without asking
        /// to log in again.
        /// </summary>
        private bool IsActiveChangeEnviromentFeature;
        private bool _CanChangeEnviroment = true;
        /// <summary>
        /// AppVersion.zero stands for "nothing installed"; IsLocalPresent compares against it.
        /// </summary>
        private AppVersion _localVersion = AppVersion.zero;
        private string _urlRepo;
        /// <summary>
        /// Environment parsed from the command-line options; it becomes the settings default in
        /// CreateSettings.
        /// </summary>
        private Enviroment _launcherStartEnviroment;


        public MainWindow(ArgsOptions o)
        {
            InitializeComponent();
            // Sends any unhandled exception in the AppDomain to LogException, which writes a log
            // file and closes the window.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => FatalExceptionObject(e.ExceptionObject);
            // The root is the process working directory, so version files, zips, logs and the
            // build folder all resolve against where the launcher was started from.
            _rootPath = Directory.GetCurrentDirectory();
            // An explicit url option wins over the default repository URL.
            _urlRepo = o.url ?? o.DefaultURL;
            string urlServer = "https://www.vendor.example/Academy/LorneLia.html";
            hyperlinkServerUrl.NavigateUri = new Uri(urlServer);
            lblServerUrl.Text = urlServer;
            lblCheckWebsite.Visibility = Visibility.Hidden;
            BlockServerUrl.Visibility = Visibility.Hidden;

            // The label is set before InitApp, so it shows the command-line environment even when
            // a launcher update stops the normal flow.
            _launcherStartEnviroment = EnviromentUtil.GetEnviroment(o.enviroment);
            SetEnviromentLabel(_launcherStartEnviroment);

            BtnChangeEnviroment.Visibility = Visibility.Hidden;
            OptionsOpenButton.Visibility = Visibility.Hidden;
            OptionsButtonImage.Visibility = Visibility.Hidden;
            InitApp();
        }

        /// <summary>
        /// The order matters: urlLauncherVersion reads _settings, so CreateSettings must run before
        /// mdlAutoUpdater.Start.
        /// </summary>
        private void InitApp()
        {
            // Startup cleanup of leftover launcher installers and old version text files in the
            // root folder, done before any version file is read.
            LauncherUtility.DeleteLaunchInstallers(_rootPath);
            LauncherUtility.ReplaceOldVersionTXT(_rootPath);

            _settings = CreateSettings();

            ResetComponents();

            mdlAutoUpdater.Start(this.urlLauncherVersion, null);
            LblLauncherVersion.Content = "LorneLia Launcher " + mdlAutoUpdater.InstalledVersion.GetLauncherVersion_str();
            LblLauncherVersion.Width += 28;
            // The release-notes URL from the launcher manifest gets the current environment suffix
            // appended; Set_Enviroment repeats this after each environment change.
            _settings.ReleaseNotesURL = mdlAutoUpdater.ReleaseNotesURL + _settings.Enviroment_suffix_fs;
            

            // When a launcher update is pending, Set_Enviroment is never called, so no app paths
            // or versions are loaded and only the launcher upgrade is offered.
            if (mdlAutoUpdater.IsUpdateAvailable)
            {
                SetComponentsForLauncherUpdateReady();
            }
            else
            {
                Set_Enviroment(_settings.defaultEnviroment);
            }
            // The environment combo box starts disabled; a successful install or the login unlock
            // enables it.
            CanChangeEnviroment(false);
        }

        /// <summary>
        /// Puts the window in the launcher-upgrade state; DownloadLauncherUpgrade makes the next
        /// play click run Install_Launcher_Upgrade.
        /// </summary>
        private void SetComponentsForLauncherUpdateReady()
        {
            PnlUpdateLog.Visibility = Visibility.Hidden;
            SetChangeLogURLCurrent();

            PnlProgressBar.Visibility = Visibility.Hidden;

            LblMainMessage.Content = "LorneLia Launcher " + mdlAutoUpdater.onLineVersion.GetLauncherVersion_str();
            LblMainDescription.Content = "A required update is available";
            LblMainDescription.Visibility = Visibility.Visible;

            Status = LauncherStatus.DownloadLauncherUpgrade;
            SetButtonPlayMessage(Status);
            SetButtonSkip(Status);
        }

        private void ResetComponents()
        {
			// Runs through the progress bar's dispatcher, so the resets happen on the UI thread
			// whichever thread calls this.
			MainProgressBar.Dispatcher.Invoke(() =>
			{
				LblPercent.Content = "";
				LblFileUnzipName.Content = string.Empty;
				PnlProgressBar.Visibility = Visibility.Hidden;
				MainProgressBar.Value = 0;
			});
        }
        
		/// <summary>
		/// Read by the play button handler to choose what a click does, and by SetButtonPlayMessage
		/// to choose the button text.
		/// </summary>
		internal LauncherStatus Status { get; set; }
		/// <summary>
		/// For a suffix S this gives versionS.ver locally; onLineVersionFile uses the same name
		/// with .txt on the server.
		/// </summary>
		private string _applicationVersionFileName => "version" + _settings.Enviroment_suffix_fs + ".ver";
		string _releaseNotesFileName => "ReleaseNotes" + _settings.Enviroment_suffix_fs + ".txt";
		private string fileNameOnLine => "Build" + _settings.Enviroment_suffix_fs + ".zip";
		private string rootNameApp => "Build" + _settings.Enviroment_suffix_fs;
		/// <summary>
		/// Server layout: the repository URL, then an installerS folder, then the file, where S is
		/// the environment suffix.
		/// </summary>
		private string onLineVersionFile => this._settings.UrlRepo + "/installer" + _settings.Enviroment_suffix_fs + "/" + _applicationVersionFileName.Replace(".ver", ".txt");
		private string onLineReleaseNotesFile => this._settings.UrlRepo + "/installer" + _settings.Enviroment_suffix_fs + "/" + _releaseNotesFileName;
		private string onLineAppFileURL => this._settings.UrlRepo + "/installer" + _settings.Enviroment_suffix_fs + "/" + fileNameOnLine;
		/// <summary>
		/// Launcher manifest URL; used both by the auto-updater and by IsCloudAvailable's HEAD
		/// check.
		/// </summary>
		private string urlLauncherVersion => this._settings.UrlRepo + "/launcher" + _settings.Enviroment_suffix_fs + "/" + this._settings.FileNameOnLineVersionLauncher + ".xml";
		private string _logsDirectory => _rootPath + "\\Logs";

        /// <summary>
        /// Compares the string forms, so any version whose text equals zero's text counts as not
        /// installed.
        /// </summary>
        private bool IsLocalPresent => _localVersion.ToString() != AppVersion.zero.ToString();


        private void FatalExceptionObject(object exceptionObject)
        {
            // Objects that are not Exceptions are wrapped so LogException always gets an Exception
            // with the original object's text.
            Exception ex = exceptionObject as Exception;
            if (ex == null)
            {
                ex = new NotSupportedException("Unhandled exception doesn't derive from System.Exception: "
                    + exceptionObject.ToString());
            }
            LogException(ex);
        }
	
        private void LogException(Exception exception)
        {
            // Log file names carry the time to the second with no zero padding; two fatal errors
            // in the same second write the same file, and the later one overwrites it.
            if (!Directory.Exists(_logsDirectory))
            {
                Directory.CreateDirectory(_logsDirectory);
            }
            
            File.WriteAllText(string.Format(@"{0}\LogErrors_{1}_{2}_{3}_{4}_{5}_{6}.txt", 
                _logsDirectory, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second), exception.ToString());
            if (MessageBox.Show("Fatal error!\nClick Yes to open the error log folder.",
                "LorneLia Launcher stopped to work!", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
            {
                // Starting a process on a folder path opens that folder in the shell.
                Process.Start(_logsDirectory);
            }
            
            this.Close();
        }

        private ILauncherSettings CreateSettings()
		{
			LauncherSettings settings = new LauncherSettings()
			{
				APPNAME = "LorneLia",
				FileNameExe = "LorneLia.exe",
				ReleaseNotesURL = "read from remote launcher xml",
				LauncherReleaseNoteURL = "not used",
				UrlRepo = _urlRepo,
				defaultEnviroment = _launcherStartEnviroment,
				StartFileNameLauncherInstaller = "LorneLiaSetup",
				FileNameOnLineVersionLauncher = "launcher",
			};
			
			// The installer name is the start name followed by the environment suffix and .exe;
			// Set_Enviroment rebuilds it the same way after an environment change.
			settings.FileNameLauncherInstaller = settings.StartFileNameLauncherInstaller + settings.Enviroment_suffix_fs + ".exe";

			return settings;
		}

		private void SetEnviromentLabel(Enviroment selectedEnv)
		{
			// Production shows no label; every other environment shows its name.
			if (selectedEnv != Enviroment.Production)
			{
                LblEnviroment.Content = $"Enviroment: {selectedEnv.ToString()}";
				LblEnviroment.Visibility = Visibility.Visible;
				return;
			}
			LblEnviroment.Visibility = Visibility.Hidden;
		}

		private void Set_Enviroment(Enviroment selectedEnv)
		{
			// Must come first: every suffix-based property read below depends on the new
			// environment.
			_settings.defaultEnviroment = selectedEnv;

			SetEnviromentLabel(_settings.defaultEnviroment);
			_settings.FileNameLauncherInstaller = _settings.StartFileNameLauncherInstaller + _settings.Enviroment_suffix_fs + ".exe";
			LblFileUnzipName.Content = string.Empty;
			PnlUpdateLog.Visibility = Visibility.Hidden;
			PnlProgressBar.Visibility = Visibility.Hidden;

			SetChangeLogURLCurrent();


			// Local paths for the new environment, e.g. for suffix S: root\versionS.ver,
			// root\BuildS.zip and root\BuildS\ followed by the exe name.
			_localVersion_FullPath_Filename = Path.Combine(_rootPath, this._applicationVersionFileName);
			_appZip_FullPath_Filename = Path.Combine(_rootPath, fileNameOnLine);
			_appExe_FullPath_Filename = Path.Combine(_rootPath, rootNameApp, _settings.FileNameExe);
			_buildDirectory = Path.Combine(_rootPath, rootNameApp);

			_localVersion = Files.GetLocalVersion(_localVersion_FullPath_Filename);
			if (IsLocalPresent)
			{
                // Updated only when a local install exists, so switching to an environment with no
                // install leaves the previous text in place.
                TxtVersion.Content = _localVersion.ToString() ;
			}

			// Both remote reads go to the installer folder for the current environment; a failed
			// version read leaves _onLineVersion null.
			_onLineVersion = Files.GetOnlineVersion(onLineVersionFile);
			_ReleaseNotesText = Files.GetReleaseNotes(onLineReleaseNotesFile);

			_settings.ReleaseNotesURL = mdlAutoUpdater.ReleaseNotesURL + _settings.Enviroment_suffix_fs;

            // Shows the notice only when general connectivity works but the launcher manifest host
            // does not answer, which separates a server outage from being offline.
            if (IsConnectedToInternet() && !IsCloudAvailable())
            {
	            MessageBox.Show("Cloud instance not reached. If this persists, check our website for updates.", "LorneLia Launcher", MessageBoxButton.OK, MessageBoxImage.Information);
	            lblCheckWebsite.Visibility = Visibility.Visible;
	            BlockServerUrl.Visibility = Visibility.Visible;
            }

            // With no local build and no online version, nothing can be installed or launched, so
            // the application exits.
            if (!IsLocalPresent && _onLineVersion == null)
            {
                MessageBox.Show("An internet connection is required to download LorneLia, please check your connection...", "LorneLia Launcher", MessageBoxButton.OK, MessageBoxImage.Information);
                Application.Current.Shutdown();
                return;
            }

            // StartAppAsync contains no await, so it runs to completion here, before
            // Set_Enviroment returns.
            StartAppAsync();
        }
		
		private void SetChangeLogURLCurrent()
		{
			// The "current" change-log link is clickable only while the update notes panel is
			// hidden; its text is blank when a launcher update is pending.
			ChangeLogUrlCurrent.IsEnabled = (PnlUpdateLog.Visibility == System.Windows.Visibility.Hidden);
			changeLogText.Text = mdlAutoUpdater.IsUpdateAvailable ? "" : "Read release notes";
		}

		#region Start Launcher Checks

		/// <summary>
		/// Picks the window state: a pending launcher update wins, then first install when nothing
		/// is local, then update when the online version is greater, else ready. It also runs from
		/// Window_ContentRendered, so at startup the same choice is made a second time.
		/// </summary>
		private async Task StartAppAsync()
		{
			if (mdlAutoUpdater.IsUpdateAvailable)
			{
				return;
			}

			if (!IsLocalPresent)
			{
			    try
			    {
				    State_App_First_Init();
			    }
			    catch (Exception)
			    {
                }
				
				return;
			}
			try
			{
				// A null online version counts as no update; e.g. local 1.2 with online 1.3 leads
				// to the update state, while online 1.2 leads to Ready.
				if (_onLineVersion != null && _onLineVersion.IsGreaterThan(_localVersion))
				{
                    State_App_Update_Available();
                    return;
                }
                State_App_Ready();
			}
			catch (Exception e)
			{
                // UpdateFailed makes the next play click retry the update branch.
                this.Status = LauncherStatus.UpdateFailed;
                this.SetButtonPlayMessage(this.Status);
                this.SetButtonSkip(this.Status);
                MessageBox.Show($"Error checking for App updates:\n {e}");
            }
		}

		/// <summary>
		/// Sends a HEAD request for the launcher manifest with a 3 second timeout and no redirect
		/// following; any WebException, including timeouts and error statuses, reports the server
		/// as unreachable.
		/// </summary>
		private bool IsCloudAvailable()
		{
			var webRequest = (HttpWebRequest) WebRequest.Create(this.urlLauncherVersion);
			webRequest.Timeout = 3000;
			webRequest.AllowAutoRedirect = false;
			webRequest.Method = "HEAD";
			try
			{
                webRequest.GetResponse().Close();
				return true;
			}
			catch (WebException)
			{
				return false;
			}
		} 
		public bool IsConnectedToInternet()
        {
	        // Requests a public connectivity-check endpoint that answers 204 with an empty body;
	        // anything else, or any WebException, is treated as offline.
	        HttpWebRequest webRequest = (HttpWebRequest) WebRequest.Create("http://connectivitycheck.gstatic.com/generate_204");
	        webRequest.UserAgent = "LorneLia Launcher";
	        webRequest.KeepAlive = false;
	        webRequest.Timeout = 3000;
            try
            {
                using (var response = (HttpWebResponse) webRequest.GetResponse())
                {
	                if (response.ContentLength == 0 && response.StatusCode == HttpStatusCode.NoContent)
	                {
                        return true;
	                }
	                return false;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
        #endregion

        private void State_App_First_Init()
        {
			// Shows the online version, since nothing is installed locally yet; the RC replacement
			// shortens the version text.
			LblMainMessage.Content = "LorneLia " + this.Replace_Release_Candidate_with_RC(this._onLineVersion);
            LblMainDescription.Visibility = Visibility.Visible;
            LblMainDescription.Content = "Installation download";

			this.Status = LauncherStatus.DownloadApp;
            PnlUpdateLog.Visibility = Visibility.Hidden;
			this.SetChangeLogURLCurrent();
			this.SetButtonPlayMessage(this.Status);
			this.SetButtonSkip(this.Status);
        }
	
        private void State_App_Ready()
		{
			LblMainMessage.Content = this._settings.APPNAME;
			LblMainDescription.Content = "ver. " + this.Replace_Release_Candidate_with_RC(this._localVersion);
            LblMainDescription.Visibility = Visibility.Visible;

            this.PnlUpdateLog.Visibility = Visibility.Hidden;
			this.SetChangeLogURLCurrent();
			Status = LauncherStatus.Ready;
			SetButtonPlayMessage(Status);
			SetButtonSkip(Status);
		}

		/// <summary>
		/// Shows up to three release-note lines: the text is split on CRLF, the first three pieces
		/// are taken, empty ones skipped and each kept line gets a dash. E.g. "A\r\n\r\nB\r\nC"
		/// gives "-A" and "-B".
		/// </summary>
		private void State_App_Update_Available()
		{
			LblMainMessage.Content = "LorneLia Update " + this.Replace_Release_Candidate_with_RC(this._onLineVersion);
			LblMainDescription.Content = "A required update is available";
			LblMainDescription.Visibility = Visibility.Visible;

			IEnumerable<string> releaseNotes = _ReleaseNotesText.Split(new string[] { "\r\n" }, StringSplitOptions.None).Take(3);
			StringBuilder sb = new StringBuilder();
			foreach (string note in releaseNotes)
			{
				if(!string.IsNullOrEmpty(note))
				   sb.AppendLine("-" + note);
			}

			LblUpdateFeature1.Content = sb.ToString();
			PnlUpdateLog.Visibility = Visibility.Visible;
			SetChangeLogURLCurrent();
			this.Status = LauncherStatus.DownloadUpdate;
			SetButtonPlayMessage(Status);
			SetButtonSkip(Status);
		}

		#region Start Launcher Server Tasks
		private bool Status_Check_Updates()
		{
			return true;
		}

		private void Status_Download_Updates()
		{
		}

		private void Status_Start_App()
		{
		}

		private void Status_Downloading_App()
		{
		}

		private void Status_Downloading_Updates()
		{
		}
		private void Status_Unzip_Updates()
		{
		}

		private void Status_Updated_Success()
		{
		}
		#endregion 

		#region Start Launcher Server Actions
		/// <summary>
		/// Makes the play button visible and sets its text and enabled state from the status. The
		/// busy states disable it so a click cannot start a second download, and Ready and the two
		/// failure states delete a leftover zip so a retry downloads a fresh copy.
		/// </summary>
		private void SetButtonPlayMessage(LauncherStatus status)
		{
			BtnPlay.Visibility = Visibility.Visible;
			switch (status)
			{
				case LauncherStatus.Ready:
					BtnPlay.Content = "Start LorneLia"; 
					BtnPlay.IsEnabled = true;
					if (File.Exists(_appZip_FullPath_Filename))
					{
						File.Delete(_appZip_FullPath_Filename);
					}

					break;
				case LauncherStatus.DownloadUpdate:
					BtnPlay.Content = "Yes, download now!";
					BtnPlay.IsEnabled = true;
					break;
				case LauncherStatus.DownloadApp:
					BtnPlay.Content = "Start Download";
					BtnPlay.IsEnabled = true;
					break;
				case LauncherStatus.DownloadLauncherUpgrade:
					BtnPlay.Content = "Yes, download and install now!";
					BtnPlay.IsEnabled = true;
					break;
				case LauncherStatus.DownloadLauncherUpdate:
					BtnPlay.Content = "Downloading Launcher Update";
					BtnPlay.IsEnabled = false;
					break;
				case LauncherStatus.UpdateFailed:
					BtnPlay.Content = "Update Failed - Retry";
					BtnPlay.IsEnabled = true;
					if (File.Exists(_appZip_FullPath_Filename))
					{
						File.Delete(_appZip_FullPath_Filename);
					}
					break;
                case LauncherStatus.AppFailed:
					BtnPlay.Content = "Installation Failed - Retry";
					BtnPlay.IsEnabled = true;
					if (File.Exists(_appZip_FullPath_Filename))
					{
						File.Delete(_appZip_FullPath_Filename);
					}
					break;
				case LauncherStatus.DownloadingUpdate:
					BtnPlay.Content = "Downloading Update"; 
					BtnPlay.IsEnabled = false;
					break;
				case LauncherStatus.DownloadingApp:
					BtnPlay.Content = "Downloading LorneLia"; 
					BtnPlay.IsEnabled = false;
					break;
				case LauncherStatus.Unzipping:
					BtnPlay.Content = "Installing";
					BtnPlay.IsEnabled = false;
					break;
				case LauncherStatus.LauncherUpgradeFailed:
					break;
			}
		}

		/// <summary>
		/// Skip is offered only for an optional update, letting the user start the installed
		/// version instead.
		/// </summary>
		private void SetButtonSkip(LauncherStatus status)
		{
			if (status == LauncherStatus.DownloadUpdate)
			{
				SeparatorSkip.Visibility = Visibility.Visible;
				BtnSkip.Visibility = Visibility.Visible;
			}
			else
			{
				SeparatorSkip.Visibility = Visibility.Collapsed;
				BtnSkip.Visibility = Visibility.Collapsed;
			}
		}

		#endregion


		#region App actions
		/// <summary>
		/// Downloads the build zip, unzips it, then rereads the local version from the file the
		/// unzip step wrote and sets Ready. Any failure sets UpdateFailed or AppFailed, so the next
		/// play click takes the matching retry branch.
		/// </summary>
		async Task Install_App_Files(bool IsUpdate )
		{
			try
			{
				// Set before the download call, because that call redraws the button from Status
				// and so shows the busy text and disables the button.
				Status = IsUpdate ? LauncherStatus.DownloadingUpdate : LauncherStatus.DownloadingApp;
				await start_PackageDownload_and_Save(this.onLineAppFileURL, this._appZip_FullPath_Filename);
                
                LblMainDescription.Content = "Installing...";
				Status = LauncherStatus.Unzipping;
                await StartUnzipInstallation(this._appZip_FullPath_Filename);

				PnlProgressBar.Visibility = Visibility.Hidden;
				// StartUnzipInstallation has just written the online version into this file, so
				// this now reads the new version.
				_localVersion = Files.GetLocalVersion(this._localVersion_FullPath_Filename);
				if (IsUpdate)
				{
					LblMainMessage.Content = "LorneLia" + this._settings.Enviroment_suffix_fs + " " + this.Replace_Release_Candidate_with_RC(this._localVersion);
					LblMainDescription.Content = "Update successful";
				}
				else
				{
					LblMainMessage.Content = "LorneLia" + this._settings.Enviroment_suffix_fs + " " + this.Replace_Release_Candidate_with_RC(this._localVersion);
					LblMainDescription.Content = "Installation successful";

					if (File.Exists(this._appZip_FullPath_Filename))
					{
						File.Delete(this._appZip_FullPath_Filename);
					}
				}
				Status = LauncherStatus.Ready;
				SetButtonPlayMessage(Status);
				SetButtonSkip(Status);
                // Environment switching becomes possible again only after a successful install or
                // update.
                CanChangeEnviroment(true);
            }
			catch (Exception e)
			{
				Status = IsUpdate ? LauncherStatus.UpdateFailed : LauncherStatus.AppFailed;
				SetButtonPlayMessage(Status);
                SetButtonSkip(Status);
				MessageBox.Show($"Error Installing App files:\n {e}");
			}
		}

		async Task Install_Launcher_Upgrade()
		{
			try
			{
				Status = LauncherStatus.DownloadLauncherUpdate;

				// The installer is saved in the root folder under the environment-specific
				// installer name; any old copy is removed first.
				var downloadedFile = Path.Combine(this._rootPath, this._settings.FileNameLauncherInstaller);
				if (File.Exists(downloadedFile))
				{
					File.Delete(downloadedFile);
				}
				// With a launcher update pending, Set_Enviroment has not run, so _buildDirectory
				// is unset and the download step skips its directory deletion (Directory.Exists
				// returns false for null).
				await start_PackageDownload_and_Save(mdlAutoUpdater.DownloadURL, downloadedFile);

				// Starts the downloaded installer and closes the launcher window.
				if (File.Exists(downloadedFile))
				{
					ProcessStartInfo processInfo = new ProcessStartInfo(downloadedFile);
					processInfo.WorkingDirectory = _buildDirectory;
					Process.Start(downloadedFile);
					Close();
				}
			}
			catch (Exception e)
			{
                Status = LauncherStatus.LauncherUpgradeFailed;
                SetButtonPlayMessage(Status);
                SetButtonSkip(Status);
                MessageBox.Show($"Error Installing Launcher files:\n {e}");
			}
		}
		#endregion

		#region HMI actions

		/// <summary>
		/// Failed states share a branch with their fresh counterparts, so "Retry" repeats the same
		/// download and install path.
		/// </summary>
		private async void OnPlayButton_Click(object sender, RoutedEventArgs e)
		{
			switch (Status)
			{
				case LauncherStatus.Ready:
					App_Launch();
					break;
				case LauncherStatus.UpdateFailed:
				case LauncherStatus.DownloadUpdate:
                    CanChangeEnviroment(false);
                    PnlProgressBar.Visibility = Visibility.Visible;
					PnlUpdateLog.Visibility = Visibility.Hidden;
					SetChangeLogURLCurrent();
					LblMainDescription.Content = "Downloading...";
					// Resets the status before the install call, which moves it on to
					// DownloadingUpdate.
					Status = LauncherStatus.DownloadUpdate;
					await Install_App_Files(true);
					break;
				
				case LauncherStatus.AppFailed:
				case LauncherStatus.DownloadApp:
                    CanChangeEnviroment(false);
                    PnlProgressBar.Visibility = Visibility.Visible;
					Status = LauncherStatus.DownloadApp;
					LblMainDescription.Content = "Downloading...";
					await Install_App_Files(false);
					break;
				case LauncherStatus.DownloadLauncherUpgrade:
					PnlProgressBar.Visibility = Visibility.Visible;
					
					Status = LauncherStatus.DownloadLauncherUpdate;
					LblMainDescription.Content = "Downloading...";
					// The upgrade runs only if the auto-updater still reports an available update;
					// otherwise the click only shows the progress panel.
					if (mdlAutoUpdater.IsUpdateAvailable)
					{
						await Install_Launcher_Upgrade();
					}
					break;

            }
		}
		/// <summary>
		/// Launches the currently installed build without taking the offered update.
		/// </summary>
		private void OnSkipButton_Click(object sender, RoutedEventArgs e)
		{
			Status = LauncherStatus.Ready;
			App_Launch();
		}

		/// <summary>
		/// Only enables or disables the combo box; its visibility is set by the login unlock.
		/// </summary>
		private void CanChangeEnviroment(bool CanChange)
		{
			_CanChangeEnviroment = CanChange;

			cmbSelectEnviroment.IsEnabled = _CanChangeEnviroment;
		}

		#endregion


		#region Downloading
		/// <summary>
		/// Redraws the buttons for the Unzipping status on the calling thread, then extracts on a
		/// worker thread. On success it deletes the zip and writes the online version into the
		/// local version file; on error it sets UpdateFailed, shows the message and rethrows so
		/// Install_App_Files's catch sets the final status.
		/// </summary>
		Task StartUnzipInstallation(string zipFile)
		{
			SetButtonPlayMessage(Status);
			SetButtonSkip(Status);

			
			return Task.Run(() =>
			{
				try
				{
					using (WebClient wc = new WebClient())
					{
						using (Stream zipStream = wc.OpenRead(zipFile))
						{
							using (ZipArchive zip = new ZipArchive(zipStream))
							{
								zip.ExtractToDirectory(this._buildDirectory, _progress, true);
							}
						}
					}

					File.Delete(zipFile);
					// The version file is written only after extraction and zip deletion succeed.
					Files.Save_Version_File(_localVersion_FullPath_Filename, _onLineVersion.ToString());
					Status = LauncherStatus.Ready;
				}
				catch (Exception e)
				{

					Status = LauncherStatus.UpdateFailed;
					MessageBox.Show($"Error finishing download:\n {e}");
					throw;
				}
				
			});
		}
		/// <summary>
		/// Deletes the target file and the whole build folder first, then fetches the response
		/// headers on the calling thread and copies the body to disk on a worker thread. This means
		/// a failed download leaves no build folder behind.
		/// </summary>
		Task start_PackageDownload_and_Save(string Download_Link, string Save_Path)
		{
			SetButtonPlayMessage(Status);
			SetButtonSkip(Status);

			if (File.Exists(Save_Path))
			{
				File.Delete(Save_Path);
			}

			if (Directory.Exists(_buildDirectory))
			{
				Directory.Delete(this._buildDirectory, true);
			}

			WebRequest request = WebRequest.Create(Download_Link);
			WebResponse response = request.GetResponse();
			if (response == null)
				return null;

			// The bar's maximum is the download size in bytes here; Update_Unzip_Progress later
			// switches it to the archive's total.
			MainProgressBar.Maximum = response.ContentLength;
			// Created on the UI thread, so Progress<T> captures that synchronization context and
			// Update_Unzip_Progress runs there during extraction; a new instance per call means
			// handlers never pile up.
			_progress = new Progress<UpdateProgress>();
			_progress.ProgressChanged += Update_Unzip_Progress;
			return Task.Run(() =>
			{
				using (response)
				using (Stream stream = response.GetResponseStream())
				using (Stream fileStream = new FileStream(Save_Path, FileMode.Create))
				{
					byte[] buffer = new byte[1024];
					long totalBytes = 0;

					int bytesRead = stream.Read(buffer, 0, buffer.Length);
					while (bytesRead > 0)
					{
						fileStream.Write(buffer, 0, bytesRead);
						totalBytes += bytesRead;
						// Posts the running byte total to the UI thread; e.g. after three full
						// 1024-byte reads the bar receives 3072.
						this.MainProgressBar.Dispatcher.BeginInvoke(new ProgressBarSetter(this.SetProgressBar), (double)totalBytes);
						bytesRead = stream.Read(buffer, 0, buffer.Length);
					}
				}
			});
		}

		/// <summary>
		/// Shows the name of the entry being extracted and moves the bar using the archive's item
		/// counts.
		/// </summary>
		private void Update_Unzip_Progress(object sender, Utility.UpdateProgress zipProgress)
		{
		    MainProgressBar.Maximum = zipProgress.Total ;
		    LblFileUnzipName.Content = zipProgress.CurrentItem;
		    this.MainProgressBar.Dispatcher.BeginInvoke(new Action(() => this.SetProgressBar(zipProgress.Processed)));
		}

		public delegate void ProgressBarSetter(double value);
		public void SetProgressBar(double value)
		{
			MainProgressBar.Value = value;
			// Math.Round rounds halves to even by default, so 250 of 2000 (12.5) shows "12%" while
			// 512 of 2048 shows "25%".
			var pc = Math.Round(value / MainProgressBar.Maximum * 100);
			LblPercent.Content = pc.ToString() + "%";
		}
		#endregion


		private void btnExit_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Opens the release notes in a modal web view owned by this window, and only when a URL is
		/// set.
		/// </summary>
		private void ChangeLogURL_Click(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(_settings.ReleaseNotesURL))
			{
				FrmWebView frm = new FrmWebView();
				frm.Owner = this;
				frm.SetURL(_settings.ReleaseNotesURL);
				frm.ShowDialog();
			}
		}
		private void ChangeLogURLCurrent_Click(object sender, RoutedEventArgs e)
		{
			ChangeLogURL_Click(sender, e);
		}


		#region Enviroment Select

		/// <summary>
		/// Asks for a login once; after a successful login the environment combo box is shown and
		/// enabled.
		/// </summary>
		private void BtnChangeEnviroment_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (IsActiveChangeEnviromentFeature)
			{
				return;
			}
			FrmLogin frm = new FrmLogin();
			frm.Owner = this;
			frm.ShowDialog();

			if(frm.Authorized)
			{
				cmbSelectEnviroment.Visibility = Visibility.Visible;
				MessageBox.Show("Unlocked Change Enviroment Feature");
				IsActiveChangeEnviromentFeature = true;
				CanChangeEnviroment(IsActiveChangeEnviromentFeature);
			}
		}
		private void cmbSelectEnviroment_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Ignores selection changes while the combo box is hidden, so setting its items or
			// index before the unlock switches nothing.
			if ( !cmbSelectEnviroment.IsVisible)
			{
				return;
			}

			SelectEnviroment(cmbSelectEnviroment.SelectedIndex);
		}

		private void SelectEnviroment(int idEnv)
		{
			// The combo index is cast straight to Enviroment, so the item order must match the
			// enum values.
			switch ((Enviroment)idEnv)
			{
				case Enviroment.Production:
					if (MessageBox.Show("You are changing to Production Enviroment", "LorneLia Change Enviroment", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
					{
						Set_Enviroment(Enviroment.Production);
					}
					break;
				case Enviroment.UAT:
					if (MessageBox.Show("You are changing to UAT Enviroment", "LorneLia Change Enviroment", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
					{
						Set_Enviroment(Enviroment.UAT);
					}
					break;
				case Enviroment.Dev:
					if (MessageBox.Show("You are changing to Dev Enviroment", "LorneLia Change Enviroment", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
					{
						Set_Enviroment(Enviroment.Dev);
					}
					break;
				case Enviroment.Staging:

					break;
			}
		}
        #endregion

        /// <summary>
        /// Does nothing unless the build exe exists and the status is Ready. Non-production
        /// environments pass --debugMode, the build folder becomes the working directory, and the
        /// launcher closes after starting the exe.
        /// </summary>
        private void App_Launch()
		{
			if (File.Exists(_appExe_FullPath_Filename))
            {
	            if (Status == LauncherStatus.Ready)
	            {
		            string args = string.Empty;
		            if (_settings.defaultEnviroment != Enviroment.Production)
		            {
			            args = "--debugMode";
		            }
					
                    ProcessStartInfo processInfo = new ProcessStartInfo(_appExe_FullPath_Filename,args);
		            processInfo.WorkingDirectory = this._buildDirectory;
                    Process.Start(processInfo);
                    Close();
	            } 
            }
		}

		private async void Window_ContentRendered(object sender, EventArgs e)
		{
			// Runs the state choice again once the window has first rendered.
			await StartAppAsync();
		}


		private void OptionsOpenButton_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
		}
		
		private string Replace_Release_Candidate_with_RC(AppVersion version)
		{
			// Every occurrence of "Release_Candidate" in the version text becomes "RC"; other text
			// is left as is.
			return version.ToString().Replace("Release_Candidate", "RC");
		}

		private void Navigate_URL(object sender, RequestNavigateEventArgs e)
		{
			// Opens the link with the system's default handler and marks the event handled, so the
			// hyperlink does not also navigate.
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}

		/// <summary>
		/// Explicit numeric values; the play handler, button text and skip logic all switch on
		/// these members.
		/// </summary>
		internal enum LauncherStatus
		{
			Ready = 0,
			UpdateFailed = 1,
			AppFailed = 2,
			LauncherUpgradeFailed = 3,
			DownloadLauncherUpdate = 4,
			DownloadUpdate = 5,
			DownloadLauncherUpgrade = 6,
			DownloadApp = 7,
			DownloadingUpdate = 8,
			DownloadingApp = 9,
			Unzipping = 10,
		}
	}
}
