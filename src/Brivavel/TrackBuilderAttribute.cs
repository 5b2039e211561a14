/*
 * Marks a class with a track builder name, kept in Name.
 */
using System;
namespace Brivavel
{
	[AttributeUsage(AttributeTargets.Class)]
	public class TrackBuilderAttribute : Attribute
	{
		public readonly string Name;
		public TrackBuilderAttribute(string name) { this.Name = name; }
	}
}
