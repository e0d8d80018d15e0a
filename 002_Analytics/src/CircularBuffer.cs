using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A fixed number of the latest values put in; enumerated from the oldest to the latest.
/// </summary>
public class CircularBuffer<T> : IEnumerable<T> {
	protected T[] mItems;
	protected int mNext = 0;
	protected int mSize = 0;
	protected bool mOverwrite;

	/// <summary>
	/// With overwrite, a Put on a full buffer drops the oldest value; without it, the Put is ignored.
	/// </summary>
	public CircularBuffer (int capacity, bool overwrite) {
		mItems = new T[capacity];
		mOverwrite = overwrite;
	}

	public int Size {
		get { return mSize; }
	}

	public void Put (T item) {
		if (mSize == mItems.Length && !mOverwrite) {
			return;
		}
		mItems[mNext] = item;
		mNext = (mNext + 1) % mItems.Length;
		if (mSize < mItems.Length) {
			++mSize;
		}
	}

	/// <summary>
	/// The value put in back steps ago: 1 is the latest.
	/// </summary>
	public T Peek (int back) {
		return mItems[(mNext - back + mItems.Length) % mItems.Length];
	}

	public IEnumerator<T> GetEnumerator () {
		for (int back = mSize; back >= 1; --back) {
			yield return Peek (back);
		}
	}

	IEnumerator IEnumerable.GetEnumerator () {
		return GetEnumerator ();
	}
}
