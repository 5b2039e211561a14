/// <summary>
/// Pairs a girl's memory record with its display state for one list cell.
/// </summary>
public class MemoryCell
{
	public S_GirlMemory memory;
	public MemoryState memState;

	public MemoryCell(S_GirlMemory _memory, MemoryState _memState)
	{
		memory = _memory;
		memState = _memState;
	}
}
