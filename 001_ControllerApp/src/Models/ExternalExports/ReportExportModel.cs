/*
 * Flat, text-only row for exporting a report entry: control point, date, time, name and event
 * type.
 */
namespace ControllerApp.Models.ExternalExports
{
    public class ReportExportModel
    {
        public string ControlPointName { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string Name { get; set; }
        public string EventType { get; set; }
    }
}
