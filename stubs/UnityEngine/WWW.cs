// Stand-in for the Unity engine's WWW: an HTTP POST that runs in the background, read through isDone,
// text and error as in Unity. A frame starts only once the replies on their way have come (Runtime).
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		private static readonly HttpClient _client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(10) };
		private static readonly List<Task> _pending = new List<Task>();
		private readonly Task<string> _task;

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			var content = new ByteArrayContent(postData);
			foreach (var h in headers) content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			_task = Post(url, content);
			lock (_pending) _pending.Add(_task);
		}

		private static async Task<string> Post(string url, HttpContent content)
		{
			using (var reply = await _client.PostAsync(url, content))
			{
				reply.EnsureSuccessStatusCode();
				return await reply.Content.ReadAsStringAsync();
			}
		}

		public bool isDone => _task.IsCompleted;
		public string text => _task.IsCompletedSuccessfully ? _task.Result : null;
		public string error => _task.IsFaulted ? _task.Exception.InnerException.Message : null;

		internal static void WaitPending()
		{
			Task[] pending;
			lock (_pending)
			{
				pending = _pending.ToArray();
				_pending.Clear();
			}
			try { Task.WaitAll(pending, 15000); }
			catch (System.AggregateException) { }
		}
	}
}
