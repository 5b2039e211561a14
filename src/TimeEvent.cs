using System.Collections.Generic;

/// <summary>
/// A list of named timers: each added event counts down by the time handed to process and, once it
/// has run out, leaves the list and gives back its name.
/// </summary>
public class TimeEvent
{
	class Entry
	{
		public float remain;
		public string name;
	}

	List<Entry> events = new List<Entry>();

	public void addEvent(float time, string name)
	{
		events.Add(new Entry { remain = time, name = name });
	}

	public int getCount()
	{
		return events.Count;
	}

	// Counts down the event at index by deltaTime; gives its name once it has run out, otherwise "".
	public string process(float deltaTime, int index)
	{
		if (index < 0 || index >= events.Count)
			return string.Empty;
		Entry entry = events[index];
		entry.remain -= deltaTime;
		if (entry.remain > 0f)
			return string.Empty;
		events.RemoveAt(index);
		return entry.name;
	}
}
