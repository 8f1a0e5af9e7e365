/*
 * Plain settable record of an alarm message, its appearance and elimination times, and a flag.
 */
namespace ralletia
{
    using System;

    public class AlarmMessage
    {
        public string Message { get; set; }

        public DateTime Appeared { get; set; }

        public DateTime Eliminated { get; set; }

        public bool IsEliminated { get; set; }
    }
}
