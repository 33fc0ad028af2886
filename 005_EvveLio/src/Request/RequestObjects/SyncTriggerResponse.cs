/*
 * Reply to a sync trigger: a single complete flag.
 */
using System;

namespace EvveLio.Request.RequestObjects
{
    public class SyncTriggerResponse
    {
        public Boolean complete { get; set; }
    }
}
