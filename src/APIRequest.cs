using System.Collections.Generic;

public delegate void APICallback(APIResponse r);

/// <summary>
/// A request to the game server, kept with its reply so that it can be sent again.
/// </summary>
public class APIRequest
{
	public APIRequest(string url, Dictionary<string, object> data, APICallback callback, object context)
	{
		Url = url;
		Data = data;
		Callback = callback;
		Context = context;
	}

	public string Url { get; private set; }
	public Dictionary<string, object> Data { get; private set; }
	public APICallback Callback { get; private set; }
	public object Context { get; private set; }
}
