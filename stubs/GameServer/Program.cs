// Stand-in for the game's server: runs it at the address that the game's config names.
using System;
using System.Threading;
using UnityEngine;

namespace GameServer
{
	public static class Program
	{
		/// <summary>usage: dotnet run --project stubs/GameServer [-- SECONDS]; with no number it runs until stopped.</summary>
		public static void Main (string[] args)
		{
			FConfig.Init (FUtil.LoadTextAsset ("Config"));
			Uri uri = new Uri (FConfig.VallezaServerString.Split (';') [1]);
			using (GameServer server = new GameServer (uri.Port)) {
				Console.WriteLine ("GameServer: listening at " + server.Uri);
				Thread.Sleep (args.Length > 0 ? (int)(float.Parse (args [0], System.Globalization.CultureInfo.InvariantCulture) * 1000) : Timeout.Infinite);
			}
		}
	}
}
