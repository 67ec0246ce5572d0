using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Sends the game's requests to the server, one at a time, as JSON posted to ServerUrl + url; the reply
/// goes to the request's callback.
/// </summary>
public class APIManager : MonoBehaviour
{
	/// <summary>
	/// The game server's address.
	/// </summary>
	public string ServerUrl;

	private Queue<APIRequest> _queue = new Queue<APIRequest>();
	private APIRequest _current;
	private WWW _www;
	private float _sentTime;

	/// <summary>
	/// Seconds the current request has waited for its reply.
	/// </summary>
	public float WaitTime
	{
		get { return _current != null ? Time.realtimeSinceStartup - _sentTime : 0f; }
	}

	public void SendRequest(string url, Dictionary<string, object> data, APICallback callback, object context = null)
	{
		_queue.Enqueue(new APIRequest(url, data, callback, context));
		SendNext();
	}

	private void SendNext()
	{
		if (_current != null || _queue.Count == 0)
			return;
		_current = _queue.Dequeue();
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		_www = new WWW(ServerUrl + _current.Url, Encoding.UTF8.GetBytes(SSTools.ToJson(_current.Data)), headers);
		_sentTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		if (_current == null || !_www.isDone)
			return;

		APIResponse r;
		if (_www.error != null)
		{
			r = new APIResponse(_current, null, "HTTP Error");
		}
		else
		{
			IDictionary dict = SSTools.FromJson(_www.text) as IDictionary;
			r = new APIResponse(_current, dict, SSTools.GetDictString("error", dict));
		}
		_current = null;
		SendNext();
		r.Callback(r);
	}
}
