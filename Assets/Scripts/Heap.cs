using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A priority queue of search nodes. Pop returns the greatest node by CompareTo, which for
/// AStarNode is the one with the lowest TotalCost; of equal nodes, the one pushed first.
/// Enumeration visits every node, in no particular order.
/// </summary>
public class Heap : IEnumerable<AStarNode>
{
	// Data ---

	private struct Entry
	{
		public AStarNode Node;
		public long Order;
	}

	private List<Entry> m_entries = new List<Entry>();
	private long m_pushed;

	// Properties ---

	public int Count
	{
		get { return m_entries.Count; }
	}

	// Methods ---

	public void Add(AStarNode ANode)
	{
		Push(ANode);
	}

	public void Push(AStarNode ANode)
	{
		Entry entry = new Entry();
		entry.Node = ANode;
		entry.Order = m_pushed++;
		m_entries.Add(entry);
		SiftUp(m_entries.Count - 1);
	}

	/// <summary>
	/// Removes and returns the top node; null when empty.
	/// </summary>
	public AStarNode Pop()
	{
		if (m_entries.Count == 0) {
			return null;
		}
		AStarNode top = m_entries[0].Node;
		RemoveAt(0);
		return top;
	}

	/// <summary>
	/// Removes the node (the same object) if it is here; null is ignored.
	/// </summary>
	public void Remove(AStarNode ANode)
	{
		if (ANode == null) {
			return;
		}
		for (int i = 0; i < m_entries.Count; i++) {
			if (ReferenceEquals(m_entries[i].Node, ANode)) {
				RemoveAt(i);
				return;
			}
		}
	}

	public void Clear()
	{
		m_entries.Clear();
	}

	public IEnumerator<AStarNode> GetEnumerator()
	{
		foreach (Entry entry in m_entries) {
			yield return entry.Node;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	private void RemoveAt(int index)
	{
		int last = m_entries.Count - 1;
		m_entries[index] = m_entries[last];
		m_entries.RemoveAt(last);
		if (index < m_entries.Count) {
			SiftUp(index);
			SiftDown(index);
		}
	}

	private bool Above(Entry a, Entry b)
	{
		int compare = a.Node.CompareTo(b.Node);
		if (compare != 0) {
			return compare > 0;
		}
		return a.Order < b.Order;
	}

	private void SiftUp(int index)
	{
		while (index > 0) {
			int parent = (index - 1) / 2;
			if (!Above(m_entries[index], m_entries[parent])) {
				return;
			}
			Swap(index, parent);
			index = parent;
		}
	}

	private void SiftDown(int index)
	{
		while (true) {
			int top = index;
			int left = index * 2 + 1;
			int right = left + 1;
			if (left < m_entries.Count && Above(m_entries[left], m_entries[top])) {
				top = left;
			}
			if (right < m_entries.Count && Above(m_entries[right], m_entries[top])) {
				top = right;
			}
			if (top == index) {
				return;
			}
			Swap(index, top);
			index = top;
		}
	}

	private void Swap(int a, int b)
	{
		Entry entry = m_entries[a];
		m_entries[a] = m_entries[b];
		m_entries[b] = entry;
	}
}
