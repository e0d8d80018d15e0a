// Stand-in for the HTTP request class the plug-in relay uses: a real GET or POST, answered on the engine's next frame.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace P31
{
	public static class HTTP
	{
		private static readonly HttpClient client = new HttpClient ();

		public class Request
		{
			private readonly string method;
			private readonly string url;

			public Request (string method, string url)
			{
				this.method = method;
				this.url = url;
			}

			/// <summary>Sends the request; the callback gets the response on the engine's first frame after it is in.</summary>
			public void Send (Action<Response> callback)
			{
				HttpRequestMessage message = new HttpRequestMessage (new HttpMethod (method), url);
				Task.Run (async () => {
					Response response = new Response ();
					try {
						using (HttpResponseMessage answer = await client.SendAsync (message)) {
							response.Text = await answer.Content.ReadAsStringAsync ();
						}
					} catch (HttpRequestException) {
					}
					UnityEngine.EngineLoop.RunOnNextFrame (() => callback (response));
				});
			}
		}

		public class Response
		{
			public string Text { get; internal set; }
		}
	}
}
