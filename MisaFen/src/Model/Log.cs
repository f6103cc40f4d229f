/*
 * Activity-log entry tied to an Order, stamped with local time when it is constructed.
 */
using System;

namespace MisaFen.Model
{
    public class Log : BaseModel
    {
        public Log()
        {
            DateTime = DateTime.Now;
        }

        public Order Order { get; set; }

        public string PopisAktivity { get; set; }

        public DateTime DateTime { get; set; }
    }
}
