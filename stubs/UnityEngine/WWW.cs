// Stand-in for the Unity engine's WWW and WWWForm: real HTTP requests (GET, or a form POST) that run
// in the background while the frame loop polls them, with Unity's "STATUS" response header.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		byte[] body = new byte[0];
		string failure;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			task = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage response = form == null
						? await client.GetAsync(url)
						: await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
					body = await response.Content.ReadAsByteArrayAsync();
					lock (headers)
					{
						headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e)
				{
					failure = e.InnerException != null ? e.InnerException.Message : e.Message;
				}
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		public override bool keepWaiting { get { return !task.IsCompleted; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the request ends in this stub, unlike Unity, which
		/// reports the fraction downloaded so far.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders
		{
			get { lock (headers) return isDone ? new Dictionary<string, string>(headers) : new Dictionary<string, string>(); }
		}
		/// <summary>
		/// Dispose does nothing in this stub, unlike Unity, where it aborts a request that is still
		/// running.
		/// </summary>
		public void Dispose() { }
	}
}
