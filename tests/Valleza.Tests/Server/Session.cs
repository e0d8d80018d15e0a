using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Valleza.Server;
using Valleza.Shared.Commands;

namespace Valleza.Tests.Server
{
	/// <summary>
	/// Starts the game against a server of the test's choosing: the stand-in for the game's server, or
	/// a Responder.
	/// </summary>
	public static class Session
	{
		public static void Start (string serverUri = null)
		{
			Engine.Restart ();
			Engine.StartApp (serverUri);
		}

		public static void Establish (string serverUri = null)
		{
			Start (serverUri);
			Engine.RunUntil (() => FServer.HaveEstablished);
		}
	}

	/// <summary>
	/// A server that answers each batch through the test's handler, or each request with the test's
	/// raw text and status, and counts the requests.
	/// </summary>
	public class Responder : IDisposable
	{
		private readonly HttpListener listener = new HttpListener ();

		public Func<Command, CommandResult> Handler;
		public Func<string> RawAnswer;
		public int Status = 200;
		public string StatusText = "OK";
		public int Requests;

		public Responder ()
		{
			TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			Uri = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();
			listener.Prefixes.Add (Uri + "/");
			listener.Start ();
			new Thread (Serve) { IsBackground = true }.Start ();
		}

		public string Uri { get; private set; }

		private void Serve ()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext ();
				} catch (Exception) {
					return;
				}
				Interlocked.Increment (ref Requests);
				string text;
				if (RawAnswer != null) {
					text = RawAnswer ();
				} else {
					CommandBatch batch;
					using (StreamReader reader = new StreamReader (context.Request.InputStream)) {
						batch = JsonConvert.DeserializeObject<CommandBatch> (reader.ReadToEnd (), VallezaClient.JsonSettings);
					}
					CommandBatchResult result = new CommandBatchResult { Success = true };
					result.CommandResults.AddRange (batch.Commands.ConvertAll (c => Handler (c)));
					text = JsonConvert.SerializeObject (result, VallezaClient.JsonSettings);
				}
				byte[] body = Encoding.UTF8.GetBytes (text);
				context.Response.StatusCode = Status;
				context.Response.StatusDescription = StatusText;
				context.Response.OutputStream.Write (body, 0, body.Length);
				context.Response.Close ();
			}
		}

		public void Dispose ()
		{
			listener.Close ();
		}
	}
}
