// Part of the stand-in for Unity's engine: WWW making real HTTP requests; UNITY_WWW_REDIRECT points fixed addresses at this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] body;
		string errorText;

		public string url { get; }
		public bool isDone => done;
		public string error => done ? errorText : null;
		public byte[] bytes => done ? body ?? new byte[0] : new byte[0];
		public string text => done && body != null ? new UTF8Encoding(false).GetString(body).TrimStart('\uFEFF') : "";
		public override bool keepWaiting => !done;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			// Unlike Unity's WWW, which requests url as given, the request goes to the address
			// Redirect maps it to, while url still answers the address passed in.
			var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, Redirect(url));
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
			PlayerLoop.NetBegin();
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (var response = await client.SendAsync(request, cancel.Token))
				{
					body = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) errorText = $"{(int)response.StatusCode} {response.ReasonPhrase}";
				}
			}
			catch (Exception e)
			{
				errorText = e is TaskCanceledException && !cancel.IsCancellationRequested ? "Request timeout" : e.Message;
			}
			finally
			{
				request.Dispose();
				done = true;
				PlayerLoop.NetEnd();
			}
		}

		// UNITY_WWW_REDIRECT = "fromPrefix=toPrefix;from2=to2": the first prefix the address starts with is replaced.
		internal static string Redirect(string url)
		{
			var map = Environment.GetEnvironmentVariable("UNITY_WWW_REDIRECT");
			if (string.IsNullOrEmpty(map)) return url;
			foreach (var pair in map.Split(';'))
			{
				int eq = pair.IndexOf('=');
				if (eq <= 0) continue;
				string from = pair.Substring(0, eq).Trim(), to = pair.Substring(eq + 1).Trim();
				if (url.StartsWith(from, StringComparison.OrdinalIgnoreCase)) return to + url.Substring(from.Length);
			}
			return url;
		}

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);

		public void Dispose()
		{
			if (!done) cancel.Cancel();
		}
	}
}
