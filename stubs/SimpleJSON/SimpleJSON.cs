// Stand-in for the SimpleJSON library, written for this project; only the members the game's scripts use
// (JSON.Parse, the string and int indexers, Value, Count). Parsing is done by System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			using var doc = JsonDocument.Parse(aJSON);
			return new JSONNode(doc.RootElement.Clone());
		}
	}

	public class JSONNode
	{
		readonly JsonElement element;
		readonly bool exists;

		internal JSONNode(JsonElement element) { this.element = element; exists = true; }
		JSONNode() { }

		public JSONNode this[string aKey]
		{
			get
			{
				if (exists && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out var v)) return new JSONNode(v);
				return new JSONNode();
			}
		}

		public JSONNode this[int aIndex]
		{
			get
			{
				if (exists && element.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.GetArrayLength()) return new JSONNode(element[aIndex]);
				return new JSONNode();
			}
		}

		public int Count =>
			!exists ? 0 : element.ValueKind == JsonValueKind.Array ? element.GetArrayLength()
			: element.ValueKind == JsonValueKind.Object ? CountProps() : 0;

		int CountProps() { int n = 0; foreach (var _ in element.EnumerateObject()) n++; return n; }

		// The text of a string, number or bool; "" for a missing key, null or a container.
		public string Value =>
			!exists ? "" : element.ValueKind switch
			{
				JsonValueKind.String => element.GetString(),
				JsonValueKind.Number => element.GetRawText(),
				JsonValueKind.True => "true",
				JsonValueKind.False => "false",
				_ => "",
			};

		public override string ToString() => exists ? element.GetRawText() : "";
	}
}
