/*
 * Runs the startup update check before the main window opens. The constructor reads the installed
 * game version from the per-user registry and starts GetDataUpdate, which fetches the update JSON
 * into _update and then chains CheckUpdate_Launcher and CheckUpdate_Patch. A launcher version
 * mismatch downloads a setup program, runs it and exits. A game version mismatch downloads a zip,
 * clears the game folder, extracts the zip on a BackgroundWorker, stores the new version and
 * restarts; when both versions match, MainWindow replaces this window. The WebClient and worker
 * callbacks share ProgressChanged, the file counters and the temp folder path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ionic;
using Ionic.Zip;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace Launcher_SAMP
{
    public partial class Loading : Window
    {
        /// <summary>
        /// Set by GetDataUpdate, and the check methods are reached only after it is set, since
        /// every later step reads its versions and URLs from it.
        /// </summary>
        private DataUpdate.Root _update;
        private string PathTempDownload { get; set; }
        private string PathForInstallGame { get; set; }
        private string mainGameVersion { get; set; }
        private BackgroundWorker _worker;
        /// <summary>
        /// Written by ExtractFile_DoWork on the worker thread and read by _worker_ProgressChanged
        /// on the UI thread to show a count such as 3/10.
        /// </summary>
        int fileAmount;
        int fileIndex = 0;
        public Loading()
        {
            InitializeComponent();
            // Both folders sit under the application base directory; tempdownload holds downloads
            // until extraction finishes and is emptied afterwards.
            PathTempDownload = AppDomain.CurrentDomain.BaseDirectory + "/tempdownload";
            PathForInstallGame = AppDomain.CurrentDomain.BaseDirectory + "/gamefiles";
            mainGameVersion = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\SAMP", "mainGameVersion", "1.0.0.0");
            // Started without awaiting, so the constructor returns and the window shows while the
            // request runs.
            GetDataUpdate();
          
        }
        //<------------------------------------------->
        //< PROCESS UPDATE LAUNCHER & PATCH OF GAME>
        //<------------------------------------------->
        //<---------------------->
        //< GET DATE RESOURCES  >
        //<---------------------->
        private async void GetDataUpdate()
        {
            // A failure in the request, in deserialization or in the awaited launcher and patch
            // checks surfaces here as a message box, and the window then stays on its last status.
            try
            {
                var Http_Client = new HttpClient();
                var request = new HttpRequestMessage(HttpMethod.Get, Settings.UpdateJsonLink);
                var response = await Http_Client.SendAsync(request);
                // Throws on a non-success status, so the catch reports it and nothing is
                // deserialized.
                response.EnsureSuccessStatusCode();
                _update = JsonConvert.DeserializeObject<DataUpdate.Root>(await response.Content.ReadAsStringAsync());
                await CheckUpdate_Launcher();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //<------------------------------->
        //< CHECK UPDATE LAUNCHER VERSION >
        //<------------------------------->
        private async Task CheckUpdate_Launcher()
        {
            await Task.Delay(500);
            lbl_status.Content = "กำลังตรวจสอบเวอร์ชั่น Launcher...";
            string launcherversion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            if (launcherversion != _update.VersionLauncherCurrent)
            {
                await Task.Delay(500);
                lbl_status.Content = "กำลังดาวน์โหลดไฟล์ Launcher...";
                using (WebClient client = new WebClient())
                {
                    // Removes a setup file left from an earlier run, or creates the folder when it
                    // is missing, before downloading to the same name.
                    if (Directory.Exists(PathTempDownload))
                    {
                        if (File.Exists(PathTempDownload + "/setup_update_launcher.exe"))
                        {
                            File.Delete(PathTempDownload + "/setup_update_launcher.exe");
                        }
                    }
                    else
                    {
                        Directory.CreateDirectory(PathTempDownload + "/");
                    }
                    client.DownloadFileCompleted +=new System.ComponentModel.AsyncCompletedEventHandler(DownloadLauncherCompleted);
                    client.DownloadProgressChanged +=new DownloadProgressChangedEventHandler(ProgressChanged);
                    // Returns at once while the download continues in the background;
                    // DownloadLauncherCompleted takes over, so this path never reaches
                    // CheckUpdate_Patch.
                    client.DownloadFileAsync(new Uri(_update.URLForUpdateLauncher), PathTempDownload + "/setup_update_launcher.exe");
                }
            }
            else 
            {
                await CheckUpdate_Patch();
            }
        }
        private async void DownloadLauncherCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // On a failed download the message is shown and the window stays on its current status
            // with no retry.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            lbl_status_progressvalue.Content = "";
            lbl_status.Content = "กำลังเปิดไฟล์อัพเดต...";
            await Task.Delay(2000);
            // The downloaded setup is started and the launcher exits right away, leaving the
            // installer to replace it.
            Process.Start(PathTempDownload + "/setup_update_launcher.exe");
            Application.Current.Shutdown();
        }
        //<------------------------------->
        //< ANIMATE PROGRESS CHANGE >
        //<------------------------------->
        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Divides by 1024 twice to get megabytes: 5,242,880 bytes received of 10,485,760 shows
            // as 5.00 Mb / 10.00 Mb, with the bar at 50.
            lbl_status_progressvalue.Content = string.Format("{0} Mb / {1} Mb", (e.BytesReceived / 1024d / 1024d).ToString("0.00"), (e.TotalBytesToReceive / 1024d / 1024d).ToString("0.00"));
            pgb_status.Value = e.ProgressPercentage;
        }
        //<---------------------------->
        //<    CHECK UPDATE PATCH     >
        //<---------------------------->
        private async Task CheckUpdate_Patch()
        {
            await Task.Delay(500);
            lbl_status.Content = "กำลังตรวจสอบเวอร์ชั่นแพท...";
            // Uses the same exact-string rule as the launcher check, but the installed version
            // comes from the registry rather than the assembly.
            if (mainGameVersion != _update.VersionMainGameCurrent)
            {
                await Task.Delay(500);
                lbl_status.Content = "_กำลังดาวน์โหลดแพท " + _update.VersionMainGameCurrent + "...";
                using (WebClient client = new WebClient())
                {
                    if (Directory.Exists(PathTempDownload))
                    {
                        if (File.Exists(PathTempDownload + "/patch.zip"))
                        {
                            File.Delete(PathTempDownload + "/patch.zip");
                        }
                    }
                    else
                    {
                        Directory.CreateDirectory(PathTempDownload + "/");
                    }
                    client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(DownloadPatchCompleted);
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
                    // DownloadPatchCompleted continues once the zip is written; ProgressChanged is
                    // reused for the byte display.
                    client.DownloadFileAsync(new Uri(_update.URLForUpdateMainGame), PathTempDownload + "/patch.zip");
                }
            }
            else
            {
                lbl_status.Content = "กำลังพาคุณไป";
                await Task.Delay(1000);
                // Reached only when both the launcher and game versions match.
                MainWindow Home = new MainWindow();
                Home.Show();
                this.Close();
            }
        }
        private async void DownloadPatchCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Shows exceptions from clearing old files or starting the worker here, because an
            // async void handler has no caller to receive them.
            try
            {
                await UnZipPatchUpdateAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //<------------------------------->
        //<      UN ZIP UPDATE PATCH      >
        //<------------------------------->
        private async Task UnZipPatchUpdateAsync()
        {
            lbl_status_progressvalue.Content = "";
            // Empties the game folder but keeps the folder itself; files or folders that cannot be
            // deleted are skipped silently and remain.
            if (Directory.Exists(PathForInstallGame + "/"))
            {
                lbl_status.Content = "กำลังลบไฟล์ Patch เวอร์ชั่นเก่าโปรดรอ...";
                await Task.Delay(2000);
                System.IO.DirectoryInfo di = new DirectoryInfo(PathForInstallGame + "/");
                foreach (FileInfo file in di.GetFiles())
                {
                    try
                    {
                        file.Delete();
                    }
                    catch { }
                   
                }
                foreach (DirectoryInfo dir in di.GetDirectories())
                {
                    try
                    {
                        dir.Delete(true);
                    }
                    catch { }
                   
                }
            }
            lbl_status.Content = "กำลังแตกไฟล์อัพเดต...";
            await Task.Delay(5000);
            // Without the zip the worker never starts and only a warning appears, so the stored
            // version stays unchanged and the next launch downloads again.
            if (File.Exists(PathTempDownload + "/patch.zip"))
            {
                this._worker = new System.ComponentModel.BackgroundWorker();
                this._worker.DoWork += new System.ComponentModel.DoWorkEventHandler(ExtractFile_DoWork);
                this._worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this._worker_ProgressChanged);
                this._worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(ExtractFile_RunWorkerCompletedAsync);
                // Must be true before RunWorkerAsync, because ReportProgress, called from
                // Zip_ExtractProgress, throws when progress reporting is off.
                this._worker.WorkerReportsProgress = true;
                this._worker.RunWorkerAsync();
            }
            else 
            {
                MessageBox.Show("Oops!! มีบางอย่างผิดปกติ ไม่พบไฟล์สำหรับอัพเดต Patch!", this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Ignores the percentage in e and builds the text and bar from the file counters, so
            // the bar moves once per archive entry: Maximum 10 and Value 3 once the third entry
            // starts.
            this.lbl_status_progressvalue.Content = (this.fileIndex.ToString() + "/" + this.fileAmount.ToString());
            this.pgb_status.Maximum = this.fileAmount;
            this.pgb_status.Value = this.fileIndex;
        }
        /// <summary>
        /// Runs on a worker thread and reaches UI elements only through Dispatcher.Invoke.
        /// </summary>
        private void ExtractFile_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.fileIndex = 0;
                this.fileAmount = 0;
                using (ZipFile zip1 = ZipFile.Read(PathTempDownload + "/patch.zip"))
                {
                    // The total comes from the archive's entry count before any entry is
                    // extracted.
                    fileAmount = zip1.Count;
                    zip1.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(Zip_ExtractProgress);
                    foreach (ZipEntry entry in zip1)
                    {
                        fileIndex++;
                        // Entries land under the application base directory with their archive
                        // paths, so the zip's own folder layout decides where files go, and
                        // existing files are overwritten without prompting.
                        entry.Extract((AppDomain.CurrentDomain.BaseDirectory + "/"), ExtractExistingFileAction.OverwriteSilently);
                    }
                }
            }
            catch (Exception ex)
            {
                // The message box runs on the UI thread, then the exception is rethrown so
                // RunWorkerCompleted receives it in e.Error.
                Dispatcher.Invoke(() => MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error));
                throw;
            }
        }
        private void Zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            // Skips events with no known total, which also avoids dividing by zero; each report
            // raises _worker_ProgressChanged on the UI thread.
            if (e.TotalBytesToTransfer > 0)
            {
                long progressPercentage = (e.BytesTransferred * int.MaxValue) / e.TotalBytesToTransfer;
                this._worker.ReportProgress((int)progressPercentage);
            }
        }
        private async void ExtractFile_RunWorkerCompletedAsync(object sender, RunWorkerCompletedEventArgs e)
        {
            // ExtractFile_DoWork has already shown the error, so the handler just stops; the
            // registry keeps the old version and the temp zip stays.
            if (e.Error != null)
            {
                return;
            }
            // Records the new version only after extraction succeeded, so an interrupted update
            // runs again at the next start.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\SAMP", "mainGameVersion", _update.VersionMainGameCurrent);
            // Empties tempdownload as far as possible and ignores entries that cannot be deleted.
            System.IO.DirectoryInfo di = new DirectoryInfo(PathTempDownload);
            foreach (FileInfo file in di.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch { }
            }
            foreach (DirectoryInfo dir in di.GetDirectories())
            {
                try
                {
                    dir.Delete(true);
                }
                catch { }
                
            }
            lbl_status_progressvalue.Content = "";
            lbl_status.Content = "กำลังรีสตาร์ท Launcher ในอีก 5 วินาที โปรดรอ...";
            await Task.Delay(5000);
            // Starts a new instance from the executing assembly's path before shutting down, so
            // the checks run again against the newly stored version.
            Process.Start(Assembly.GetExecutingAssembly().Location);
            Application.Current.Shutdown();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so it is called only on a left
            // press.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
