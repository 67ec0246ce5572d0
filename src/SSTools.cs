using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Shared delegates and helpers for reading server replies and saved data.
/// </summary>
public static class SSTools
{
	public delegate void Callback();
	public delegate void CallbackArg(object arg);

	/// <summary>
	/// 0 when the key is missing.
	/// </summary>
	public static int GetDictInt(string key, IDictionary dict)
	{
		return dict != null && dict.Contains(key) && dict[key] != null ? Convert.ToInt32(dict[key], CultureInfo.InvariantCulture) : 0;
	}

	/// <summary>
	/// null when the key is missing.
	/// </summary>
	public static string GetDictString(string key, IDictionary dict)
	{
		return dict != null && dict.Contains(key) && dict[key] != null ? Convert.ToString(dict[key], CultureInfo.InvariantCulture) : null;
	}

	public static float ToFloat(object o)
	{
		return Convert.ToSingle(o, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The bounds of all renderers of the object and its children.
	/// </summary>
	public static Bounds CalculateBounds(GameObject go)
	{
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0)
			return new Bounds(go.transform.position, Vector3.zero);
		Bounds b = renderers[0].bounds;
		foreach (Renderer r in renderers)
			b.Encapsulate(r.bounds);
		return b;
	}

	#region JSON
	public static string ToJson(object o)
	{
		return JsonSerializer.Serialize(o);
	}

	/// <summary>
	/// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers int or long.
	/// </summary>
	public static object FromJson(string json)
	{
		using (JsonDocument doc = JsonDocument.Parse(json))
			return FromJson(doc.RootElement);
	}

	private static object FromJson(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
					d[p.Name] = FromJson(p.Value);
				return d;
			case JsonValueKind.Array:
				List<object> l = new List<object>();
				foreach (JsonElement i in e.EnumerateArray())
					l.Add(FromJson(i));
				return l;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				if (e.TryGetInt32(out int n))
					return n;
				if (e.TryGetInt64(out long ln))
					return ln;
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
	#endregion
}
