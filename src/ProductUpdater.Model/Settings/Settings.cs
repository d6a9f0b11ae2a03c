using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ProductUpdater.Model
{
    public class Settings
    {
        [JsonProperty("Real_Update_Tray")]
        public RealUpdateTray RealUpdateTray { get; set; }

        [JsonProperty("Fake_Update_Tray")]
        public FakeUpdateTray FakeUpdateTray { get; set; }

        public Settings(string json)
        {
            // Sections missing from the JSON stay null, and the dispatchers dereference them
            // without checking.
            JsonConvert.PopulateObject(json, this);
        }

        internal Settings()
        {
        }
    }

    [JsonObject]
    public class RealUpdateTray
    {
        [JsonProperty("CycleIntervalInHours")]
        public double CycleIntervalInHours { get; set; }
        
        [JsonProperty("ShowRepeatedly")]
        public bool ShowRepeatedly { get; set; }
        
        [JsonProperty("Enabled")]
        public bool IsEnabled { get; set; }
    }

    [JsonObject]
    public class FakeUpdateTray
    {
        /// <summary>
        /// The JSON key differs from the property name, and configuration files must use this exact
        /// key.
        /// </summary>
        [JsonProperty("FakeUpdateFistShowInDays")]
        public double FakeUpdateFirstShowInDays { get; set; }

        [JsonProperty("CycleIntervalInDays")]
        public double CycleIntervalInDays { get; set; }

        [JsonProperty("IntervalBetweenProductsInMinutes")]
        public double IntervalBetweenProductsInMinutes { get; set; }

        [JsonProperty("Enabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("FakeUpdateTrayTimeShownInSec")]
        public int FakeUpdateTrayTimeShownInSec { get; set; }

        /// <summary>
        /// A missing key is populated as -1, meaning any weekday. Values 0 to 6 select Sunday
        /// through Saturday.
        /// </summary>
        [JsonProperty("UpdateDayOfWeek", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(-1)]
        public int? UpdateDayOfWeek { get; set; }
    }
}
