// Stand-in for the Toast SDK (Toast.LogNCrash.Implementation): the small JSON reader/writer src/Toast's LogNCrashManager uses, on System.Text.Json.
using System.Text.Json.Nodes;

namespace Toast.LogNCrash.Implementation
{
	public class JSON
	{
		public static JSONNode Parse(string text)
		{
			return new JSONNode(JsonNode.Parse(text));
		}
	}

	public class JSONNode
	{
		readonly JsonNode node;

		internal JSONNode(JsonNode node)
		{
			this.node = node;
		}

		public JSONNode this[string key]
		{
			get
			{
				JsonNode child = node[key];
				return child == null ? null : new JSONNode(child);
			}
			set
			{
				node[key] = value == null ? null : value.node.DeepClone();
			}
		}

		public static implicit operator JSONNode(string value)
		{
			return new JSONNode(JsonValue.Create(value));
		}

		public override string ToString()
		{
			return node == null ? "null" : node.ToJsonString();
		}
	}
}
