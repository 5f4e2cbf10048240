/*
 * Describes the update JSON that Loading deserializes: target launcher and game versions, compared
 * as exact strings, and the download URLs used when they differ.
 */
using System.Net.Http;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Launcher_SAMP
{
    class DataUpdate
    {
        public class Root
        {
            public string URLForUpdateLauncher { get; set; }
            public string VersionMainGameCurrent { get; set; }
            public string URLForUpdateMainGame { get; set; }
            public string VersionLauncherCurrent { get; set; }
        }
    }
}
