/*
 * Wraps a HashSet, so adding a member that is already there changes nothing. Remove reports
 * whether the item was present. Membership uses T's default equality, and enumeration follows the
 * HashSet's order, not the order of insertion.
 */
using System.Collections;
using System.Collections.Generic;

namespace Common.DataStructures {

    /// <summary>
    /// An unordered collection that holds each member once.
    /// </summary>
    public class Set<T> : IEnumerable<T> {

        private readonly HashSet<T> items = new HashSet<T>();

        public void Add(T item) {
            items.Add(item);
        }

        public bool Remove(T item) {
            return items.Remove(item);
        }

        public int Count {
            get { return items.Count; }
        }

        public IEnumerator<T> GetEnumerator() {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

    }

}
