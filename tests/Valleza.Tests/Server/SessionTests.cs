/*
 * Tests that start the game, either against the default server through Session.Establish or
 * against a Responder on loopback. Each test drives frames with Engine.RunUntil until FServer
 * reaches the state it needs, then checks the session, the player controller and the other
 * controllers. The Responder's handler, raw answer or status decides what the client sees.
 * ConnectionLostTests make every batch fail with a chosen status and read the main menu's dialog
 * text through reflection. ControllerTests first establish a session, then call the guild,
 * ambassador and leaderboard controllers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using DeltaDNA;
using Valleza.Server;
using Valleza.Server.Data;
using Valleza.Shared.Commands;
using Valleza.Shared.Data;
using Xunit;

namespace Valleza.Tests.Server
{
	public class SessionTests
	{
		[Fact]
		public void The_start_signs_in_and_takes_the_players_context_from_the_server ()
		{
			// Establish keeps running frames until FServer.HaveEstablished is true, so the
			// assertions below see a signed-in session.
			Session.Establish ();

			Assert.True (FServer.Client.HaveSession);
			// DeltaDNA's user ID is expected to be the same as the PlayFab ID of the signed-in
			// player.
			Assert.Equal (FServer.Client.CurrentPlayer.PlayFabId, DDNA.Instance.UserID);
			// The new player has no name: one is made up and sent to the server.
			Assert.Equal (25, FServer.Auth.DisplayName.Length);
			// The game's clock follows the server's from the session's start.
			Assert.InRange (FApp.InitTime, DateTime.UtcNow.AddMinutes (-1), FApp.UtcNow);
		}

		[Fact]
		public void Coming_back_from_the_background_signs_in_again_and_keeps_the_name_the_server_was_given ()
		{
			Session.Establish ();
			string name = FServer.Auth.DisplayName;
			// The frames run until no batch is outstanding, so the made-up name has reached the
			// server before the pause.
			Engine.RunUntil (() => !FServer.Client.HasOutstandingBatch ());

			UnityEngine.EngineLoop.Pause (true);
			UnityEngine.EngineLoop.Pause (false);
			// Pausing and resuming clears the established state at once, with no frame in between,
			// and signing in again takes further frames.
			Assert.False (FServer.HaveEstablished);
			Engine.RunUntil (() => FServer.HaveEstablished);
			Assert.Equal (name, FServer.Auth.DisplayName);
		}

		[Fact]
		public void A_predictable_command_waits_for_the_batch_timeout_and_an_unpredictable_one_sends_the_batch_at_once ()
		{
			Session.Establish ();
			bool collected = false;
			Stopwatch clock = Stopwatch.StartNew ();
			FServer.Player.CollectFromBuilding ("town001", 0, () => collected = true);
			// One second of wall time goes by in frames. The collect command is predictable, so it
			// stays queued: no batch is outstanding and its callback has not run.
			Engine.RunUntil (() => clock.Elapsed.TotalSeconds > 1);
			Assert.False (collected);
			Assert.False (FServer.Client.HasOutstandingBatch ());
			Engine.RunUntil (() => collected);
			// The queued command only goes out when the batch timeout fires, at least five seconds
			// after it was made.
			Assert.True (clock.Elapsed.TotalSeconds >= 5);

			bool collectedAgain = false, sold = false;
			clock.Restart ();
			FServer.Player.CollectFromBuilding ("town001", 0, () => collectedAgain = true);
			// Selling is unpredictable, so it sends the batch at once, with the queued collect
			// inside it, and both callbacks run well inside the timeout.
			FServer.Player.SellBuilding ("town002", () => sold = true);
			Engine.RunUntil (() => collectedAgain && sold);
			Assert.True (clock.Elapsed.TotalSeconds < 4);
		}

		[Fact]
		public void The_init_context_and_a_results_delta_reach_the_player_controller_before_the_commands_callback ()
		{
			using (Responder responder = new Responder ()) {
				// The Responder calls this handler for each command in a batch. InitCommand gets a
				// context with the name "Ann" and one opponent "first". Any other command gets a
				// success whose delta puts "rival" in slot 1.
				responder.Handler = command => {
					if (command is InitCommand) {
						return new InitCommandResult {
							Validity = Validity.Success,
							UtcNow = DateTime.UtcNow,
							PlayerState = new PlayerContext { Player = new Player { PlayerName = "Ann", Opponents = new List<HumanOpponent> { new HumanOpponent { OpponentId = "first" } } } }
						};
					}
					CommandResult result = new CommandResult (Validity.Success);
					result.Delta = new PlayerDelta { ReplacementOpponents = new Dictionary<int, HumanOpponent> { { 1, new HumanOpponent { OpponentId = "rival", Level = "town001" } } } };
					return result;
				};
				Session.Establish (responder.Uri);
				Assert.Equal ("Ann", FServer.Auth.DisplayName);
				// The opponent from the init context is read at index 0 as a candidate, under its
				// OpponentId.
				Assert.Equal ("first", FServer.Player.GetOpponent (0).CandidateId);

				bool? replaced = null;
				FServer.Player.ReplaceOpponent (1, 0, ok => replaced = ok);
				// The callback runs only after the result's delta has been applied, so once
				// replaced has a value, slot 1 already holds "rival".
				Engine.RunUntil (() => replaced.HasValue);
				Assert.True (replaced.Value);
				Assert.Equal ("rival", FServer.Player.GetServerOpponent (1).OpponentId);
				Assert.Equal (1, FServer.Player.GetCandidateSlot ("rival"));

				// A command whose result carries no delta changes nothing.
				int count = FServer.Player.GetOpponentCount ();
				// A null result stands for a result with no delta, and the opponent count must
				// stay the same.
				FServer.ApplyDelta (null, new NewOpponentCommand ());
				Assert.Equal (count, FServer.Player.GetOpponentCount ());
			}
		}

		[Fact]
		public void The_client_follows_five_redirects_and_then_gives_the_session_up ()
		{
			using (Responder responder = new Responder ()) {
				// Every answer is a redirect back to the same Responder. The count is 1 first
				// request plus 5 followed redirects, which makes 6, and then the session is marked
				// Failed.
				responder.RawAnswer = () => "Redirect:" + responder.Uri + "/";
				Session.Start (responder.Uri);
				Engine.RunUntil (() => FServer.CurrentEstablishState == FServer.EstablishState.Failed);
				Assert.Equal (6, responder.Requests);
			}
		}
	}

	public class ConnectionLostTests
	{
		[Theory]
		[InlineData (401, "Expired Session", FServer.ConnectionLostReason.ExpiredSession)]
		[InlineData (401, "Unauthorized", FServer.ConnectionLostReason.NoConnection)]
		[InlineData (426, "Upgrade Required", FServer.ConnectionLostReason.UpgradeRequired)]
		[InlineData (408, "Request Timeout", FServer.ConnectionLostReason.TimedOut)]
		[InlineData (500, "Internal Server Error", FServer.ConnectionLostReason.OutOfSync)]
		public void A_failed_batchs_status_tells_the_main_menu_why_the_connection_was_lost (int status, string statusText, FServer.ConnectionLostReason reason)
		{
			using (Responder responder = new Responder ()) {
				// The body is empty, so only the status and its text can make the batch fail.
				responder.RawAnswer = () => string.Empty;
				responder.Status = status;
				responder.StatusText = statusText;
				Session.Start (responder.Uri);
				Engine.RunUntil (() => FServer.CurrentEstablishState == FServer.EstablishState.Failed);

				FPageOkDialog dialog = Assert.IsType<FPageOkDialog> (FApp.HUD.Pages [FApp.HUD.Pages.Count - 1]);
				// The message label is a private field of the dialog and is read through
				// reflection. Its text must match the localised string for "ConnectionLost."
				// followed by the reason's name, for example "ConnectionLost.TimedOut" for a 408.
				FLabel message = (FLabel)typeof(FPageOkDialog).GetField ("mMessageText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (dialog);
				Assert.Equal (FLoc.GetString ("ConnectionLost." + reason), message.Text);
			}
		}
	}

	public class ControllerTests
	{
		[Fact]
		public void The_guild_controller_keeps_the_guild_applied_to_while_the_request_is_open ()
		{
			Session.Establish ();
			// "none" marks that no answer has come yet, because the callback is expected to pass
			// null when the application goes through.
			string answer = "none";
			FServer.Guild.SendApplication ("guild-1", "Tunnel Snakes", reason => answer = reason);
			// The pending flag is set when the application is sent, before the server has
			// answered.
			Assert.True (FServer.Guild.HavePendingJoinRequest);
			Engine.RunUntil (() => answer != "none");
			Assert.Null (answer);
			Assert.Equal ("Tunnel Snakes", FServer.Guild.PendingGuildName);
		}

		[Fact]
		public void The_ambassador_controller_offers_a_card_once_the_server_takes_it ()
		{
			Session.Establish ();
			bool done = false;
			FServer.Ambassador.MakeAvailable ("Archer", 120, () => done = true);
			Engine.RunUntil (() => done);
			Assert.Equal ("Archer", FServer.Ambassador.CurrentOfferedCardName);
		}

		[Fact]
		public void The_leaderboard_controller_lists_the_players_around_the_signed_in_one ()
		{
			Session.Establish ();
			List<LeaderboardEntry> entries = null;
			FServer.Leaderboard.GetAggregateLevelEntries ("town001", list => entries = list);
			// No frames run between the call and this check, so the callback must already have run
			// before GetAggregateLevelEntries returned.
			Assert.Contains (entries, e => ((Valleza.Server.Data.FLeaderboardPlayer)e).ID == FServer.Client.CurrentPlayer.PlayFabId);
		}
	}
}
