// Stand-in for the outside JSON class `JSONObject` that the game's scripts call
// (src/UserProfilesCoordinator.cs reads the web API's answers with it). Only the members the
// callers use are here: the constructor from text, the bool test (`if (!json)`), both GetField
// forms, IsArray and list. It reads with System.Text.Json and never writes.
using System;
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	private readonly JsonElement element;
	private readonly bool valid;
	private List<JSONObject> items;

	// Text that is not a JSON object or array (empty, "ERROR...", a bare number, bad JSON)
	// leaves the object invalid: it tests false, has no fields and an empty list.
	public JSONObject(string text)
	{
		if (string.IsNullOrEmpty(text))
			return;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(text))
			{
				JsonValueKind kind = document.RootElement.ValueKind;
				if (kind != JsonValueKind.Object && kind != JsonValueKind.Array)
					return;
				element = document.RootElement.Clone();
				valid = true;
			}
		}
		catch (JsonException)
		{
		}
	}

	private JSONObject(JsonElement element)
	{
		this.element = element;
		valid = true;
	}

	// True for a parsed object or array, or any value reached through GetField/list.
	public static implicit operator bool(JSONObject json)
	{
		return (object)json != null && json.valid;
	}

	public static bool operator !(JSONObject json)
	{
		return (object)json == null || !json.valid;
	}

	public bool IsArray
	{
		get { return valid && element.ValueKind == JsonValueKind.Array; }
	}

	bool IsObject
	{
		get { return valid && element.ValueKind == JsonValueKind.Object; }
	}

	// The elements of an array or the values of an object, in order; empty for anything else.
	public List<JSONObject> list
	{
		get
		{
			if (items != null)
				return items;
			items = new List<JSONObject>();
			if (IsArray)
			{
				foreach (JsonElement child in element.EnumerateArray())
					items.Add(new JSONObject(child));
			}
			else if (IsObject)
			{
				foreach (JsonProperty property in element.EnumerateObject())
					items.Add(new JSONObject(property.Value));
			}
			return items;
		}
	}

	// The field's value, or null when this is not an object or has no such field.
	public JSONObject GetField(string name)
	{
		JsonElement child;
		if (!IsObject || name == null || !element.TryGetProperty(name, out child))
			return null;
		return new JSONObject(child);
	}

	// True when the field exists and is not null; the value is then given as text: a string
	// without quotes, a number or bool as written, an object or array as its JSON. On false the
	// value is left as it was.
	public bool GetField(ref string value, string name)
	{
		JsonElement child;
		if (!IsObject || name == null || !element.TryGetProperty(name, out child))
			return false;
		if (child.ValueKind == JsonValueKind.Null || child.ValueKind == JsonValueKind.Undefined)
			return false;
		value = child.ValueKind == JsonValueKind.String ? child.GetString() : child.GetRawText();
		return true;
	}
}
