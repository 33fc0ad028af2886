/*
 * Receives sync changes as a ChangeLog of items plus a microtime value. ChangeLog is a
 * List<ChangeLogItem> with two helpers: one collapses the log to one entry per resource, and the
 * other copies the entries of one resource type into a new list.
 */
using System;
using System.Collections.Generic;

namespace EvveLio.Request.RequestObjects
{
    public class SyncChangesResponse
    {
        public ChangeLog events { get; set; }
        public double microtime { get; set; }
    }

    public class ChangeLog : List<ChangeLogItem>
    {
        /// <summary>
        /// Keeps, for each resource_id, the item with the largest microtime, and replaces the list
        /// contents in place. Only a strictly larger microtime replaces an item, so on a tie the
        /// first item seen stays. For example, from id1 at 10, id1 at 12, id2 at 5 and id1 at 12,
        /// the first id1 at 12 and id2 at 5 remain. The result follows the dictionary's enumeration
        /// order. A null resource_id makes the dictionary throw.
        /// </summary>
        public void FilterToCurrentState()
        {
            Dictionary<string, ChangeLogItem> state = new Dictionary<string, ChangeLogItem>();

            foreach (ChangeLogItem item in this)
            {
                if (!state.ContainsKey(item.resource_id))
                {
                    state.Add(item.resource_id, item);
                }
                else
                {
                    if (state[item.resource_id].microtime < item.microtime)
                    {
                        state[item.resource_id] = item;
                    }
                }
            }

            this.Clear();
            this.AddRange(state.Values);
        }

        /// <summary>
        /// Returns a new list, which is empty when nothing matches; the log itself is left
        /// unchanged.
        /// </summary>
        public List<ChangeLogItem> getByResourceType(ResourceType resourceType)
        {
            List<ChangeLogItem> matching = new List<ChangeLogItem>();

            foreach (ChangeLogItem item in this)
            {
                if (item.resource_type == resourceType)
                {
                    matching.Add(item);
                }
            }

            return matching;
        }
    }

    public class ChangeLogItem
    {
        public ResourceStatus current_state { get; set; }
        public SyncEvent event_type { get; set; }
        public long file_size { get; set; }
        public double microtime { get; set; }
        public DateTime event_time { get; set; }
        public string parent_resource { get; set; }
        public string resource_id { get; set; }

        public int version { get; set; }
        public string checksum { get; set; }
        public ResourceType resource_type { get; set; }
        public string resource_name { get; set; }
        public string source_id { get; set; }
    }
}
