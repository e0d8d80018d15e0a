/*
 * Drives the node and UI framework through the started game: a button pressed by touches, a label
 * wrapped and shrunk to fit, a gradient's quads, constraints against a container, and an action
 * sequence. StartStage and Touch are shared with FrameworkRuleTests; every test calls StartStage
 * first, so touches fed afterwards reach the stage rather than the loading page. Touch feeds one
 * finger's touch and runs one 0.02-second frame, so the input is handled before the next line.
 */
using System.Xml;
using UnityEngine;
using Xunit;

namespace Valleza.Tests.Framework
{
	/// <summary>
	/// The node and UI framework's jobs, on the stage that FApp's start sets up.
	/// </summary>
	public class FrameworkTests
	{
		/// <summary>Starts the app and waits until the loading page, which takes the touches, has left.</summary>
		public static void StartStage ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			Engine.RunUntil (() => !FApp.HUD.PageLoading.On, 0.02f);
		}

		/// <summary>Feeds one touch of the first finger at a stage point, then runs a frame.</summary>
		public static void Touch (TouchPhase phase, Vector2 stagePoint)
		{
			Input.Feed (new Touch {
				fingerId = 0,
				phase = phase,
				position = new Vector2 (stagePoint.x + Futile.Screen.PixelWidth / 2, stagePoint.y + Futile.Screen.PixelHeight / 2),
			});
			EngineLoop.Step (0.02f);
		}

		public static XmlElement Xml (string text)
		{
			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (text);
			return doc.DocumentElement;
		}

		[Fact]
		public void A_button_on_the_stage_is_pressed_and_released_by_a_touch ()
		{
			StartStage ();
			FUIButton button = new FUIButton ("Play");
			button.SetBackground ("ButtonBG.png", 200, 80, string.Empty);
			button.Position = new Vector2 (100, 50);
			Futile.stage.AddChild (button);
			int taps = 0, releases = 0;
			button.HandleTap += (b, touch) => taps++;
			button.HandleRelease += (b, touch) => releases++;

			// (180, 80) lies inside the 200 by 80 button centred at (100, 50), which spans x from
			// 0 to 200 and y from 10 to 90.
			Touch (TouchPhase.Began, new Vector2 (180, 80));
			// A tenth of a second of frames passes before the colour and scale are checked.
			Engine.RunUntil (Time.time + 0.1f, 0.02f);

			Assert.Equal (1, taps);
			Assert.Equal (button.BackgroundColorPressed, button.GetBackground ().Color);
			Assert.Equal (button.ScalePressed, button.GetBackground ().Scale, 3);

			Touch (TouchPhase.Ended, new Vector2 (180, 80));
			Engine.RunUntil (Time.time + 0.1f, 0.02f);

			Assert.Equal (1, releases);
			Assert.Equal (button.BackgroundColorNormal, button.GetBackground ().Color);
			Assert.Equal (1f, button.GetBackground ().Scale, 3);
		}

		[Fact]
		public void A_label_wraps_its_text_within_its_clip_width_and_shrinks_to_fit ()
		{
			StartStage ();
			FLabel label = new FLabel ("Default", "one two three four five six seven", 32);
			// A null target places the label against its container, here the stage, as a 200 by 80
			// box at the centre.
			label.AddSimpleConstraintX (200, null, FNode.Sides.Center, FNode.Sides.Center);
			label.AddSimpleConstraintY (80, null, FNode.Sides.Center, FNode.Sides.Center);
			label.ClipAndWrap (true);
			Futile.stage.AddChild (label);
			EngineLoop.Step (0.02f);

			// A line is 36 high at 32 points, so the bound 36 * PointSize / 32 used below is one
			// line at the fitted size; more than that means the text wrapped.
			Assert.True (label.PointSize < 32);
			Assert.True (label.TextWidth <= 200 && label.TextWidth > 100);
			Assert.True (label.TextHeight <= 80);
			// More than one line at the fitted size.
			Assert.True (label.TextHeight > 36 * label.PointSize / 32);
		}

		[Fact]
		public void A_gradient_node_builds_a_quad_between_each_pair_of_points ()
		{
			StartStage ();
			FGradientNode gradient = new FGradientNode ();
			// Three points, red at 0, green at 0.5 and blue at 1, give two quads.
			Assert.True (gradient.LoadXml (null, Xml ("<Gradient Width='100' Height='50'><Point Location='0' Color='FF0000FF'/><Point Location='0.5' Color='00FF00FF'/><Point Location='1' Color='0000FFFF'/></Gradient>")));
			gradient.Position = new Vector2 (10, 20);
			Futile.stage.AddChild (gradient);
			EngineLoop.Step (0.02f);
			EngineLoop.Step (0.02f);

			FRenderLayer layer = gradient._renderLayer;
			// Each facet has four vertices, so first is the index of the gradient's first vertex
			// and first + 4 that of the second quad.
			int first = gradient._firstFacetIndex * 4;
			// The second quad runs from the middle point, up the left side, to the top.
			Assert.Equal (new Vector3 (-40, 20, 0), layer.vertices [first + 4]);
			Assert.Equal (new Vector3 (-40, 45, 0), layer.vertices [first + 5]);
			Assert.Equal (Color.green, layer.colors [first + 4]);
			Assert.Equal (Color.blue, layer.colors [first + 5]);
		}

		[Fact]
		public void A_nodes_constraints_place_it_against_its_containers_sides ()
		{
			StartStage ();
			FNode panel = new FNode ("Panel");
			panel.SetSize (400, 300);
			Futile.stage.AddChild (panel);
			FSprite icon = new FSprite ("Icon.png");
			icon.AddSimpleConstraintX (100, null, FNode.Sides.Left, FNode.Sides.Left, 10);
			icon.AddSimpleConstraintY (50, null, FNode.Sides.Top, FNode.Sides.Top, -20);
			panel.AddChild (icon);

			// The 400 by 300 panel is centred on 0, so its left is at -200 and its top at 150; the
			// icon's left sits 10 in at -190, giving a centre of -190 + 50 = -140, and its top 20
			// down at 130, giving 130 - 25 = 105.
			Assert.Equal (new Vector2 (-140, 105), icon.Position);
			Assert.Equal (100, icon.Width);
			Assert.Equal (50, icon.Height);
		}

		[Fact]
		public void An_action_sequence_runs_its_steps_over_frames ()
		{
			StartStage ();
			FNode node = new FNode ();
			Futile.stage.AddChild (node);
			bool called = false;
			node.AddAction (new FNodeActionSequence (
				new FNodeActionTweenPropertyToFloat (0.5f, "Scale", 2f, GoEaseType.Linear),
				new FNodeActionDelay (0.2f),
				new FNodeActionCallMethod (() => called = true, false)));

			float start = Time.time;
			Engine.RunUntil (start + 0.25f, 0.05f);
			// The linear tween from scale 1 to 2 over 0.5 seconds is halfway at 0.25, giving 1.5.
			Assert.Equal (1.5f, node.Scale, 1);
			Engine.RunUntil (start + 0.55f, 0.05f);
			Assert.Equal (2f, node.Scale, 3);
			// At 0.55 the tween is done, but the 0.2-second delay runs until 0.7, so the call has
			// not come yet; by 0.8 it has.
			Assert.False (called);
			Engine.RunUntil (start + 0.8f, 0.05f);
			Assert.True (called);
		}
	}
}
