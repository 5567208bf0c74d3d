using Newtonsoft.Json;
using Xamarin.Forms;

namespace ControllerApp.Models
{
    /// <summary>
    /// Plain settings with no change notification; null delay or IDs mean the value is unset.
    /// </summary>
    public class OnlineEventsSettings
    {
        /// <summary>
        /// Gets/sets photo preview.
        /// </summary>
        public bool PhotoPreviewEnabled { get; set; }


        /// <summary>
        /// Gets/sets delay time.
        /// </summary>
        public double? PhotoDelay { get; set; }


        /// <summary>
        /// Gets/sets first control point.
        /// </summary>
        public int? FirstControlPointId { get; set; }

        /// <summary>
        /// Gets/sets second control point.
        /// </summary>
        public int? SecondControlPointId { get; set; }


        /// <summary>
        /// Gets/sets third control point.
        /// </summary>
        public int? ThirdControlPointId { get; set; }

        [JsonProperty(nameof(SystemEventsColor))]
        private string _systemEventsColor;

        [JsonProperty(nameof(KeyUserEventsColor))]
        private string _keyUserEventsColor;

        /// <summary>
        /// Gets/sets system events color. Stored as its hex text, because a Color does not read
        /// back from JSON; Color.Default when none is stored.
        /// </summary>
        [JsonIgnore]
        public Color SystemEventsColor
        {
            get => string.IsNullOrEmpty(_systemEventsColor) ? Color.Default : Color.FromHex(_systemEventsColor);
            set => _systemEventsColor = value.IsDefault ? null : value.ToHex();
        }

        /// <summary>
        /// Gets/sets key user events color, stored like SystemEventsColor.
        /// </summary>
        [JsonIgnore]
        public Color KeyUserEventsColor
        {
            get => string.IsNullOrEmpty(_keyUserEventsColor) ? Color.Default : Color.FromHex(_keyUserEventsColor);
            set => _keyUserEventsColor = value.IsDefault ? null : value.ToHex();
        }
    }
}
