// Stand-in for UnityEngine.WWW: a real HTTP request, or a read of a file:// address, done in the background and polled by the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient ();

		private readonly CancellationTokenSource cancel = new CancellationTokenSource ();
		private readonly Task request;

		public string error { get; private set; }

		public string text { get; private set; }

		public byte[] bytes { get; private set; }

		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string> ();

		public bool isDone {
			get { return request.IsCompleted; }
		}

		public float progress {
			get { return isDone ? 1f : 0f; }
		}

		/// <summary>The engine's bundle format cannot be read here, so the download gives no bundle.</summary>
		public AssetBundle assetBundle {
			get { return null; }
		}

		/// <summary>There is no bundle cache here: the bundle is always downloaded.</summary>
		public static WWW LoadFromCacheOrDownload (string url, Hash128 hash)
		{
			return new WWW (url);
		}

		public override bool keepWaiting {
			get { return !isDone; }
		}

		public WWW (string url) : this (url, null, null)
		{
		}

		/// <summary>A GET, or a POST of postData when it is given.</summary>
		public WWW (string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage message = new HttpRequestMessage (postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) {
				message.Content = new ByteArrayContent (postData);
			}
			if (headers != null) {
				foreach (KeyValuePair<string, string> header in headers) {
					if (header.Key == "Content-Length") {
						continue; // worked out from the body
					}
					if (!message.Headers.TryAddWithoutValidation (header.Key, header.Value) && message.Content != null) {
						message.Content.Headers.TryAddWithoutValidation (header.Key, header.Value);
					}
				}
			}
			request = url.StartsWith ("file://") ? Read (url.Substring ("file://".Length)) : Fetch (message);
		}

		private async Task Read (string path)
		{
			try {
				bytes = await System.IO.File.ReadAllBytesAsync (path, cancel.Token).ConfigureAwait (false);
				text = System.Text.Encoding.UTF8.GetString (bytes);
			} catch (Exception e) {
				error = e.Message;
			}
		}

		private async Task Fetch (HttpRequestMessage message)
		{
			try {
				using (HttpResponseMessage response = await client.SendAsync (message, cancel.Token).ConfigureAwait (false)) {
					Dictionary<string, string> received = new Dictionary<string, string> ();
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat (response.Content.Headers)) {
						received [header.Key.ToUpperInvariant ()] = string.Join (", ", header.Value);
					}
					// The engine gives the status line as a header of its own.
					received ["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					responseHeaders = received;
					bytes = await response.Content.ReadAsByteArrayAsync ().ConfigureAwait (false);
					text = System.Text.Encoding.UTF8.GetString (bytes);
					if (!response.IsSuccessStatusCode) {
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				error = e.Message;
			}
		}

		public void Dispose ()
		{
			cancel.Cancel ();
		}
	}
}
