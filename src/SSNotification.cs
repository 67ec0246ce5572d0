using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Short messages, queued and shown one after another for a few seconds each; good news in green,
/// bad in red.
/// </summary>
public class SSNotification : MonoBehaviour
{
	public UILabel Label;
	public float ShowTime = 3f;

	private Queue<KeyValuePair<string, bool>> _queue = new Queue<KeyValuePair<string, bool>>();
	private float _hideTime;

	public void Add(string text, bool b)
	{
		_queue.Enqueue(new KeyValuePair<string, bool>(text, b));
	}

	void Update()
	{
		if (Label.gameObject.activeSelf && Time.realtimeSinceStartup >= _hideTime)
			Label.gameObject.SetActive(false);

		if (!Label.gameObject.activeSelf && _queue.Count > 0)
		{
			KeyValuePair<string, bool> m = _queue.Dequeue();
			Label.text = m.Key;
			Label.color = m.Value ? Color.green : Color.red;
			Label.gameObject.SetActive(true);
			_hideTime = Time.realtimeSinceStartup + ShowTime;
		}
	}
}
