// Stand-in for the protobuf-csharp-port lite runtime (Google.ProtocolBuffers.Collections): the list behind repeated fields, frozen once its message is built.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Google.ProtocolBuffers.Collections
{
	public sealed class PopsicleList<T> : IList<T>, IList
	{
		private readonly List<T> items = new List<T>();
		private bool readOnly;

		public void MakeReadOnly()
		{
			readOnly = true;
		}

		private void CheckMutable()
		{
			if (readOnly)
				throw new NotSupportedException("List is read-only");
		}

		public T this[int i]
		{
			get { return items[i]; }
			set { CheckMutable(); items[i] = value; }
		}

		public int Count { get { return items.Count; } }
		public bool IsReadOnly { get { return readOnly; } }
		public void Add(T item) { CheckMutable(); items.Add(item); }
		public void Clear() { CheckMutable(); items.Clear(); }
		public bool Contains(T item) { return items.Contains(item); }
		public void CopyTo(T[] array, int index) { items.CopyTo(array, index); }
		public int IndexOf(T item) { return items.IndexOf(item); }
		public void Insert(int index, T item) { CheckMutable(); items.Insert(index, item); }
		public bool Remove(T item) { CheckMutable(); return items.Remove(item); }
		public void RemoveAt(int index) { CheckMutable(); items.RemoveAt(index); }
		public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }

		object IList.this[int i] { get { return this[i]; } set { this[i] = (T)value; } }
		bool IList.IsFixedSize { get { return readOnly; } }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return items; } }
		int IList.Add(object item) { Add((T)item); return items.Count - 1; }
		bool IList.Contains(object item) { return item is T && Contains((T)item); }
		int IList.IndexOf(object item) { return item is T ? IndexOf((T)item) : -1; }
		void IList.Insert(int index, object item) { Insert(index, (T)item); }
		void IList.Remove(object item) { if (item is T) Remove((T)item); }
		void ICollection.CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
	}
}
