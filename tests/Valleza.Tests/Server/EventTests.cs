/*
 * Raises a PvP boat recharge event in the started game and checks that, after the five-second move
 * to files, the valvilix file queue holds the event with its gem change of -15 and a currency
 * ledger record.
 */
using System.IO;
using UnityEngine;
using Valleza.Analytics.Events;
using Xunit;

namespace Valleza.Tests.Server
{
	public class EventTests
	{
		[Fact]
		public void An_event_the_game_raises_reaches_the_pipelines_queues_with_its_ledger_entry ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			string queue = Path.Combine (Application.persistentDataPath, "Valvilix", "analytics-queue-valvilix");

			PvpBoatRechargeEvent recharge = new PvpBoatRechargeEvent ();
			recharge.SetData (2, -15);
			recharge.Send ();

			// Moved from memory to the file queues after five seconds.
			Engine.RunUntil (5.5f);
			Engine.RunUntil (() => File.Exists (queue) && File.ReadAllText (queue).Contains ("currency_ledger"), 0.01f);
			string text = File.ReadAllText (queue);
			Assert.Contains ("pvp_boat_recharge", text);
			// Spaces are removed, so the check holds however the serializer spaces its JSON.
			Assert.Contains ("\"gems_delta\":-15", text.Replace (" ", ""));
		}
	}
}
