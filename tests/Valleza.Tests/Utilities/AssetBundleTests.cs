/*
 * Tests that the asset bundle manager downloads the bundles of a manifest from a loopback server
 * whose first answer is a 500 and whose later answers are 200. The failure must leave the manager
 * in ErrorDownloading until RetryDownload is called, and the retry must then finish the download.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Valleza.Tests.Utilities
{
	/// <summary>
	/// Downloading the bundles that a manifest names, from a server on this machine.
	/// </summary>
	public class AssetBundleTests
	{
		/// <summary>
		/// This subclass exists only to reach the base class's static mState field.
		/// </summary>
		private class Manager : FAssetBundleManager
		{
			public static void Reset ()
			{
				// The app's start can leave the manager in any state, so the state is set back to
				// NeedToDownload and Init then starts a real download.
				mState = States.NeedToDownload;
			}
		}

		[Fact]
		public void A_failed_bundle_download_waits_for_a_retry_and_counts_only_valid_entries ()
		{
			// Listening on port 0 and stopping again finds a free loopback port for the
			// HttpListener.
			TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();
			HttpListener server = new HttpListener ();
			server.Prefixes.Add ("http://127.0.0.1:" + port + "/");
			server.Start ();
			List<string> requested = new List<string> ();
			Thread serve = new Thread (() => {
				try {
					while (true) {
						HttpListenerContext context = server.GetContext ();
						lock (requested) {
							requested.Add (context.Request.Url.AbsolutePath);
							// The list is shared with the test thread, hence the lock. Only the
							// first request gets a 500.
							context.Response.StatusCode = requested.Count == 1 ? 500 : 200;
						}
						context.Response.Close ();
					}
				} catch (System.Exception) {
					// stopped
				}
			});
			serve.Start ();
			try {
				Engine.Restart ();
				FApp app = Engine.StartApp ();
				FConfigCore.AssetBundleRootURL = "http://127.0.0.1:" + port + "/";
				Manager.Reset ();

				app.StartCoroutine (FAssetBundleManager.Init ("Test/BundleManifest"));
				Engine.RunUntil (() => FAssetBundleManager.State == FAssetBundleManager.States.ErrorDownloading);
				Assert.Equal (1234L, FAssetBundleManager.BytesToDownload);
				// One more simulated second goes by, and the state must not leave ErrorDownloading
				// on its own.
				Engine.RunUntil (UnityEngine.Time.time + 1f);
				Assert.Equal (FAssetBundleManager.States.ErrorDownloading, FAssetBundleManager.State);

				FAssetBundleManager.RetryDownload ();
				Engine.RunUntil (() => FAssetBundleManager.State == FAssetBundleManager.States.DownloadComplete);
				lock (requested) {
					// Two requests for the same path are expected: the one that failed and the one
					// sent by the retry.
					Assert.Equal (new[] { "//0123456789abcdef0123456789abcdef/units", "//0123456789abcdef0123456789abcdef/units" }, requested);
				}
			} finally {
				FConfigCore.AssetBundleRootURL = null;
				server.Stop ();
				// Stopping the listener makes GetContext throw, which ends the thread. Joining it
				// makes sure the server is gone before the next test runs.
				serve.Join ();
			}
		}
	}
}
