using System.Collections.Generic;

namespace Common.DataStructures {

    /// <summary>
    /// Counts instances by key: each key keeps every instance added under it, in order.
    /// </summary>
    public class InstanceStats {

        private readonly Dictionary<object, List<object>> instances = new Dictionary<object, List<object>>();
        private int count;

        public void Add(object key, object instance) {
            List<object> list;
            if (!instances.TryGetValue(key, out list)) {
                list = new List<object>();
                instances[key] = list;
            }
            list.Add(instance);
            count++;
        }

        public void Clear() {
            instances.Clear();
            count = 0;
        }

        /// <summary>
        /// All instances added, of every key.
        /// </summary>
        public int Count {
            get { return count; }
        }

        public int CountInstancesOf(object key) {
            List<object> list;
            return instances.TryGetValue(key, out list) ? list.Count : 0;
        }

        public IEnumerable<object> GetInstancesOf(object key) {
            List<object> list;
            return instances.TryGetValue(key, out list) ? list : new List<object>();
        }

    }

}
