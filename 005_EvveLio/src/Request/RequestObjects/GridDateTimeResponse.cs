/*
 * Holds one server time in several forms: a fractional mtime, an integer time, a sql_date string
 * and a DateTime.
 */
using System;

namespace EvveLio.Request.RequestObjects
{
    public class GridDateTimeResponse
    {
        public double mtime { get; set; }
        public long time { get; set; }
        public string sql_date { get; set; }
        public DateTime datetime { get; set; }
    }
}
