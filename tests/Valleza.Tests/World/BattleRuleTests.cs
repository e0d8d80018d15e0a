/*
 * Exercises the squad and unit AI rules of the Meadow level directly, calling the AI's Do methods
 * and stepping the engine by hand between asserts. Each test restarts the engine and app through
 * StartMeadow, so no state carries over from one test to the next. The tests cover how an idle
 * squad picks a target, the leash back to home, when an Idle action is queued, which requests may
 * replace a running order, and the timing of a strike on its animation tag.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Valleza.Tests.World
{
	/// <summary>
	/// The rules the battle rests on: which squad an idle one attacks, the leash, when an idle action
	/// is queued, and which orders may replace which.
	/// </summary>
	public class BattleRuleTests
	{
		/// <summary>
		/// Restarts the engine and app, then starts the Meadow level with no map subtype. Every
		/// test calls this first.
		/// </summary>
		static FWorld StartMeadow ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			return FWorld.StartLevel (FApp.CampaignManager.GetLevel ("Meadow"), FWorld.MapSubtype.None);
		}

		/// <summary>
		/// Returns the first squad whose type name matches, or null if there is none.
		/// </summary>
		static FSquad Squad (FWorld world, string type)
		{
			return world.Squads.Find (s => s.Type.Name == type);
		}

		/// <summary>
		/// Spawns an extra bandit squad for player 1 at (x, 0, z), facing forward.
		/// </summary>
		static FSquad Bandits (FWorld world, float x, float z)
		{
			return world.CreateSquad (FApp.ItemTypeManager.GetDefaultType ("BanditSquad"), world.GetPlayer (1), new Vector3 (x, 0f, z), Vector3.forward);
		}

		[Fact]
		public void An_idle_squad_attacks_the_last_squad_it_attacked_else_the_closest_enemy_in_sight ()
		{
			FWorld world = StartMeadow ();
			FSquad knights = Squad (world, "KnightSquad");
			EngineLoop.Step (0.1f);
			FSquad far = Bandits (world, 10f, 18f);
			FSquad near = Bandits (world, 10f, 16f);
			// A squad of the knights' own player placed close by must never be picked as a target.
			world.CreateSquad (FApp.ItemTypeManager.GetDefaultType ("KnightSquad"), world.ControlPlayer, new Vector3 (12f, 0f, 10f), Vector3.forward);

			Assert.True (knights.AI.DoSearchAutoAttack ());
			Assert.Equal (near, knights.AI.GetTargetSquad ());

			// A remembered last target wins over the nearer squad, and the search clears the
			// remembered ID back to -1 once it has used it.
			knights.LastAttackedSquadID = far.ID;
			Assert.True (knights.AI.DoSearchAutoAttack ());
			Assert.Equal (far, knights.AI.GetTargetSquad ());
			Assert.Equal (-1, knights.LastAttackedSquadID);

			// Out of sight, nothing is attacked.
			near.SetPosition (new Vector3 (10f, 0f, 10f + knights.Type.LOS + 5f));
			far.SetPosition (new Vector3 (10f, 0f, 10f + knights.Type.LOS + 6f));
			// Stopping drops the attack the earlier searches queued, so this search starts again
			// from a stopped squad.
			knights.AI.DoStop (true, -1);
			Assert.False (knights.AI.DoSearchAutoAttack ());
		}

		[Fact]
		public void A_squad_without_orders_that_strays_past_its_leash_runs_back ()
		{
			FWorld world = StartMeadow ();
			FSquad knights = Squad (world, "KnightSquad");
			// Home is read before any frame runs, so it is the squad's spawn point.
			Vector3 home = knights.Position;
			EngineLoop.Step (0.1f);

			// One unit past the leash distance is enough for a single frame to queue the run back.
			knights.SetPosition (home + new Vector3 (knights.Type.LeashDistance + 1f, 0f, 0f));
			EngineLoop.Step (0.1f);

			FSquadAction move = knights.AI.GetActionByType (FSquadAction.Types.Move);
			Assert.NotNull (move);
			Assert.True (FWorld.GroundDistance (move.TargetPosition, home) < 0.01f);

			// An ordered squad takes its leash along.
			knights.AI.DoMove (new Vector3 (50f, 0f, 10f), 1, 1, FSquadAction.MoveTypes.Run);
			// After a player's move, the squad ends idle at its new spot and does not run back to
			// the old home.
			Engine.RunUntil (() => !knights.AI.IsMoving);
			Assert.True (FWorld.GroundDistance (knights.Position, new Vector3 (50f, 0f, 10f)) < 0.1f);
			Assert.True (knights.AI.IsIdle);
		}

		[Fact]
		public void An_idle_action_is_queued_when_no_controlling_action_is_left ()
		{
			FWorld world = StartMeadow ();
			EngineLoop.Step (0.1f);

			// The farm's gathering runs beside its idle action and does not count.
			FSquad farm = Squad (world, "Farm");
			// The farm holds both AutoGather and Idle, yet its controlling action is Idle, so
			// AutoGather is not counted as a controlling action.
			Assert.Equal (new List<FSquadAction.Types> { FSquadAction.Types.AutoGather, FSquadAction.Types.Idle }, farm.AI.Actions.ConvertAll (a => a.Type));
			Assert.Equal (FSquadAction.Types.Idle, farm.AI.GetControlAction ().Type);
			// A cache gets no actions at all, not even Idle.
			Assert.Empty (Squad (world, "GoldCache").AI.Actions);

			FUnit knight = Squad (world, "KnightSquad").Units [0].Unit;
			Assert.True (knight.AI.IsIdle);
			// Stopping with the last flag false leaves the list empty, and the next frame is what
			// queues Idle again.
			knight.AI.DoStop (true, -1, false);
			Assert.Empty (knight.AI.Actions);
			EngineLoop.Step (0.1f);
			Assert.Equal (FUnitAction.Types.Idle, knight.AI.GetControlAction ().Type);
		}

		[Fact]
		public void An_order_replaces_automatic_actions_but_automatic_ones_do_not_replace_an_order ()
		{
			FWorld world = StartMeadow ();
			FSquad knights = Squad (world, "KnightSquad");
			FSquad bandits = Squad (world, "BanditSquad");

			// A move given command ID 3 is an order. An idle request and a work request with -1
			// IDs are both turned down while it runs, and the move keeps control.
			Assert.True (knights.AI.DoMove (new Vector3 (30f, 0f, 10f), 0, 3, FSquadAction.MoveTypes.Run));
			Assert.False (knights.AI.DoIdle (false));
			Assert.False (knights.AI.DoWork (bandits, -1, -1, string.Empty));
			Assert.Equal (3, knights.AI.GetControlAction ().CommandID);

			// A work request that carries its own IDs (1, 4) replaces the move outright, leaving
			// one action.
			Assert.True (knights.AI.DoWork (bandits, 1, 4, string.Empty));
			Assert.Equal (bandits, knights.AI.GetTargetSquad ());
			Assert.Single (knights.AI.Actions);

			// A unit's squad order is kept from an order that is not the squad's.
			EngineLoop.Step (0.1f);
			FUnit knight = knights.Units [0].Unit;
			// The unit's controlling action came from its squad, so an idle request with the last
			// flag false is refused and one with it true is accepted.
			Assert.True (knight.AI.GetControlAction ().SquadAction);
			Assert.False (knight.AI.DoIdle (false, 5, false));
			Assert.True (knight.AI.DoIdle (false, 5, true));
		}

		[Fact]
		public void A_unit_strikes_on_the_attack_tag_of_its_attack_animation ()
		{
			FWorld world = StartMeadow ();
			FUnit knight = Squad (world, "KnightSquad").Units [0].Unit;
			FUnit bandit = Squad (world, "BanditSquad").Units [0].Unit;
			EngineLoop.Step (0.1f);
			// With auto-attack off, the bandit cannot strike back, so only the knight's strike
			// changes hit points.
			bandit.Squad.AutoAttackEnabled = false;
			bandit.SetPosition (knight.Position + new Vector3 (1f, 0f, 0f), true);

			Assert.True (knight.AI.DoAttack (bandit, 0, false, -1, FUnitAction.MoveTypes.Run, new FActionParams ("Attack"), false));
			// The tag is half way through the 0.8 s attack.
			Engine.RunUntil (Time.time + 0.3f, 0.05f);
			Assert.Equal (bandit.MaxHitPoints, bandit.HitPoints);
			// A paused world holds the animation, and the strike with it.
			world.DoPause (true);
			Engine.RunUntil (Time.time + 1f, 0.05f);
			Assert.Equal (bandit.MaxHitPoints, bandit.HitPoints);
			world.DoPause (false);
			// 0.3 s before the pause plus 0.2 s after it gives 0.5 s of unpaused time, which
			// passes the 0.4 s tag, and one strike removes 10 hit points.
			Engine.RunUntil (Time.time + 0.2f, 0.05f);
			Assert.Equal (bandit.MaxHitPoints - 10f, bandit.HitPoints);
		}
	}
}
