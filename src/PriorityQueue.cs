using System.Collections.Generic;

// Items come out lowest priority value first; equal priorities keep their order of arrival.
public class PriorityQueue<T>
{
	private List<KeyValuePair<T, double>> m_items = new List<KeyValuePair<T, double>>();

	public int Count
	{
		get { return m_items.Count; }
	}

	public void Enqueue(T item, double priority)
	{
		int index = m_items.Count;
		while (index > 0 && m_items[index - 1].Value > priority)
		{
			--index;
		}
		m_items.Insert(index, new KeyValuePair<T, double>(item, priority));
	}

	public T Dequeue()
	{
		T item = m_items[0].Key;
		m_items.RemoveAt(0);
		return item;
	}

	public bool Contains(T item)
	{
		return m_items.Exists(kvp => EqualityComparer<T>.Default.Equals(kvp.Key, item));
	}
}
