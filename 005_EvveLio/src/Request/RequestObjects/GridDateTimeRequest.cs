/*
 * Requests the server's date and time, with an optional usetime string.
 */
namespace EvveLio.Request.RequestObjects
{
    public class GridDateTimeRequest : RequestParams<GridDateTimeResponse>
    {
        internal override string endPoint { get { return "grid/datetime"; } }
        public string usetime { get; set; }
    }
}
