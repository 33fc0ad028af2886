/*
 * Lists the account's devices. The class is internal, and its constructor sets include_roots to
 * true for every request.
 */
using System;

namespace EvveLio.Request.RequestObjects
{
    class ListAccountDevicesRequest : RequestParams<ListAccountDevicesResponse>
    {
        internal override string endPoint { get { return "account/devices"; } }

        public Boolean include_roots { get; set; }

        public ListAccountDevicesRequest()
        {
            this.include_roots = true;
        }
    }
}
