/*
 * Shows and edits the player's stored settings in a draggable window. The constructor fills the
 * name box, install status, patch version, game executable paths and launcher version from the
 * per-user registry and the running assembly. Pressing Enter in the name box writes the name back
 * under the same key.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Reflection;

namespace Launcher_SAMP
{
    public partial class UserSettings : Window
    {
        public UserSettings()
        {
            InitializeComponent();
         
            // GetValue returns the placeholder text when no name is stored, so the box shows it
            // until a name is saved.
            this.txt_playername.Text = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\SAMP", "PlayerName", "โปรดกรอก ชื่อ_นามสกุล");
            if ((string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\SAMP", "mainGameVersion", "0.0.0.0") == "0.0.0.0")
            {
                lbl_status_install.Content = "ยังไม่ได้ติดตั้งเกม";
            }
            else 
            {
                lbl_verpatch.Content = "_" + (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\SAMP", "mainGameVersion", "0.0.0.0");
                lbl_status_install.Content = "ติดตั้งแล้ว";
                txt_gta_sa.Text = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\SAMP", "gta_sa_exe", "ไม่ทราบ");
                // The tooltip carries the same path, so it can be read in full when the box is
                // narrower than the text.
                txt_gta_sa.ToolTip = txt_gta_sa.Text;
                txt_samp.Text = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\SAMP", "samp_exe", "ไม่ทราบ");
                txt_samp.ToolTip = txt_samp.Text;
            }
            txt_verlauncher.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        //<------------------------------>  
        //< F0R MOVE FORM >  
        //<------------------------------>  
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        private void txt_playername_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                try
                {
                    // Rejects only the exact empty string; a name made only of spaces is saved as
                    // typed.
                    if (txt_playername.Text != "")
                    {
                        Registry.SetValue(@"HKEY_CURRENT_USER\Software\SAMP", "PlayerName", txt_playername.Text);
                        lbl_notify.Content = "_บันทึกชื่อ " + txt_playername.Text + " แล้ว";
                        lbl_notify.Foreground = System.Windows.Media.Brushes.Lime;
                    }
                    else
                    {
                        lbl_notify.Content = "_บันทึกชื่อไม่สำเร็จ โปรดกรอกชื่อผู้เล่น...";
                        lbl_notify.Foreground = System.Windows.Media.Brushes.Red;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            
            }
            else 
            {
                // Any key other than Enter clears the previous notice, so it disappears as soon as
                // editing resumes.
                lbl_notify.Content = "";
            }
        }
    }
}
