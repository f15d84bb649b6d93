// Stand-in for UnityEngine.InputSystem.Utilities.ReadOnlyArray: a read-only view of an array (indexer, Count, foreach).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public readonly struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] array;

        /// <summary>
        /// Wraps the whole array; the package also offers an offset-and-length constructor.
        /// </summary>
        public ReadOnlyArray(TValue[] array) { this.array = array; }

        public int Count => array == null ? 0 : array.Length;
        public TValue this[int index] => array[index];

        public IEnumerator<TValue> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return array[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
