using Newtonsoft.Json;

namespace ControllerSubModule.Models.Evviren
{
    /// <summary>
    /// The firmware check reply: Update is the newest version, "0" when there is none.
    /// </summary>
    public class OtaDto : WebApiData
    {
        [JsonProperty("update")]
        public string Update { get; set; }

        [JsonProperty("info")]
        public OtaInfo Info { get; set; }
    }
}
