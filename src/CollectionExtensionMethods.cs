/*
 * Adds IsNullOrEmpty to non-generic collections; it returns true for null or a zero count.
 */
using System.Collections;

public static class CollectionExtensionMethods
{
	public static bool IsNullOrEmpty(this ICollection collection)
	{
		return collection == null || collection.Count == 0;
	}
}
