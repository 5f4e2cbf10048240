/*
 * Holds static values read across the launcher: server address, port and password, the update and
 * news JSON endpoints, Discord Rich Presence image keys, texts and button, and two sponsor links.
 */
using System.Net.Http;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Launcher_SAMP
{
    class Settings
    {
        /// <summary>
        /// Address and port are kept as strings, not as parsed numbers.
        /// </summary>
        public static string SAMP_IP = "203.0.113.10";
        public static string SAMP_PORT = "7777";
        public static string SAMP_PASSWORD = "";

        /// <summary>
        /// Loading.GetDataUpdate fetches this URL and expects JSON matching DataUpdate.Root.
        /// </summary>
        public static string UpdateJsonLink = "http://203.0.113.10/update.json";
        public static string NewsJsonLink = "http://203.0.113.10/news.json";

        //<Discord RPC>
        public static string DiscordAppID = "YOUR_DISCORD_APP_ID";
        public static string DiscordRPCLargeImageKey = "logo";
        public static string DiscordRPCLargeImageText = "Sample Town ss2";
        public static string DiscordRPCSmallImageKey = "logo";
        public static string DiscordRPCSmallImageText = "สวัสดีฮ้าบ";
        public static string DiscordRPCButtonUrl = "https://discord.gg/example-invite";
        public static string DiscordRPCButtonLabel = "Discord";

        public static string LinkSponsor1 = "https://discord.gg/example-invite";
        public static string LinkSponsor2 = "https://discord.gg/example-invite";
    }
}
