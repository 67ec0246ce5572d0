/*
 * Shows queued dialog messages one at a time: AddMessage queues a message and shows it at once
 * only when the dialog is idle, and each OK or Cancel press shows the next queued message before
 * running the pressed one's callback. _current is null exactly while the dialog is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows messages in a dialog, one at a time: title, text, an OK button with its callback and text, and a
/// Cancel button only when a cancel callback is given.
/// </summary>
public class MessageManager : MonoBehaviour
{
	private class Message
	{
		public string Text;
		public string Title;
		public string Button;
		public SSTools.Callback Callback;
		public SSTools.Callback CancelCallback;
	}

	public GameObject Dialog;
	public UILabel Title;
	public UILabel Text;
	public UIButton OkButton;
	public UIButton CancelButton;

	private static MessageManager _instance;
	private Queue<Message> _queue = new Queue<Message>();
	private Message _current;

	public static MessageManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		OkButton.onClick.Add(new EventDelegate(OnOk));
		CancelButton.onClick.Add(new EventDelegate(OnCancel));
		Dialog.SetActive(false);
	}

	public void AddMessage(string text, string title, SSTools.Callback callback, string button = null, SSTools.Callback cancelCallback = null)
	{
		Message m = new Message();
		m.Text = text;
		m.Title = title;
		m.Callback = callback;
		m.Button = button ?? "OK";
		m.CancelCallback = cancelCallback;
		_queue.Enqueue(m);
		if (_current == null)
			ShowNext();
	}

	private void ShowNext()
	{
		_current = _queue.Count > 0 ? _queue.Dequeue() : null;
		Dialog.SetActive(_current != null);
		if (_current == null)
			return;
		Title.text = _current.Title;
		Text.text = _current.Text;
		OkButton.GetComponentInChildren<UILabel>().text = _current.Button;
		// Cancel is shown only when the message has a cancel callback, which OnCancel then calls
		// without a check.
		CancelButton.gameObject.SetActive(_current.CancelCallback != null);
	}

	private void OnOk()
	{
		// The callback is read before ShowNext replaces _current, so a message the callback adds
		// joins the already advanced queue.
		SSTools.Callback callback = _current.Callback;
		ShowNext();
		if (callback != null)
			callback();
	}

	private void OnCancel()
	{
		SSTools.Callback callback = _current.CancelCallback;
		ShowNext();
		callback();
	}
}
