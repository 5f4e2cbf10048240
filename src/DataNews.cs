/*
 * Describes the news JSON as a main background plus title, image URL and date-time text for two
 * items, with Newtonsoft.Json matching JSON keys to these property names.
 */
using System.Net.Http;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Launcher_SAMP
{
    class DataNews
    {
        public class Root
        {
            public string main_background { get; set; }
            public string news1_title { get; set; }
            public string news1_urlimg { get; set; }
            public string news1_datetime { get; set; }
            public string news2_title { get; set; }
            public string news2_urlimg { get; set; }
            public string news2_datetime { get; set; }
        }
    }

}
