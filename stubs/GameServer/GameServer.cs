// Stand-in for the game's server: a plain stand-in that lets the game's session run. It listens on
// 127.0.0.1 and answers each POST /api/v1/command batch command by command: an InitCommand gets a new
// player's context, named as the session last set its name; a PurchaseGemsCommand is not valid, as a store's
// receipt cannot be verified here, unless a test's own call (AcceptTestPurchase) lets one through; every other
// command is valid, with no delta.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Valleza.Shared.Commands;
using Valleza.Shared.Data;

namespace GameServer
{
	public class GameServer : IDisposable
	{
		/// <summary>The game's own JSON settings: command types come from the game's assembly only.</summary>
		private static readonly JsonSerializerSettings json = Valleza.Server.VallezaClient.JsonSettings;

		private const int SeasonLengthMinutes = 7 * 24 * 60;

		private readonly HttpListener listener = new HttpListener ();
		private readonly Dictionary<string, string> names = new Dictionary<string, string> ();
		private static readonly HashSet<string> acceptedPurchases = new HashSet<string> ();

		public int Port { get; private set; }

		/// <summary>Listens on the port given, or on a free one when it is 0.</summary>
		public GameServer (int port)
		{
			if (port == 0) {
				TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
				probe.Start ();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop ();
			}
			Port = port;
			listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
			listener.Start ();
			new Thread (Serve) { IsBackground = true }.Start ();
		}

		/// <summary>For tests only: the next PurchaseGemsCommand for the product is accepted, once.</summary>
		public static void AcceptTestPurchase (string productId)
		{
			lock (acceptedPurchases) {
				acceptedPurchases.Add (productId);
			}
		}

		public string Uri {
			get { return "http://127.0.0.1:" + Port; }
		}

		private void Serve ()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext ();
				} catch (Exception) {
					return;
				}
				try {
					Answer (context);
				} catch (Exception e) {
					Console.WriteLine ("GameServer: " + e.Message);
					context.Response.StatusCode = 500;
				}
				context.Response.Close ();
			}
		}

		private void Answer (HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/api/v1/command") {
				context.Response.StatusCode = 404;
				return;
			}
			string authorization = request.Headers ["Authorization"] ?? string.Empty;
			string session = authorization.StartsWith ("Basic ") ? authorization.Substring (6).Trim () : string.Empty;
			if (session.Length == 0) {
				context.Response.StatusCode = 401;
				return;
			}
			CommandBatch batch;
			using (StreamReader reader = new StreamReader (request.InputStream, Encoding.UTF8)) {
				batch = JsonConvert.DeserializeObject<CommandBatch> (reader.ReadToEnd (), json);
			}
			CommandBatchResult result = new CommandBatchResult { Success = true };
			lock (names) {
				foreach (Command command in batch.Commands) {
					result.CommandResults.Add (Execute (command, session));
				}
			}
			Console.WriteLine ("GameServer: batch " + batch.Id + ", " + batch.Commands.Count + " command(s) answered");
			byte[] body = Encoding.UTF8.GetBytes (JsonConvert.SerializeObject (result, json));
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write (body, 0, body.Length);
		}

		private CommandResult Execute (Command command, string session)
		{
			InitCommand init = command as InitCommand;
			if (init != null) {
				string name;
				names.TryGetValue (session, out name);
				DateTime now = DateTime.UtcNow;
				return new InitCommandResult {
					Validity = Validity.Success,
					IsNewPlayer = name == null,
					PlayerState = new PlayerContext { Player = new Player { PlayerName = name } },
					DisplayName = name,
					UtcNow = now,
					SeasonStartDate = now.Date,
					SeasonLengthMinutes = SeasonLengthMinutes,
					ServerTunedVariables = new List<FServerTunedVariable> ()
				};
			}
			PurchaseGemsCommand purchase = command as PurchaseGemsCommand;
			if (purchase != null) {
				lock (acceptedPurchases) {
					return new CommandResult (acceptedPurchases.Remove (purchase.ProductId) ? Validity.Success : new Validity ("ReceiptNotVerified"));
				}
			}
			SetUsernameCommand setName = command as SetUsernameCommand;
			if (setName != null) {
				names [session] = setName.Username;
			}
			return new CommandResult (Validity.Success);
		}

		public void Dispose ()
		{
			listener.Close ();
		}
	}
}
