// Stand-in for Mirror (networking): working host-mode replacement. SyncList<T>: a list that raises
// Callback(op, index, oldItem, newItem) on every change, as Mirror does on the host. Subclasses say
// how an item is written and read (SerializeItem / DeserializeItem); with one host process nothing
// is sent, so those are only part of the shape.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mirror
{
    public abstract class SyncList<T> : IList<T>, IReadOnlyList<T>
    {
        public enum Operation : byte
        {
            OP_ADD,
            OP_CLEAR,
            OP_INSERT,
            OP_REMOVEAT,
            OP_SET
        }

        public delegate void SyncListChanged(Operation op, int itemIndex, T oldItem, T newItem);

        public event SyncListChanged Callback;

        // Runtime content: not copied by Instantiate (Unity does not serialize a SyncList's items).
        [NonSerialized]
        List<T> objects;

        List<T> Items { get { return objects ?? (objects = new List<T>()); } }

        protected abstract void SerializeItem(NetworkWriter writer, T item);
        protected abstract T DeserializeItem(NetworkReader reader);

        void AddOperation(Operation op, int index, T oldItem, T newItem)
        {
            Callback?.Invoke(op, index, oldItem, newItem);
        }

        public int Count { get { return Items.Count; } }

        public bool IsReadOnly { get { return false; } }

        public T this[int i]
        {
            get { return Items[i]; }
            set
            {
                T oldItem = Items[i];
                if (EqualityComparer<T>.Default.Equals(oldItem, value)) return;
                Items[i] = value;
                AddOperation(Operation.OP_SET, i, oldItem, value);
            }
        }

        public void Add(T item)
        {
            Items.Add(item);
            AddOperation(Operation.OP_ADD, Items.Count - 1, default(T), item);
        }

        public void Clear()
        {
            Items.Clear();
            AddOperation(Operation.OP_CLEAR, 0, default(T), default(T));
        }

        public void Insert(int index, T item)
        {
            Items.Insert(index, item);
            AddOperation(Operation.OP_INSERT, index, default(T), item);
        }

        public void RemoveAt(int index)
        {
            T oldItem = Items[index];
            Items.RemoveAt(index);
            AddOperation(Operation.OP_REMOVEAT, index, oldItem, default(T));
        }

        public bool Remove(T item)
        {
            int index = Items.IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }

        public bool Contains(T item)
        {
            return Items.Contains(item);
        }

        public int IndexOf(T item)
        {
            return Items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            Items.CopyTo(array, arrayIndex);
        }

        public List<T>.Enumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
