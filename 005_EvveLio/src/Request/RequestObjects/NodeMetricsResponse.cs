/*
 * Holds a server load string and boolean read and write checks for several storage backends, as
 * returned by the metrics call.
 */
namespace EvveLio.Request.RequestObjects
{
    public class NodeMetricsResponse
    {
        public string server_load { get; set; }
        public bool mysql_read_check { get; set; }
        public bool cassandra_write_check { get; set; }

        public bool cassandra_read_check { get; set; }
        public bool membase_check { get; set; }
    }

}
