/*
 * Request parameter type whose endpoint path is whatever string the constructor receives, with
 * results typed as DescribeResult.
 */
using EvveLio.Request;

namespace EvveLio.Request
{
    public class Describer : RequestParams<DescribeResult>
    {
        private string dEndPoint;
        override internal string endPoint { get { return dEndPoint; } }

        public Describer(string endPoint)
        {
            this.dEndPoint = endPoint;
        }
    }

}
