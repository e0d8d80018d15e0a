/*
 * Checks rules of the game's definition types against the started game's data: resource buckets
 * and their JSON form, card levels and upgrades, and effects built from XML. xUnit makes a new
 * instance of the class for each test, so the constructor restarts the engine and starts FApp anew
 * before every test.
 */
using System.Collections.Generic;
using System.Xml;
using Newtonsoft.Json;
using Xunit;

namespace Valleza.Tests.Definitions
{
	public class DefinitionRuleTests
	{
		public DefinitionRuleTests ()
		{
			Engine.Restart ();
			Engine.StartApp ();
		}

		private static XmlElement Element (string xml)
		{
			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (xml);
			return doc.DocumentElement;
		}

		[Fact]
		public void A_bucket_keeps_amounts_between_zero_and_the_cap_and_pays_all_or_nothing ()
		{
			// 150 Gold against a GoldMax of 100 reads as 100, and the -3 Gems as 0; Gems, which
			// have no max attribute, report -1 as their maximum.
			FResourceBucket bucket = FResourceBucket.ParseXML (Element ("<Cost Gold='150' GoldMax='100' Gems='-3' />"));
			Assert.Equal (100f, bucket.GetAmount ("Gold"));
			Assert.Equal (0f, bucket.GetAmount ("Gems"));
			Assert.Equal (-1f, bucket.GetMaximum ("Gems"));
			bucket.AdjustAmount ("Gems", -5f);
			Assert.Equal (0f, bucket.GetAmount ("Gems"));
			// Raising the unset maximum of -1 by 500 gives 499, so the adjustment adds to the
			// stored -1.
			bucket.AdjustMaximum ("Gems", 500f);
			Assert.Equal (499f, bucket.GetMaximum ("Gems"));
			// Lowering Gold's cap to 40 cuts its amount from 100 to 40.
			bucket.SetMaximum ("Gold", 40f);
			Assert.Equal (40f, bucket.GetAmount ("Gold"));
			Assert.Equal (0f, bucket.GetMaximum (99));

			FResourceBucket cost = new FResourceBucket ();
			cost.SetAmount ("Gold", 30f);
			cost.SetAmount ("Gems", 0.00001f);
			// The expected true means a cost of 0.00001 Gems can be paid from 0 Gems, so very
			// small shortfalls are let through.
			Assert.True (bucket.CanPayAmount (cost));
			cost.SetAmount ("Brick", 1f);
			// A Brick cost the bucket cannot meet fails the whole payment, and Gold stays at 40:
			// nothing is taken when any part falls short.
			Assert.False (bucket.PayAmount (cost));
			Assert.Equal (40f, bucket.GetAmount ("Gold"));
			Assert.True (bucket.PayAmount (null));

			bucket.SetAmount ("Brick", 40f);
			// Gold and Brick are tied at 40 here, and Gold is the expected answer; a bucket with
			// nothing in it gives -1.
			Assert.Equal (FApp.ResourceManager.ResourceIDs.Gold, bucket.GetHighestAmountResourceID ());
			Assert.Equal (-1, new FResourceBucket ().GetHighestAmountResourceID ());
		}

		[Fact]
		public void Bucket_json_leaves_out_zero_amounts_and_skips_keys_that_name_no_resource ()
		{
			FResourceBucket bucket = new FResourceBucket ();
			bucket.SetAmount ("Brick", 7f);
			// Only Brick's 7 is written, keyed by its numeric ID; the zero amounts of the other
			// resources are left out.
			Assert.Equal ("{\"" + FApp.ResourceManager.ResourceIDs.Brick + "\":7.0}", JsonConvert.SerializeObject (bucket));
			// "x" is not a number and 99 names no resource, so only ID 0 with its 5 is read.
			FResourceBucket read = JsonConvert.DeserializeObject<FResourceBucket> ("{\"x\": 3, \"99\": 4, \"0\": 5}");
			Assert.Equal (5f, read.GetTotalAmount ());
			Assert.Equal (5f, read.GetAmount (0));
		}

		[Fact]
		public void Card_levels_count_thresholds_reached_and_take_the_default_levels_for_what_they_leave_out ()
		{
			FCard knight = FApp.CardManager.GetCard ("Knight");
			// Knight's levels need 1, 5 and 20 XP; the third level has no recipes, and the first
			// uses the very UpgradeCost object of the default levels.
			Assert.Equal (new[] { 1, 5, 20 }, knight.LevelInfo.ConvertAll (l => l.XP));
			Assert.Equal (4, knight.LevelInfo [1].CostToPlay);
			Assert.Empty (knight.LevelInfo [2].Recipes);
			Assert.Same (FApp.CardManager.DefaultCardLevels [0].UpgradeCost, knight.LevelInfo [0].UpgradeCost);

			// The level is the number of thresholds reached: 4 XP passes only 1, 5 passes 1 and 5,
			// and 99 passes all three.
			Assert.Equal (0, knight.GetLevelForXP (0));
			Assert.Equal (1, knight.GetLevelForXP (4));
			Assert.Equal (2, knight.GetLevelForXP (5));
			Assert.Equal (3, knight.GetLevelForXP (99));
			// A level past the last gives the last threshold, 20.
			Assert.Equal (20, knight.GetXPForLevel (7));
			Assert.Equal (0, knight.GetXPForLevel (0));
			// 3 XP lies halfway between the thresholds 1 and 5, so the progress is 0.5.
			Assert.Equal (0.5f, knight.GetProgressForXP (3));
			Assert.Equal (3, knight.GetCostForLevel (0));
			Assert.Equal (5, knight.GetCostForLevel (9));
			Assert.Equal (0, FApp.CardManager.GetCard ("Footman").GetLevelForXP (3));

			FPlayer player = new FPlayer ();
			player.CardXP ["Knight"] = 12;
			// 12 XP reaches the 1 and 5 thresholds, so the player's Knight is at level 2.
			Assert.Equal (2, knight.GetLevel (player));
			Assert.Equal (0, knight.GetMaxUpgradeCount (10, 12, player));
			Assert.Equal (3, knight.GetMaxUpgradeCount (3, 1, player));
			knight.Apply (player);
			knight.Apply (player);
			Assert.Equal (5f, player.Modifiers ["Knight.Damage"]);
			// Level 2 requires owning The Meadow; the unmet requirement comes back as a line of
			// text, and CanUpgrade agrees by answering false.
			Assert.Equal ("Own The Meadow first\n", knight.GetFailedRequirement (2, player));
			Assert.False (knight.CanUpgrade (2, player));
		}

		[Fact]
		public void Effects_are_made_by_element_name_and_unknown_or_incomplete_ones_are_skipped ()
		{
			// The element name picks the effect; GrantResource and UnlockLevel without their
			// attributes give null.
			Assert.IsType<FEffectUnlockCiv> (FEffect.CreateFromXmlNode (Element ("<UnlockCiv Name='Bandits' />")));
			Assert.Null (FEffect.CreateFromXmlNode (Element ("<GrantResource />")));
			Assert.Null (FEffect.CreateFromXmlNode (Element ("<UnlockLevel />")));
			FEffectList list = FEffectList.CreateFromXml (Element ("<WinEffects><Nothing /><UnlockCardSlot /><UnlockUpgrade Name='SharpSwords' Own='true' /></WinEffects>"));
			// The unknown Nothing element is skipped, leaving two effects.
			Assert.Equal (2, list.GetNumEffects ());
			Assert.Same (FApp.UpgradeManager.GetUpgrade ("SharpSwords"), list.GetUnlockUpgrade ());

			List<string> before = new List<string> ();
			list.GetUnlockStrings (before);
			Assert.Equal (new[] { "New upgrade: Sharp Swords" }, before);
			list.Apply (FApp.PlayerData);
			List<string> after = new List<string> ();
			list.GetUnlockStrings (after);
			// Before Apply only the upgrade is listed; afterwards the card slot line appears too,
			// so the list depends on the player's data.
			Assert.Equal (new[] { "A new card slot is open", "New upgrade: Sharp Swords" }, after);
			Assert.True (FApp.PlayerData.IsUpgradeOwned ("SharpSwords"));
		}
	}
}
