/*
 * A WPF launcher window that, on construction, downloads a news JSON to set its background and
 * fill two news panels, then starts a Discord rich presence. The Play button writes the game and
 * client paths under gamefiles into the current user's registry, then launches the client with the
 * configured server address and password. Other handlers open sponsor links, show a settings
 * window, and drag, minimize or close the window. Each action reports its exceptions in a message
 * box instead of letting them propagate.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DiscordRPC;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace Launcher_SAMP
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created with the window and shared by StartDiscordRPC, which initializes it, and
        /// Window_Closed, which disposes it.
        /// </summary>
        private DiscordRpcClient _discord = new DiscordRpcClient(Settings.DiscordAppID);
        public MainWindow()
        {
            InitializeComponent();
            // GetDataNews is async void, so the constructor moves on to StartDiscordRPC before the
            // download finishes; the control updates run after the await on the UI context.
            GetDataNews();
            StartDiscordRPC();
        }
        //<---------------------->
        //<   GET DATA NEWS     >
        //<---------------------->
        private async void GetDataNews()
        {
            try
            {
                var Http_Client = new HttpClient();
                // Network errors, bad JSON, a null result or an invalid image URI all land in the
                // catch, and controls assigned before the failing line keep their new values.
                var news = JsonConvert.DeserializeObject<DataNews.Root>(await Http_Client.GetStringAsync(Settings.NewsJsonLink));
                this.Background = new ImageBrush(new BitmapImage(new Uri(news.main_background)));
                img_news1.Source = new BitmapImage(new Uri(news.news1_urlimg));
                // In a WPF Label a leading underscore is read as an access-key marker rather than
                // shown as text.
                lbl_news1_title.Content = "_" + news.news1_title;
                lbl_news1_datetime.Content = "_" + news.news1_datetime;
                img_news2.Source = new BitmapImage(new Uri(news.news2_urlimg));
                lbl_news2_title.Content = "_" + news.news2_title;
                lbl_news2_datetime.Content = "_" + news.news2_datetime;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //<---------------------->
        //<  DISCORD RICH PRESENCE >
        //<---------------------->
        private void StartDiscordRPC()
        {
            try
            {
                // Initialize must run before SetPresence so the presence has an open client to go
                // through.
                _discord.Initialize();
                _discord.SetPresence(new RichPresence()
                {
                    Assets = new Assets()
                    {
                        LargeImageKey = Settings.DiscordRPCLargeImageKey,
                        LargeImageText = Settings.DiscordRPCLargeImageText,
                        SmallImageKey = Settings.DiscordRPCSmallImageKey,
                        SmallImageText = Settings.DiscordRPCSmallImageText
                    },
                    Buttons = new DiscordRPC.Button[]
                    {
                        new DiscordRPC.Button() { Label = Settings.DiscordRPCButtonLabel, Url = Settings.DiscordRPCButtonUrl }
                    }
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //<---------------------->
        //<      PLAY GAME       >
        //<---------------------->
        private void btn_play_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string PathForInstallGame = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gamefiles");
                string samp_exe = Path.Combine(PathForInstallGame, "samp.exe");
                // Both values point into gamefiles beside the launcher's base directory, e.g.
                // C:\Launcher\gamefiles\gta_sa.exe; SetValue creates the SAMP key if it is absent.
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\SAMP", "gta_sa_exe", Path.Combine(PathForInstallGame, "gta_sa.exe"));
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\SAMP", "samp_exe", samp_exe);
                // The argument has the form "ip:port password", so an empty password leaves a
                // trailing space.
                Process.Start(samp_exe, Settings.SAMP_IP + ":" + Settings.SAMP_PORT + " " + Settings.SAMP_PASSWORD);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void btn_settings_Click(object sender, RoutedEventArgs e)
        {
            new UserSettings().Show();
        }
        //<---------------------->
        //<    SPONSOR LINKS     >
        //<---------------------->
        private void btn_sponsor1_Click(object sender, RoutedEventArgs e)
        {
            OpenLink(Settings.LinkSponsor1);
        }
        private void btn_sponsor2_Click(object sender, RoutedEventArgs e)
        {
            OpenLink(Settings.LinkSponsor2);
        }
        private void OpenLink(string link)
        {
            try
            {
                Process.Start(link);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //<------------------------------>
        //< F0R MOVE FORM & WINDOW BUTTONS >
        //<------------------------------>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is only valid while the left button is down, which this check ensures.
                this.DragMove();
            }
        }
        private void btn_minimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Disposing first closes the Discord connection; Shutdown then ends the application
            // even if a settings window is still open.
            _discord.Dispose();
            Application.Current.Shutdown();
        }
    }
}
