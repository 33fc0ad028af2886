/*
 * Models a self-description record: a name, version and text plus two trees of entries, one for
 * input parameters and one for returned fields. Each entry can nest entries of its own kind in its
 * parameters list, so an object-valued field lists its sub-fields beneath it.
 */
using System.Collections.Generic;

namespace EvveLio.Request
{
    public class DescribeResult
    {
        public string name { get; set; }
        public string version { get; set; }
        public string description { get; set; }
        public List<DescribeInputParameter> parameters { get; set; }
        public List<DescribeReturnParamter> returns { get; set; }

    }

    public class DescribeInputParameter
    {
        public string field { get; set; }
        public bool required { get; set; }
        public string data_type { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Typed as object so an example of any JSON shape (string, number or object) can be held
        /// as received.
        /// </summary>
        public object example { get; set; }
        public List<DescribeInputParameter> parameters { get; set; }
    }

    public class DescribeReturnParamter
    {
        public string field { get; set; }
        public string data_type { get; set; }
        public string description { get; set; }
        public object example { get; set; }
        public List<DescribeReturnParamter> parameters { get; set; }
    }

}
