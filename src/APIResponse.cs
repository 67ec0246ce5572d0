using System.Collections;

/// <summary>
/// The server's reply to a request: its JSON as a dictionary, or the error: the reply's error code, or
/// "HTTP Error" when the server could not be reached.
/// </summary>
public class APIResponse
{
	public APIResponse(APIRequest request, IDictionary dict, string error)
	{
		Request = request;
		Dict = dict;
		Error = error;
	}

	public APIRequest Request { get; private set; }
	public IDictionary Dict { get; private set; }
	public string Error { get; private set; }
	public object Context { get { return Request.Context; } }
	public APICallback Callback { get { return Request.Callback; } }

	public bool IsResponseSuccess()
	{
		return Error == null;
	}
}
