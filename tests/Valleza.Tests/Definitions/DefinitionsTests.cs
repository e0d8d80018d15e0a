/*
 * Checks that the definitions loaded at FApp's start can be found by name and by ID with their
 * shipped values, that winning a level unlocks what it should, that sound sets and resource
 * buckets behave, and that player data and profiles survive a save and a reload. Each test first
 * calls Engine.Restart, which resets the engine loop and points the persistent data path at a new,
 * empty temporary folder, and then calls Engine.StartApp, which creates FApp and runs one
 * 0.1-second frame. Because of this, no test sees another test's saved files. The bad-hash test
 * removes its static handler in a finally block, so later tests count nothing.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Valleza.Tests.Definitions
{
	/// <summary>
	/// The game's definitions and the player's data, as FApp's start loads them from the shipped files.
	/// </summary>
	public class DefinitionsTests
	{
		[Fact]
		public void The_definitions_load_from_the_shipped_files_and_are_found_by_name_and_id ()
		{
			Engine.Restart ();
			Engine.StartApp ();

			// Gold must be the same object whether it is looked up by name or by the ID held in
			// ResourceIDs.
			FResourceType gold = FApp.ResourceManager.GetType ("Gold");
			Assert.Equal (gold, FApp.ResourceManager.GetType (FApp.ResourceManager.ResourceIDs.Gold));
			Assert.Equal ("Gold", gold.VisibleName);
			Assert.Equal ("gold.png", gold.MiniIcon);
			Assert.True (gold.CanBeStolen);
			// Only the two flags differ between these calls, with the same other arguments (500,
			// 1000, 1). The shipped data must give 150 when both flags are true and 70 when the
			// second is false.
			Assert.Equal (150f, gold.GetStealAmount (true, true, 500f, 1000f, 1));
			Assert.Equal (70f, gold.GetStealAmount (true, false, 500f, 1000f, 1));
			// After loading, Wood is expected to have the ID -1.
			Assert.Equal (-1, FApp.ResourceManager.ResourceIDs.Wood);

			FItemType knight = FApp.ItemTypeManager.GetDefaultType ("Knight");
			// The Knight type's item list keeps the shipped order: Knight first, then Footman.
			Assert.Equal (new[] { "Knight", "Footman" }, knight.Items.ConvertAll (i => i.Name));
			Assert.Equal (2, FApp.ItemTypeManager.GetItemTypesWithAbstractType ("Hero").Count);
			Assert.Equal (2, FApp.ItemTypeManager.AbstractTypeIDs.Building);
			Assert.Equal ("Lion", FCustomizationManager.GetCustomizationChoice ("Knight", "Shield", true));

			FCard card = FApp.CardManager.GetCard ("Knight");
			Assert.Equal (FCard.RarityTypes.Rare, card.Rarity);
			Assert.Equal (3, card.NumLevels);
			Assert.Equal (5, card.LevelInfo [1].XP);
			Assert.Equal (50f, card.LevelInfo [1].UpgradeCost.GetAmount ("Gold"));
			Assert.Equal (2, card.LevelInfo [1].Recipes ["Iron"]);
			// The expected upgrade text ends in a newline.
			Assert.Equal ("Knight: +5 damage\n", card.LevelInfo [1].GetUpgradeString ());
			Assert.Equal (300f, card.DetailedVisualInfo.Size.x);
			// The detailed visual info takes its shipped width of 300, while the plain visual info
			// is expected to be at the FVisualInfo.cSizeX constant.
			Assert.Equal (FVisualInfo.cSizeX, card.VisualInfo.Size.x);
			Assert.Equal (card, FApp.CardManager.FindCard ("Knight"));
			// Given a list that names GoldenKnight, the card resolves to the GoldenKnight item
			// type.
			Assert.Equal (FApp.ItemTypeManager.GetDefaultType ("GoldenKnight"), card.GetItemTypeForPlayer (new List<string> { "GoldenKnight" }));

			FCiv kingdom = FApp.CivManager.GetCiv ("Kingdom");
			Assert.Equal (kingdom, FApp.CivManager.GetCiv (kingdom.ID));
			Assert.Equal ("Age of Iron", kingdom.GetAge (1).VisibleName);
			Assert.Equal ("age_iron.png", kingdom.GetAge (1).VisualDefinition.Sprite);
			Assert.True (kingdom.IsValidCard ("Knight") && !kingdom.IsValidCard ("Archer"));
			// Kingdom starts unlocked and Bandits starts locked; the next test checks that a
			// Meadow win unlocks Bandits.
			Assert.True (kingdom.IsUnlocked () && !FApp.CivManager.GetCiv ("Bandits").IsUnlocked ());

			FCampaignLevel meadow = FApp.CampaignManager.GetLevel ("Meadow");
			FCampaignLevel ridge = FApp.CampaignManager.GetLevel (1);
			Assert.Equal ("Ridge", ridge.AlternateKey);
			Assert.Equal ("The Meadow", meadow.VisibleName (FWorld.MapSubtype.None));
			Assert.Equal (5000, meadow.GoldScore);
			Assert.True (meadow.IsStoryLevel && !ridge.IsBattlegroundLevel);
			Assert.Equal (2, meadow.WinsToOwn);
			Assert.Empty (FApp.CampaignManager.BattlegroundLevelNames);
			// FindBootLevelWithName is expected to map the name RidgeHard to the Ridge level,
			// whose alternate key is Ridge.
			Assert.Equal (ridge, FApp.CampaignManager.FindBootLevelWithName ("RidgeHard"));
			Assert.Equal (2500, ridge.PossibleUpgrades [0].Cost);
			Assert.Equal ("StarterPack", ridge.PossibleUpgrades [0].LootTable);
			Assert.Equal (100f, ridge.SpecialCost.GetAmount ("Gold"));
			Assert.Single (FApp.CampaignManager.Regions [0].Territories);

			HashSet<string> tips = new HashSet<string> ();
			// Four calls are made over three tips. The three calls after the first give three
			// distinct details, and the index ends back on the first tip's ID, so the tips cycle.
			FTip tip = FTipManager.GetNextTip ();
			for (int i = 0; i < 3; i++) {
				tips.Add (FTipManager.GetNextTip ().Details);
			}
			Assert.Equal (tip.ID, FApp.PlayerData.TipIndex);
			Assert.Contains ("Win battles to level up your cards.", tips);
			Assert.Equal (3, tips.Count);
			Assert.Equal (FAchievement.cIDCollector1, FAchievementManager.GetAchievement ("Collector1").ID);
			Assert.Equal ("knight_hello", FApp.SoundManager.GetSoundSet ("KnightVoice").Entries [0].Clip);
			// Per the shipped level table, 150 must give player level 2.
			Assert.Equal (2, FApp.PlayerVariables.GetPlayerLevel (150));
		}

		[Fact]
		public void A_won_levels_effects_unlock_the_next_level_a_card_a_civ_and_a_unit_and_card_loot_is_rolled ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			FCampaignLevel meadow = FApp.CampaignManager.GetLevel ("Meadow");
			FPlayer human = new FPlayer ();
			// A new FPlayer does not have Ridge unlocked before Meadow is won.
			Assert.False (FApp.CampaignManager.GetLevel ("Ridge").IsLevelUnlocked (human));

			// The win effects alone unlock Ridge in the player data. Setting Meadow's wins to 2,
			// its WinsToOwn from the shipped data, is the state the later FPlayer check runs
			// against.
			meadow.ApplyWinEffects (FApp.PlayerData);
			FApp.PlayerData.GetLevelInfo ("Meadow").Wins = 2;

			Assert.True (FApp.PlayerData.IsLevelUnlocked ("Ridge"));
			// The win effects give the Archer card 2 XP and mark it new, unlock the Bandits civ
			// and the Archer item type, and complete the UnlockArcher achievement.
			Assert.Equal (2, FApp.PlayerData.GetCardXP ("Archer"));
			Assert.True (FApp.CardManager.GetCard ("Archer").IsNew ());
			Assert.True (FApp.CivManager.GetCiv ("Bandits").IsUnlocked ());
			Assert.True (FApp.ItemTypeManager.GetDefaultType ("Archer").Unlocked);
			Assert.True (FAchievementManager.IsComplete ("UnlockArcher"));
			Assert.True (FApp.CampaignManager.GetLevel ("Ridge").IsLevelUnlocked (human));

			List<FCard> rolled = FApp.CardManager.RollCards (FApp.UpgradeManager.UpgradedPlayer, FApp.PlayerData,
				FApp.LootTableManager.GetLootTable ("StarterPack"), new FRandom (7));
			// The rolled cards' XP is summed minus one per card, and the test expects 3 in all.
			int rolledXP = 0;
			foreach (FCard card in rolled) {
				rolledXP += FApp.PlayerData.GetCardXP (card.Name) - 1;
			}
			Assert.Equal (3, rolledXP);
		}

		[Fact]
		public void A_sound_set_plays_its_entries_in_turn_and_a_played_sound_goes_when_it_ends ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			// The first play of KnightVoice starts its first entry. A second play in the same
			// frame returns null instead of starting a second sound.
			FAudioHelper first = FApp.SoundManager.PlaySoundSet ("KnightVoice");
			Assert.Null (FApp.SoundManager.PlaySoundSet ("KnightVoice"));
			// After 0.6 seconds of game time, a play is accepted again and takes the set's next
			// entry, knight_ready.
			Engine.RunUntil (Time.time + 0.6f);
			FAudioHelper second = FApp.SoundManager.PlaySoundSet ("KnightVoice");
			Assert.Equal ("knight_hello", first.Clip);
			Assert.Equal ("knight_ready", second.Clip);
			// Two more seconds let both clips end: the ended helper stops playing, and no
			// FAudioHelper object is left in the scene.
			Engine.RunUntil (Time.time + 2f);
			Assert.False (first.Playing);
			Assert.Null (Object.FindObjectOfType<FAudioHelper> ());
		}

		[Fact]
		public void Resource_buckets_add_subtract_cap_and_round_trip_through_json ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			FResourceBucket wallet = FApp.PlayerData.Resources;
			// The starting wallet holds 500 gold under a 5000 cap, and brick is capped at 100.
			Assert.Equal (500f, wallet.GetAmount ("Gold"));
			Assert.Equal (5000f, wallet.GetMaximum ("Gold"));
			Assert.Equal (100f, wallet.GetMaximum ("Brick"));

			// Adding 6000 to 500 would give 6500, so the amount stops at the 5000 cap; paying 1000
			// then leaves 4000.
			wallet.AdjustAmount ("Gold", 6000f);
			Assert.True (wallet.IsMaxed ("Gold"));
			FResourceBucket cost = new FResourceBucket ();
			cost.SetAmount ("Gold", 1000f);
			cost.SetAmount ("Gems", 4f);
			// PayAmount takes both resources in one call. Gems end at 6 after paying 4, so the
			// wallet held 10 before.
			Assert.True (wallet.PayAmount (cost));
			Assert.Equal (4000f, wallet.GetAmount ("Gold"));
			Assert.Equal (6f, wallet.GetAmount ("Gems"));

			// Serializing with Json.NET and reading back keeps gold and gems, and brick reads 0 in
			// the copy.
			string json = JsonConvert.SerializeObject (wallet);
			FResourceBucket read = JsonConvert.DeserializeObject<FResourceBucket> (json);
			Assert.Equal (4000f, read.GetAmount ("Gold"));
			Assert.Equal (6f, read.GetAmount ("Gems"));
			Assert.Equal (0f, read.GetAmount ("Brick"));
		}

		[Fact]
		public void The_players_data_is_saved_by_the_frames_and_reloads_and_a_changed_file_raises_the_bad_hash_event ()
		{
			string folder = Engine.Restart ();
			Engine.StartApp ();
			// These changes to a card, level wins, gold and a customization choice are made in
			// memory. Running 0.2 seconds of frames lets the frames write them to disk, which
			// NeedSave turning false confirms.
			FApp.PlayerData.UnlockCard ("Archer", 3, null);
			FApp.PlayerData.GetLevelInfo ("Ridge").Wins = 4;
			FApp.PlayerData.Resources.SetAmount ("Gold", 42f);
			FCustomizationManager.SetCustomizationChoice ("Knight", "Shield", "Eagle");
			System.Guid guid = FApp.PlayerData.PlayerGuid;
			Engine.RunUntil (Time.time + 0.2f);
			Assert.False (FApp.PlayerData.NeedSave);

			int badHashes = 0;
			System.Action counted = () => badHashes++;
			// BadHashEvent is static, so the handler is removed in the finally block; otherwise it
			// would keep counting during other tests.
			FSaveFile.BadHashEvent += counted;
			try {
				// Reloading from the file must bring back the same GUID and every changed value,
				// with no bad hash raised.
				FApp.ReloadPlayerData ();
				Assert.Equal (guid, FApp.PlayerData.PlayerGuid);
				Assert.Equal (3, FApp.PlayerData.GetCardXP ("Archer"));
				Assert.Equal (4, FApp.PlayerData.GetLevelWins ("Ridge"));
				Assert.Equal (42f, FApp.PlayerData.Resources.GetAmount ("Gold"));
				Assert.Equal ("Eagle", FCustomizationManager.GetCustomizationChoice ("Knight", "Shield", true));
				Assert.Equal (0, badHashes);

				string file = Path.Combine (folder, "PlayerData.xml");
				// Only the gold attribute in PlayerData.xml is edited, so the next reload reports
				// a bad hash and raises BadHashEvent once.
				File.WriteAllText (file, File.ReadAllText (file).Replace ("Gold=\"42\"", "Gold=\"99999\""));
				FApp.ReloadPlayerData ();
				Assert.Equal (1, badHashes);

				// At the next start, the relay hears of it.
				EngineLoop.Reset ();
				// EngineLoop.Reset is called directly rather than Engine.Restart, so the
				// persistent data path still points at this folder with the edited file. The new
				// start must then set the relay's BadHashHackFlag.
				Engine.StartApp ();
				Assert.True (FPluginRelay.Instance.BadHashHackFlag);
			} finally {
				FSaveFile.BadHashEvent -= counted;
			}
		}

		[Fact]
		public void Profiles_are_added_and_deleted_and_the_list_is_saved ()
		{
			string folder = Engine.Restart ();
			Engine.StartApp ();
			// Setting a regen time on the active player gives the profiles file a date that must
			// not be written into it.
			FApp.PlayerData.LifeRegenTime = new System.DateTime (2026, 1, 2);
			FProfileManager.AddProfile ();
			// The added profile sorts after Default, and its data file name is built from its
			// profile name.
			string added = FProfileManager.ProfilesSorted [1].Name;
			Assert.Equal ("Default", FProfileManager.ProfilesSorted [0].Name);
			Assert.Equal ("PlayerData_" + added + ".xml", FProfileManager.Profiles [added].Filename);
			Assert.Contains ("Name=\"" + added + "\"", File.ReadAllText (Path.Combine (folder, "PlayerProfiles.xml")));
			// Each profile keeps its own regen time, not the active player's.
			Assert.DoesNotContain ("2026-01-02", File.ReadAllText (Path.Combine (folder, "PlayerProfiles.xml")));
			// Its save time is its own too: the added profile, never updated, stays Empty.
			Assert.Contains ("<SaveTime>0001-01-01", File.ReadAllText (Path.Combine (folder, "PlayerProfiles.xml")));

			// Making the added profile active switches PlayerData to that profile's file, which
			// starts with the default 500 gold.
			FProfileManager.ActiveProfile = FProfileManager.Profiles [added];
			Assert.Equal ("PlayerData_" + added + ".xml", FApp.PlayerData.Filename);
			Assert.Equal (500f, FApp.PlayerData.Resources.GetAmount ("Gold"));
			FProfileManager.ActiveProfile = FProfileManager.Profiles ["Default"];
			// Deleting the profile, after switching back to Default, removes it from the
			// dictionary and rewrites the profiles file without it.
			FProfileManager.DeleteProfile (added);
			Assert.False (FProfileManager.Profiles.ContainsKey (added));
			Assert.DoesNotContain ("Name=\"" + added + "\"", File.ReadAllText (Path.Combine (folder, "PlayerProfiles.xml")));
		}
	}
}
