/*
 * Control point payloads as the API sends them. Each point can carry a list of weekly schedules.
 * Each schedule gives one weekday and up to two time periods, each with a start and an end.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ControllerSubModule.Models {
    public class ScheduleDto {
        /// <summary>
        /// Newtonsoft reads an enum from either its number or its name, and in DayOfWeek Sunday is
        /// 0.
        /// </summary>
        [JsonProperty( "day" )]
        public DayOfWeek Day { get; set; }

        /// <summary>
        /// A null time means that bound of the period was not sent.
        /// </summary>
        [JsonProperty( "time_from_preiod_1" )]
        public TimeSpan? FirstPeriodFrom { get; set; }

        [JsonProperty( "time_from_preiod_2" )]
        public TimeSpan? SecondPeriodFrom { get; set; }

        [JsonProperty( "time_to_preiod_1" )]
        public TimeSpan? FirstPeriodTo { get; set; }

        [JsonProperty( "time_to_preiod_2" )]
        public TimeSpan? SecondPeriodTo { get; set; }
    }

    public class ControlPointDto {
        [JsonProperty( "serial" )]
        public int Serial { get; set; }

        [JsonProperty( "name" )]
        public string Name { get; set; }

        [JsonProperty( "location" )]
        public string Location { get; set; }

        [JsonProperty( "date_of_issued" )]
        public DateTime DateOfIssued { get; set; }

        /// <summary>
        /// Null when the JSON gives no expiry date.
        /// </summary>
        [JsonProperty( "valid_due" )]
        public DateTime? ValidDue { get; set; }

        /// <summary>
        /// Null when the point lists no master serial number.
        /// </summary>
        [JsonProperty( "master_serial_number" )]
        public int? MasterSerialNumber { get; set; }

        [JsonProperty( "is_protocol_485" )]
        public bool IsProtocol485 { get; set; }

        [JsonProperty( "schedules" )]
        public IList<ScheduleDto> Schedules { get; set; }
    }
}
