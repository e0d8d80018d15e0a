using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Valleza.Tests.Store
{
	/// <summary>
	/// The download manager that FApp's start sets up: downloads from a server on this machine, and its cache.
	/// </summary>
	public class DownloadTests
	{
		/// <summary>A server on 127.0.0.1 that answers each path with its own name, and 404 for /missing.</summary>
		private static HttpListener Serve (out string root)
		{
			TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();
			root = "http://127.0.0.1:" + port + "/";
			HttpListener server = new HttpListener ();
			server.Prefixes.Add (root);
			server.Start ();
			new Thread (() => {
				try {
					while (true) {
						HttpListenerContext context = server.GetContext ();
						string path = context.Request.Url.AbsolutePath;
						context.Response.StatusCode = path == "/missing" ? 404 : 200;
						byte[] body = Encoding.UTF8.GetBytes ("data of " + path);
						context.Response.OutputStream.Write (body, 0, body.Length);
						context.Response.Close ();
					}
				} catch (Exception) {
					// stopped
				}
			}).Start ();
			return server;
		}

		private static FDownloadEntry Fetch (string url, bool saveToCache, bool loadFromCache, float ttl)
		{
			FDownloadEntry entry = FDownloadManager.DownloadURL (url, saveToCache, loadFromCache, ttl);
			Engine.RunUntil (() => entry.IsDone);
			return entry;
		}

		[Fact]
		public void A_download_is_cached_and_its_cache_kept_after_a_restart ()
		{
			string root;
			HttpListener server = Serve (out root);
			string folder = Engine.Restart ();
			Engine.StartApp ();

			Fetch (root + "news.xml", true, true, -1);
			server.Stop ();

			EngineLoop.Reset ();
			Application.persistentDataPath = folder;
			Engine.StartApp ();
			Assert.True (FDownloadManager.IsInCache (root + "news.xml"));
			Assert.Equal ("data of /news.xml", File.ReadAllText (FDownloadManager.GetCacheEntry (root + "news.xml").FullFilename));
		}

		[Fact]
		public void The_cache_keeps_only_good_live_entries ()
		{
			string root;
			HttpListener server = Serve (out root);
			try {
				string folder = Engine.Restart ();
				Engine.StartApp ();

				// A failed download is not cached; one not asked to be cached is not either.
				Fetch (root + "missing", true, true, -1);
				Fetch (root + "plain", false, true, -1);
				Assert.False (FDownloadManager.IsInCache (root + "missing"));
				Assert.False (FDownloadManager.IsInCache (root + "plain"));

				// A second download under the same URL writes over the first one's file.
				Fetch (root + "kept", true, false, -1);
				string file = FDownloadManager.GetCacheEntry (root + "kept").FullFilename;
				Fetch (root + "kept", true, false, 3600);
				Assert.Equal (file, FDownloadManager.GetCacheEntry (root + "kept").FullFilename);
				Assert.Equal (3600f, FDownloadManager.GetCacheEntry (root + "kept").TTL);
				Fetch (root + "brief", true, false, 1800.5f);

				// An entry past its lifetime is dropped, with its file, at the next start; so is one whose file is gone.
				Fetch (root + "old", true, false, 60);
				Fetch (root + "gone", true, false, -1);
				File.Delete (FDownloadManager.GetCacheEntry (root + "gone").FullFilename);
				string oldFile = FDownloadManager.GetCacheEntry (root + "old").FullFilename;
				string db = File.ReadAllText (folder + "/DownloadCache.xml");
				long created = FDownloadManager.GetCacheEntry (root + "old").Created.ToFileTimeUtc ();
				File.WriteAllText (folder + "/DownloadCache.xml", db.Replace (created.ToString (), DateTime.UtcNow.AddHours (-1).ToFileTimeUtc ().ToString ()));

				FDownloadManager.Init ();
				Assert.True (FDownloadManager.IsInCache (root + "kept"));
				Assert.Equal (1800.5f, FDownloadManager.GetCacheEntry (root + "brief").TTL);
				Assert.False (FDownloadManager.IsInCache (root + "old"));
				Assert.False (File.Exists (oldFile));
				Assert.False (FDownloadManager.IsInCache (root + "gone"));
				Assert.DoesNotContain ("gone", File.ReadAllText (folder + "/DownloadCache.xml"));
			} finally {
				server.Stop ();
			}
		}
	}
}
