/*
 * Runs the Meadow level end to end through the engine's frames and checks what each system
 * produces. Covered here are squad movement, the whole battle and its rewards, touch selection and
 * orders, area damage, gathering, formations, flyoff text, GO tree recipes, animation tags, birds,
 * the world map and story flow, and training. Each test restarts the engine and app. Private
 * fields such as a node's children and popup buttons are read by reflection, so the tests can find
 * and tap scene nodes the same way a touch would.
 */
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
		/// <summary>
		/// Restarts the engine and app and starts the Meadow level, so no state carries over from
		/// an earlier test.
		/// </summary>
		static FWorld StartMeadow ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			return FWorld.StartLevel (FApp.CampaignManager.GetLevel ("Meadow"), FWorld.MapSubtype.None);
		}

		/// <summary>
		/// Returns the first squad of the named type, or null if there is none.
		/// </summary>
		static FSquad Squad (FWorld world, string type)
		{
			return world.Squads.Find (s => s.Type.Name == type);
		}

		static List<FNode> Children (FNode node)
		{
			// Reads the private mChildNodes list of a node by reflection. The list itself is
			// returned, not a copy, so it reflects later changes.
			return (List<FNode>)typeof (FNode).GetField ("mChildNodes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue (node);
		}

		static FNode Flyoff ()
		{
			// Finds the flyoff container on the stage by its name. It returns null once the flyoff
			// has left the stage, which the flyoff test relies on.
			return Children (Futile.stage).Find (node => node.Name == "WorldFlyoffString");
		}

		[Fact]
		public void A_squad_ordered_to_move_walks_to_its_target_and_the_action_ends ()
		{
			FWorld world = StartMeadow ();
			FSquad knights = Squad (world, "KnightSquad");
			Vector3 target = new Vector3 (40f, 0f, 10f);

			Assert.True (knights.AI.DoMove (target, 0, 0, FSquadAction.MoveTypes.Run));
			Engine.RunUntil (() => !knights.AI.IsMoving);

			// The squad's centre reaches the target, and every unit stands at the place the squad
			// assigns it.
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

			// Frames run until the world reports it is over.
			Engine.RunUntil (() => world.Over, 0.1f, 60);

			Assert.Equal (FWorld.OverStates.Win, world.GameFinishState);
			Assert.False (bandits.Alive);
			Assert.DoesNotContain (bandits, world.Squads);
			// Shows that a fight took place: either a knight is damaged or the squad has fewer
			// than its 4 units.
			Assert.True (knights.Units.Exists (u => u.Unit.HitPoints < u.Unit.MaxHitPoints) || knights.Units.Count < 4);
			// The win counts towards owning the level, and its first win loot, rolled once, is the player's.
			Assert.Equal (1, FApp.PlayerData.GetLevelWins ("Meadow"));
			Assert.Equal (1, world.Result.cards [FApp.CardManager.GetCard ("Archer")]);
		}

		static void Tap (FWorld world, Vector3 worldPosition)
		{
			// Converts the world point to a screen pixel through the world camera, so the tap
			// lands on whatever is drawn there.
			Vector3 pixel = world.WorldCamera.WorldToScreenPoint (worldPosition);
			Input.Feed (new Touch { fingerId = 0, position = pixel, phase = TouchPhase.Began, tapCount = 1 });
			// Each phase is followed by its own frame, so Began and Ended are seen in separate
			// updates.
			EngineLoop.Step (0.05f);
			Input.Feed (new Touch { fingerId = 0, position = pixel, phase = TouchPhase.Ended, tapCount = 1 });
			EngineLoop.Step (0.05f);
		}

		[Fact]
		public void A_tap_on_a_squad_selects_it_and_a_tap_on_the_ground_orders_the_move ()
		{
			FWorld world = StartMeadow ();
			// Touches are fed only once the atlases have loaded and the loading page is off.
			Engine.RunUntil (() => FApp.AtlasManagerLoaded && !FApp.HUD.PageLoading.On);
			FSquad knights = Squad (world, "KnightSquad");

			Tap (world, knights.Units [0].Unit.Position);
			// Tapping a unit selects its whole squad and nothing else.
			Assert.Equal (new List<FSquad> { knights }, world.SelectedSquads);

			Vector3 ground = new Vector3 (30f, 0f, 6f);
			Tap (world, ground);
			FSquadAction move = knights.AI.GetActionByType (FSquadAction.Types.Move);
			Assert.NotNull (move);
			Assert.True (FWorld.GroundDistance (move.TargetPosition, ground) < 0.5f);
			// A tapped order carries a non-negative command ID, unlike the -1 IDs passed for
			// automatic requests.
			Assert.True (move.CommandID >= 0);
		}

		[Fact]
		public void An_area_attack_hits_the_units_within_its_radius_only ()
		{
			FWorld world = StartMeadow ();
			FItemType grenade = FApp.ItemTypeManager.GetDefaultType ("Grenade");
			FSquad bandits = Squad (world, "BanditSquad");
			FUnit near = bandits.Units [0].Unit;
			FUnit far = bandits.Units [1].Unit;
			near.SetPosition (new Vector3 (40f, 0f, 40f), true);
			// The far unit stands one unit beyond the grenade's radius from the blast point.
			far.SetPosition (new Vector3 (40f, 0f, 40f + grenade.DamageAOERadius + 1f), true);
			FUnit thrower = Squad (world, "KnightSquad").Units [0].Unit;

			// Strength 1 applies the full Damage value, so the near unit loses exactly
			// grenade.Damage.
			world.ApplyTool (grenade, near, null, thrower.Player, thrower, near.Position, 1f);

			Assert.Equal (near.MaxHitPoints - grenade.Damage, near.HitPoints);
			Assert.Equal (far.MaxHitPoints, far.HitPoints);
		}

		[Fact]
		public void A_gatherer_squad_gathers_a_cache_and_brings_its_loot ()
		{
			FWorld world = StartMeadow ();
			FSquad villagers = Squad (world, "VillagerSquad");
			FSquad cache = Squad (world, "GoldCache");
			int loot = world.ControlPlayer.Loot.Count;

			// The villagers pick the gold cache up on their own, with no order given.
			Engine.RunUntil (() => villagers.AI.IsCollecting);
			Assert.Equal (FApp.ItemTypeManager.GetDefaultType ("GoldCache"), villagers.AI.GetCollectingItemType ());
			Engine.RunUntil (() => !cache.Alive);

			// Emptying the cache yields two Footman cards, and a flyoff string announces the loot.
			Assert.Equal (loot + 2, world.ControlPlayer.Loot.FindAll (c => c.Name == "Footman").Count);
			Assert.NotNull (Flyoff ());
		}

		[Fact]
		public void A_formation_gives_each_unit_its_place ()
		{
			FWorld world = StartMeadow ();
			FSquad knights = Squad (world, "KnightSquad");
			List<Vector3> positions = new List<Vector3> ();
			List<int> assignments = new List<int> ();

			// Create fills positions with one slot per unit, and assignments maps each unit index
			// to a slot index.
			new FFormation ().Create (knights, positions, assignments);

			// The hero keeps the centre, the melee units take the front of the circle and the archer its back.
			Assert.Equal (knights.Units.Count, positions.Count);
			// Four distinct slots mean no two units share a place.
			Assert.Equal (4, new HashSet<int> (assignments).Count);
			Assert.True (FWorld.GroundDistance (positions [assignments [0]], knights.Position) < 0.01f);
			Assert.False (knights.Units [3].Unit.Type.Melee);
			Assert.Equal (3, assignments [3]);
			float archerZ = positions [assignments [3]].z;
			// Both melee units sit at or ahead of the archer in z, and at least one is strictly
			// ahead.
			Assert.True (positions [assignments [1]].z >= archerZ && positions [assignments [2]].z >= archerZ);
			Assert.True (positions [assignments [1]].z > archerZ || positions [assignments [2]].z > archerZ);
		}

		[Fact]
		public void A_flyoff_string_rises_from_its_world_point_and_goes ()
		{
			FWorld world = StartMeadow ();
			Vector3 point = new Vector3 (20f, 0f, 20f);

			world.AddFlyoffString (point, "+1 Footman", Color.white, null);
			FNode flyoff = Flyoff ();
			// The flyoff container is placed at the world point's screen position.
			Assert.Equal ((Vector2)world.GetScreenPosition (point), flyoff.Position);
			// Its first child is the text that moves, so the rise is read from that child's y.
			FNode text = Children (flyoff) [0];
			Engine.RunUntil (Time.time + 0.6f);
			Assert.True (text.y > 0f);

			// Once the flyoff has finished, it is taken off the stage and has no container left.
			Engine.RunUntil (() => Flyoff () == null);
			Assert.Null (flyoff.Container);
		}

		[Fact]
		public void A_GO_tree_recipe_builds_its_object ()
		{
			FWorld world = StartMeadow ();
			FUnit knight = Squad (world, "KnightSquad").Units [0].Unit;
			Assert.Equal (FAnimDefManager.GetAnimDef ("TempKnight"), knight.GOWrapper.AnimDef);
			Assert.Equal (knight.LogName, knight.GO.name);

			FGOTreeInstance tree = FGOTreeManager.Build ("VillagerWater", null);
			Assert.Equal ("VillagerWater", tree.BasePrefab.name);
			// Base is a separate instance built from the prefab, not the prefab itself.
			Assert.NotSame (tree.BasePrefab, tree.Base);
			Assert.Equal (new Vector2 (0f, -0.25f), tree.AnchorOffset);
			Assert.Equal (new Vector2 (12f, 12f), tree.CanonicalSize);
			Assert.Equal (FAnimDefManager.GetAnimDef ("VillagerWater"), tree.AnimDef);
			// An unknown recipe name builds nothing and returns null.
			Assert.Null (FGOTreeManager.Build ("NoSuchRecipe", null));
		}

		[Fact]
		public void A_CallMethod_tag_on_an_attack_animation_calls_its_method_on_the_unit ()
		{
			FWorld world = StartMeadow ();
			FUnit knight = Squad (world, "KnightSquad").Units [0].Unit;
			System.Xml.XmlDocument xml = new System.Xml.XmlDocument ();
			xml.LoadXml ("<Tag Type='CallMethod' Time='0.1' Name='Heal' FloatParam='4'/>");
			// The tag is put first in the attack animation's tag list and fires at 0.1 s, calling
			// Heal with 4.
			knight.GOWrapper.AnimDef.SelectForType (FAnimDefManager.GetAnimTypeID ("Attack")).Tags.Insert (0, FAnimTag.CreateFromXml (xml.DocumentElement));
			knight.TakeDamage (10f, null);

			Assert.True (knight.AI.DoPlayAnim (0f, "Attack", false, 1f, -1, -1));
			Engine.RunUntil (Time.time + 0.2f);

			// 10 damage followed by a heal of 4 leaves the knight 6 below its maximum.
			Assert.Equal (knight.MaxHitPoints - 6f, knight.HitPoints);
		}

		[Fact]
		public void Birds_fly_to_a_cruise_height_and_wander_over_the_map ()
		{
			FWorld world = StartMeadow ();
			FSquad crows = Squad (world, "Crows");
			Vector3 start = crows.Position;

			Engine.RunUntil (Time.time + 10f);

			// After 10 s, the flock is at cruise height or above, with a 0.01 tolerance.
			Assert.True (crows.Position.y >= FSquadActionBird.cMinHeight - 0.01f);
			Assert.True (FWorld.GroundDistance (crows.Position, start) > 1f);
			// The unit's height follows its squad's height exactly.
			Assert.Equal (crows.Position.y, crows.Units [0].Unit.Position.y);
			int anim = crows.Units [0].Unit.GOWrapper.GetCurrentAnimTypeID ();
			Assert.True (anim == FAnimDefManager.GetAnimTypeID ("Glide") || anim == FAnimDefManager.GetAnimTypeID ("Flap"));
		}

		static void TapNode (FNode node)
		{
			// Taps at the node's screen position, taken from the translation of its concatenated
			// matrix.
			FMatrix matrix = node.ScreenConcatenatedMatrix;
			Valleza.Tests.Framework.FrameworkTests.Touch (TouchPhase.Began, new Vector2 (matrix.tx, matrix.ty));
			Valleza.Tests.Framework.FrameworkTests.Touch (TouchPhase.Ended, new Vector2 (matrix.tx, matrix.ty));
		}

		[Fact]
		public void A_level_started_from_its_territory_on_the_world_map_tells_its_story_and_runs_its_battle_to_the_end ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			Engine.RunUntil (() => FApp.AtlasManagerLoaded && !FApp.HUD.PageLoading.On);
			FApp.HUD.PushPage (FApp.HUD.PageMetaMap);
			// One frame is stepped after pushing the map page, before the territory is looked up.
			EngineLoop.Step (0.1f);
			FMapTerritory meadow = FApp.HUD.PageMetaMap.GetTerritory ("Meadow");

			TapNode (meadow);
			Assert.NotNull (meadow.Popup);
			// The popup's private button is read by reflection and tapped to start the level.
			TapNode ((FUIButton)typeof (FMapTerritory).GetField ("mPopupButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue (meadow));

			Assert.NotNull (FApp.World);
			Assert.Equal ("Meadow", FApp.World.Name);
			Assert.Null (meadow.Popup);
			// Its story shows over the game page, and Next steps through it to the end.
			FPageStoryPopup story = FApp.HUD.PageStoryPopup;
			// The story page sits on top of the game page in the page stack.
			Assert.Equal (new List<FUIPage> { FApp.HUD.PageGame, story }, FApp.HUD.Pages);
			Assert.Equal ("Bandits have come down to the meadow.", story.GetCurrentStory ().Text);
			FUIButton next = (FUIButton)typeof (FPageStoryPopup).GetField ("mNextButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue (story);
			TapNode (next);
			Assert.Equal ("Drive them out, and the valley is ours.", story.GetCurrentStory ().Text);
			TapNode (next);
			// The second Next ends the story and turns its page off, and only then is the battle
			// run.
			Assert.False (story.On);
			Engine.RunUntil (() => FApp.World.Over, 0.1f, 60);
			Assert.Equal (FWorld.OverStates.Win, FApp.World.GameFinishState);
		}

		[Fact]
		public void A_building_trains_a_squad_for_its_cost_and_time ()
		{
			FWorld world = StartMeadow ();
			FItemType knights = FApp.ItemTypeManager.GetDefaultType ("KnightSquad");
			FSquad barracks = world.CreateSquad (FApp.ItemTypeManager.GetDefaultType ("Barracks"), world.ControlPlayer, new Vector3 (20f, 0f, 20f), Vector3.forward);
			int before = world.GetPlayerSquads (world.ControlPlayer).FindAll (s => s.Type == knights).Count;

			// The player cannot afford the squad with its starting gold, so training is refused.
			Assert.False (barracks.AI.DoTrain (knights, null));
			world.ControlPlayer.Resources.SetAmount ("Gold", 150f);
			Assert.True (barracks.AI.DoTrain (knights, null));
			// Setting 150 gold and finding 50 left afterwards pins the squad's cost at 100 gold.
			Assert.Equal (50f, world.ControlPlayer.Resources.GetAmount ("Gold"));
			Assert.True (barracks.AI.IsTraining);

			// The extra 0.2 s past TrainTime gives the finished squad time to spawn.
			Engine.RunUntil (Time.time + knights.TrainTime + 0.2f);
			Assert.False (barracks.AI.IsTraining);
			Assert.Equal (before + 1, world.GetPlayerSquads (world.ControlPlayer).FindAll (s => s.Type == knights).Count);
		}
	}
}
