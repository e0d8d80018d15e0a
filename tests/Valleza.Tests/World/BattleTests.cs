using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Valleza.Tests.World
{
	/// <summary>
	/// The battle of the shipped Meadow level, started from FApp's start and run by the engine's frames.
	/// </summary>
	public class BattleTests
	{
		static FWorld StartMeadow ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			return FWorld.StartLevel (FApp.CampaignManager.GetLevel ("Meadow"), FWorld.MapSubtype.None);
		}

		static FSquad Squad (FWorld world, string type)
		{
			return world.Squads.Find (s => s.Type.Name == type);
		}

		[Fact]
		public void A_squad_ordered_to_move_walks_to_its_target_and_the_action_ends ()
		{
			FWorld world = StartMeadow ();
			FSquad knights = Squad (world, "KnightSquad");
			Vector3 target = new Vector3 (40f, 0f, 10f);

			Assert.True (knights.AI.DoMove (target, 0, 0, FSquadAction.MoveTypes.Run));
			Engine.RunUntil (() => !knights.AI.IsMoving);

			Assert.True (FWorld.GroundDistance (knights.Position, target) < 0.1f);
			foreach (FSquadUnitEntry entry in knights.Units) {
				Assert.True (FWorld.GroundDistance (entry.Unit.Position, knights.GetDesiredPosition (entry.Unit)) < 0.1f);
			}
			Assert.True (knights.AI.IsIdle);
		}

		[Fact]
		public void Squads_of_two_players_meet_and_the_level_ends_when_one_side_is_gone ()
		{
			FWorld world = StartMeadow ();
			FSquad knights = Squad (world, "KnightSquad");
			FSquad bandits = Squad (world, "BanditSquad");

			Engine.RunUntil (() => world.Over, 0.1f, 60);

			Assert.Equal (FWorld.OverStates.Won, world.OverState);
			Assert.False (bandits.Alive);
			Assert.DoesNotContain (bandits, world.Squads);
			Assert.True (knights.Units.Exists (u => u.Unit.HitPoints < u.Unit.MaxHitPoints) || knights.Units.Count < 4);
		}
	}
}
