/*
 * One user record as a controller holds it: id, flags, schedule id, last event, three raw key byte
 * arrays and an optional card expiry date.
 */
using System;

namespace ControllerApp.Models.Controller
{
    public class ControllerUser
    {
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public bool ParticipateInAntiPassBack { get; set; }
        public int ScheduleId { get; set; }
        public int LastEvent { get; set; }
        public byte[] Key1 { get; set; }
        public byte[] Key2 { get; set; }
        public byte[] Key3 { get; set; }
        public DateTimeOffset? CardExpirationDate { get; set; }
    }
}
