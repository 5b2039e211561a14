/// <summary>Categories of S_Item beside those the code tests by number.</summary>
public enum ItemCategory
{
	/// <summary>A message item given to a girl.</summary>
	MiniMessage = 617,
}
