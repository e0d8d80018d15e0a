/*
 * Tests pure rules of the utilities with no engine start: colour and enum parsing, name and time
 * formatting, prefix trimming and word wrap, integer and generic lerps, FRect corners and
 * distances, and FConfig lines. The config test changes the shared static FConfigCore values, so
 * it puts back the one another test depends on.
 */
using System.Xml;
using UnityEngine;
using Xunit;

namespace Valleza.Tests.Utilities
{
	/// <summary>
	/// The rules the utilities rest on: FUtil's parsers, text and lerps, FRect's arithmetic, FConfigCore's lines.
	/// </summary>
	public class UtilityRuleTests
	{
		private enum Kind
		{
			Small,
			Large
		}

		[Fact]
		public void Colors_and_enums_parse_from_text_and_xml ()
		{
			// Eight hex digits are read as RRGGBBAA, so "80" gives an alpha of 128/255. Six digits
			// give an alpha of 1, and another length such as "FFF" gives black.
			Assert.Equal (new Color (1f, 0f, 0f, 128 / 255f), FUtil.ColorFromHex ("FF000080"));
			Assert.Equal (new Color (0f, 1f, 0f, 1f), FUtil.ColorFromHex ("00FF00"));
			Assert.Equal (Color.black, FUtil.ColorFromHex ("FFF"));

			XmlDocument doc = new XmlDocument ();
			doc.LoadXml ("<Colors><C Hex='0000FF'/><C G='0.5'/></Colors>");
			Assert.Equal (new Color (0f, 0f, 1f, 1f), FUtil.ParseXMLColorNode ((XmlElement)doc.DocumentElement.ChildNodes [0]));
			// With no Hex attribute, the channels come from separate attributes, and a missing
			// channel is 1: here R, B and A are 1, and G is 0.5.
			Assert.Equal (new Color (1f, 0.5f, 1f, 1f), FUtil.ParseXMLColorNode ((XmlElement)doc.DocumentElement.ChildNodes [1]));

			Kind kind = Kind.Small;
			Assert.True (FUtil.EnumTryParse ("Large", ref kind));
			Assert.Equal (Kind.Large, kind);
			Assert.False (FUtil.EnumTryParse ("Huge", ref kind));
			Assert.False (FUtil.EnumTryParse (null, ref kind));
			// A failed parse, including one of null, returns false and leaves the value as it was.
			Assert.Equal (Kind.Large, kind);
		}

		[Fact]
		public void Names_and_times_are_displayed_from_the_strings_table ()
		{
			string guid = "0a1b2c3d-0a1b-0a1b-0a1b-0";
			// A name shaped like a GUID counts as a default name and is shown as "Player …". The
			// emoji is stripped from a real name.
			Assert.True (FUtil.IsDefaultUserName (guid));
			Assert.False (FUtil.IsDefaultUserName ("Lancelot"));
			Assert.StartsWith ("Player ", FUtil.GetUsernameDisplay (guid));
			Assert.Equal ("Lancelot", FUtil.GetUsernameDisplay ("Lance\U0001F600lot"));

			// cSecondsPerDay + 3661 is 1 day, 1 hour, 1 minute and 1 second, each written in the
			// singular.
			Assert.Equal ("1 day 1 hour 1 minute 1 second", FUtil.TimeIntervalToString (FUtil.cSecondsPerDay + 3661));
			// 7205 is 2 hours, 0 minutes and 5 seconds. The zero unit is left out, and a trailing
			// space is kept.
			Assert.Equal ("2 hours 5 seconds ", FUtil.FormatTime (7205));
			// The count of 2 keeps only the two largest units: 1h and 1m.
			Assert.Equal ("1h 1m ", FUtil.TimeIntervalToAbbrv (3661, 2));
			// 3665 is 1:01:05. With true, 65 gives 1:05. With a day or more, only the days are
			// shown.
			Assert.Equal ("1:01:05", FUtil.TimeIntervalToDHMS (3665));
			Assert.Equal ("1:05", FUtil.TimeIntervalToDHMS (65, true));
			Assert.Equal ("3 days", FUtil.TimeIntervalToDHMS (3 * FUtil.cSecondsPerDay + 5));
		}

		[Fact]
		public void Strings_are_trimmed_and_wrapped ()
		{
			Assert.Equal ("Name", FUtil.TrimPrefix ("Unit.Name", "Unit."));
			// Trimming a prefix that is the whole string leaves an empty string.
			Assert.Equal ("", FUtil.TrimPrefix ("Unit.", "Unit."));
			Assert.Equal ("textures/stone", "assets/textures/stone".RemovePrefix ("assets/"));
			Assert.Equal ("stone", "stone".RemovePrefix ("assets/"));
			Assert.Equal ("one two three\nfour", FUtil.BalancedWordWrap ("one two three four", 2));
			Assert.Equal ("one two", FUtil.BalancedWordWrap ("one two", 1));
		}

		[Fact]
		public void Lerps_clamp_and_round_as_their_type_needs ()
		{
			// LerpInt truncates 7.5 to 7, and LerpIntRound rounds 7.8 to 8. A t outside 0 to 1 is
			// clamped.
			Assert.Equal (7, FUtil.LerpInt (0, 10, 0.75f));
			Assert.Equal (8, FUtil.LerpIntRound (0, 10, 0.78f));
			Assert.Equal (10, FUtil.LerpInt (0, 10, 2f));
			Assert.Equal (0, FUtil.LerpInt (0, 10, -1f));
			Assert.Equal (new Vector3 (1f, 2f, 3f), FUtil.GetLerpFunc<Vector3> () (Vector3.zero, new Vector3 (2f, 4f, 6f), 0.5f));
			Assert.Equal (5, FUtil.GetLerpFunc<int> () (0, 10, 0.5f));
			// 15 lies halfway between 10 and 20, and smoothstep gives 0.5 at that midpoint.
			Assert.Equal (0.5f, FUtil.smoothstep (10f, 20f, 15f));
		}

		[Fact]
		public void A_rect_lies_on_the_ground_and_measures_distances_to_its_edges ()
		{
			// A centre of (4,2,6) and a size of (2,8,4) give x from 3 to 5 and z from 4 to 8. The
			// height is dropped and every corner has y equal to 0.
			FRect rect = new FRect (new Vector3 (4f, 2f, 6f), new Vector3 (2f, 8f, 4f));
			Assert.Equal (new Vector3 (3f, 0f, 4f), rect.MinXMinZ);
			Assert.Equal (new Vector3 (3f, 0f, 8f), rect.MinXMaxZ);
			Assert.Equal (new Vector3 (5f, 0f, 8f), rect.MaxXMaxZ);
			Assert.Equal (new Vector3 (5f, 0f, 4f), rect.MaxXMinZ);

			Vector3 closest;
			// The point (7,0,6) lies 2 beyond the edge at x = 5, so the closest point is (5,0,6).
			Assert.Equal (2f, FUtil.DistancePointToRectangle (new Vector3 (7f, 0f, 6f), rect, out closest));
			Assert.Equal (new Vector3 (5f, 0f, 6f), closest);
			// The centre (4,0,11) is 3 from the edge at z = 8, and the radius of 2 leaves 1. In
			// the next line, 2 minus 3 is below zero and gives 0.
			Assert.Equal (1f, FUtil.DistanceCircleToRectangle (new Vector3 (4f, 0f, 11f), 2f, rect, out closest));
			Assert.Equal (0f, FUtil.DistanceCircleToRectangle (new Vector3 (7f, 0f, 6f), 3f, rect, out closest));
		}

		[Fact]
		public void Config_lines_set_flags_values_and_strings ()
		{
			// FConfig.Init overwrites shared static settings, so the root URL is saved here and
			// put back in the finally block.
			string rootURL = FConfigCore.AssetBundleRootURL;
			try {
				// "//" lines and blank lines are skipped, a bare name sets its flag true, spaces
				// around it are trimmed, and "-" sets it false. Lines apply in order, so the last
				// one wins.
				FConfig.Init ("// FailOnBadSignatureInEditor\r\n\r\nFailOnBadSignatureInEditor\n  ObfuscateAndCompressInEditor  \n-ObfuscateAndCompressInEditor");
				Assert.True (FConfigCore.FailOnBadSignatureInEditor);
				Assert.False (FConfigCore.ObfuscateAndCompressInEditor);

				// Each line splits at its first "=", and surrounding quotes are removed. "Empty="
				// reads back as null, and "=5" has no name.
				FConfig.Init ("AssetBundleRootURL=\"http://127.0.0.1:7888/\"\nGreeting = \"hello = world\nSpeed=2.5\nLives=3\nEmpty=\n=5");
				Assert.Equal ("http://127.0.0.1:7888/", FConfigCore.AssetBundleRootURL);
				Assert.Equal ("hello = world", FConfigCore.GetString ("Greeting"));
				Assert.Equal ("2.5", FConfigCore.GetString ("Speed"));
				Assert.Equal ("3", FConfigCore.GetString ("Lives"));
				Assert.Null (FConfigCore.GetString ("Empty"));
				// Flags set earlier can also be read as strings, as "True".
				Assert.Equal ("True", FConfigCore.GetString ("FailOnBadSignatureInEditor"));
			} finally {
				FConfigCore.AssetBundleRootURL = rootURL;
			}
		}
	}
}
