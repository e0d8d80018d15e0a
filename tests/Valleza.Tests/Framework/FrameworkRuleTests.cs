using UnityEngine;
using Xunit;

namespace Valleza.Tests.Framework
{
	/// <summary>
	/// The rules that the framework's jobs rest on: touch routing, font sizes, text layout, constraints
	/// and actions.
	/// </summary>
	public class FrameworkRuleTests
	{
		private static FUIButton Button (string name, Vector2 position)
		{
			FUIButton button = new FUIButton (name);
			button.SetBackground ("ButtonBG.png", 100, 100, string.Empty);
			button.Position = position;
			Futile.stage.AddChild (button);
			return button;
		}

		[Fact]
		public void Touches_go_to_the_topmost_enabled_button_under_them_and_cancel_when_released_far_away ()
		{
			FrameworkTests.StartStage ();
			FUIButton below = Button ("Below", Vector2.zero);
			FUIButton above = Button ("Above", new Vector2 (50, 0));
			EngineLoop.Step (0.02f);
			string log = "";
			foreach (FUIButton button in new[] { below, above }) {
				button.HandleTap += (b, t) => log += b.Name + " tap;";
				button.HandleRelease += (b, t) => log += b.Name + " release;";
				button.HandleCancel += (b, t) => log += b.Name + " cancel;";
				button.HandleDisabled += (b, t) => log += b.Name + " disabled;";
			}

			// Where both lie, the one drawn on top takes it; a release 100 points off cancels.
			FrameworkTests.Touch (TouchPhase.Began, new Vector2 (20, 0));
			FrameworkTests.Touch (TouchPhase.Ended, new Vector2 (20, 150));
			Assert.Equal ("ButtonAbove tap;ButtonAbove cancel;", log);

			// Outside both, nothing; a release within the activation distance releases.
			log = "";
			FrameworkTests.Touch (TouchPhase.Began, new Vector2 (-200, 0));
			FrameworkTests.Touch (TouchPhase.Began, new Vector2 (-40, 0));
			FrameworkTests.Touch (TouchPhase.Ended, new Vector2 (-40, 80));
			Assert.Equal ("ButtonBelow tap;ButtonBelow release;", log);

			// A disabled button says so and is not pressed; one taken off the stage no longer answers.
			log = "";
			above.Enable (false);
			FrameworkTests.Touch (TouchPhase.Began, new Vector2 (80, 0));
			FrameworkTests.Touch (TouchPhase.Ended, new Vector2 (80, 0));
			above.RemoveFromContainer ();
			FrameworkTests.Touch (TouchPhase.Began, new Vector2 (80, 0));
			Assert.Equal ("ButtonAbove disabled;", log);
		}

		[Fact]
		public void Font_styles_give_the_largest_size_not_above_the_request_and_step_between_sizes ()
		{
			FrameworkTests.StartStage ();
			float scale;
			Assert.Equal (24, Futile.AtlasManager.GetFontWithStyleAndSize ("Default", 30, out scale).PointSize);
			Assert.Equal (16, Futile.AtlasManager.GetFontWithStyleAndSize ("Default", 10, out scale).PointSize);
			Assert.Equal (32, Futile.AtlasManager.GetNextLargerPointSize ("Default", 24));
			Assert.Equal (32, Futile.AtlasManager.GetNextLargerPointSize ("Default", 32));
			Assert.Equal (16, Futile.AtlasManager.GetNextSmallerPointSize ("Default", 24));
			Assert.Equal (16, Futile.AtlasManager.GetNextSmallerPointSize ("Default", 16));
			Assert.Null (Futile.AtlasManager.GetFontWithStyleAndSize ("Missing", 24, out scale));
		}

		[Fact]
		public void Text_lays_out_from_the_glyph_advances_breaking_at_newlines ()
		{
			FrameworkTests.StartStage ();
			// At 32 points: "i" advances 7, "m" 25, the space 9; a line is 36 high.
			FLabel label = new FLabel ("Default", "im i", 32, false);
			Assert.Equal (48, label.TextWidth);
			Assert.Equal (36, label.TextHeight);
			label.Text = "im\ni";
			label.CreateTextQuads ();
			Assert.Equal (32, label.TextWidth);
			Assert.Equal (72, label.TextHeight);
			Assert.True (label.HasAllGlyphsForText ());
			label.Text = "i\u00e9";
			Assert.False (label.HasAllGlyphsForText ());
		}

		[Fact]
		public void Constraints_place_against_a_sibling_and_a_buttons_label_within_its_border ()
		{
			FrameworkTests.StartStage ();
			FUIButton button = Button ("Ok", Vector2.zero);
			button.SetBackgroundSize (200, 80);
			button.SetText ("OK", "Default", 32, 10);
			Assert.Equal (new Rect (-90, -30, 180, 60), button.Label.Extents);

			FSprite icon = new FSprite ("Icon.png");
			icon.AddSimpleConstraintX (40, button, FNode.Sides.Right, FNode.Sides.Left, -5);
			icon.AddSimpleConstraintY (40, button, FNode.Sides.Center, FNode.Sides.Center, 0);
			Futile.stage.AddChild (icon);
			Assert.Equal (new Vector2 (-125, 0), icon.Position);
		}

		[Fact]
		public void Repeats_spawns_and_stopping_actions ()
		{
			FrameworkTests.StartStage ();
			FNode node = new FNode ();
			Futile.stage.AddChild (node);

			// Twice by 90 degrees; alongside, a fade that outlasts it.
			node.AddAction (new FNodeActionSpawn (
				new FNodeActionRepeat (2, new FNodeActionTweenPropertyByFloat (0.2f, "Rotation", 90f)),
				new FNodeActionTweenPropertyToFloat (0.6f, "Alpha", 0f)));
			float start = Time.time;
			Engine.RunUntil (start + 0.45f, 0.05f);
			Assert.Equal (180f, node.Rotation, 3);
			Assert.True (node.Alpha > 0f);

			// Stopping with finish brings the fade to its end; without, the tween stays where it is.
			node.StopAllActions (true);
			Assert.Equal (0f, node.Alpha, 3);
			node.AddAction (new FNodeActionTweenPropertyToFloat (1f, "x", 100f));
			Engine.RunUntil (Time.time + 0.5f, 0.05f);
			node.StopAllActions ();
			float x = node.x;
			Engine.RunUntil (Time.time + 1f, 0.05f);
			Assert.Equal (x, node.x);
			Assert.True (x > 0f && x < 100f);
		}
	}
}
