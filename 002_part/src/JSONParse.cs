using System;
using System.Text.Json;

/// <summary>
/// Reads JSON text into a HashObject tree: an object becomes a table by key, an array a table
/// keyed by the array-key prefix and the index, and a scalar a value (string, bool, int, long or
/// double, as written). Text that is not JSON throws.
/// </summary>
[Serializable]
public class JSONParse : fortress.JSONParseCS
{
	private static JSONParse inst;

	public static JSONParse defaultInst()
	{
		if (inst == null)
		{
			inst = new JSONParse();
		}
		return inst;
	}

	public override HashObject StartParse(object source, object reviver)
	{
		using (JsonDocument doc = JsonDocument.Parse(source.ToString()))
		{
			return Read(doc.RootElement);
		}
	}

	private static HashObject Read(JsonElement e)
	{
		HashObject ho = new HashObject();
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				foreach (JsonProperty p in e.EnumerateObject())
				{
					ho[p.Name] = Read(p.Value);
				}
				break;
			case JsonValueKind.Array:
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray())
				{
					ho[fortress.Global.ap + i++] = Read(item);
				}
				break;
			case JsonValueKind.String:
				ho.Value = e.GetString();
				break;
			case JsonValueKind.Number:
				int n;
				long l;
				ho.Value = e.TryGetInt32(out n) ? (object)n : e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				ho.Value = e.GetBoolean();
				break;
		}
		return ho;
	}

	public static string Quote(string text)
	{
		return JsonSerializer.Serialize(text);
	}
}
