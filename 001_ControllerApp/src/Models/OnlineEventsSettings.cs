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
    }
}
