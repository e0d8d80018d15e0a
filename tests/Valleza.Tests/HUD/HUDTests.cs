using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Valleza.Server.Data;
using Valleza.Tests.Framework;
using Xunit;

namespace Valleza.Tests.HUD
{
	/// <summary>
	/// The HUD's pages and widgets, on the HUD that FApp's start puts on the stage.
	/// </summary>
	public class HUDTests
	{
		/// <summary>
		/// Both phases are sent at the same point, with no frame stepped between them.
		/// </summary>
		static void Tap (Vector2 stagePoint)
		{
			FrameworkTests.Touch (TouchPhase.Began, stagePoint);
			FrameworkTests.Touch (TouchPhase.Ended, stagePoint);
		}

		/// <summary>
		/// With these flags, Type.GetField finds only fields declared on the object's runtime type,
		/// not private fields of its base types. A wrong name makes GetField return null, so
		/// GetValue throws NullReferenceException; a wrong T makes the cast throw
		/// InvalidCastException.
		/// </summary>
		static T Field<T> (object owner, string name)
		{
			return (T)owner.GetType ().GetField (name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue (owner);
		}

		[Fact]
		public void The_loading_page_fades_in_at_the_start_leaves_for_the_main_menu_when_the_assets_are_in_and_shows_a_tip_the_next_time ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			FPageLoading loading = FApp.HUD.PageLoading;
			// The assets are in at once: the main menu waits under the loading page.
			Assert.Equal (new List<FUIPage> { FApp.HUD.PageMainMenu, loading }, FApp.HUD.Pages);
			// The loading dialog starts below full alpha and fades in.
			FNode dialog = Field<FNode> (loading, "mDialog");
			Assert.True (dialog.Alpha < 1);
			bool covered = false, gone = false;
			// covered records whether the dialog had reached full alpha at the moment the load
			// transition completed. gone marks the end of the transition out, which the run waits
			// for.
			loading.HandleLoadTransitionComplete += () => covered = dialog.Alpha == 1;
			loading.HandleTransitionOutComplete += () => gone = true;
			Engine.RunUntil (() => gone);
			Assert.True (covered);
			// Once the transition out ends, the loading page has left the stack, and its tip label
			// stayed hidden on this first showing.
			Assert.Equal (new List<FUIPage> { FApp.HUD.PageMainMenu }, FApp.HUD.Pages);
			Assert.False (Field<FLabel> (loading, "mScrollText").Visible);

			// Pushing the loading page a second time shows a tip, which must be one of the three
			// shipped tips.
			FApp.HUD.PushPage (loading);

			FLabel tip = Field<FLabel> (loading, "mScrollText");
			Assert.True (tip.Visible);
			Assert.Contains (tip.Text, new[] { "Send workers to gather gold and bricks.", "Win battles to level up your cards.", "Warehouses on your battlegrounds hold more gold." });
		}

		[Fact]
		public void With_ShowFPSGraph_on_the_frame_rate_graph_is_on_the_debug_page_over_the_others ()
		{
			Engine.Restart ();
			// The config is read and the flag is set before StartApp creates FApp. The finally
			// block sets the flag back because FConfig is static, and later tests would otherwise
			// start with the graph.
			FApp.ReadConfig ();
			FConfig.ShowFPSGraph = true;
			try {
				Engine.StartApp ();
				// The test waits for the loading page to go, then steps one more frame so the
				// graph has points.
				Engine.RunUntil (() => !FApp.HUD.PageLoading.On);
				EngineLoop.Step (0.1f);

				// The debug page sits on top of the main menu and holds the graph.
				Assert.Equal (new List<FUIPage> { FApp.HUD.PageMainMenu, FApp.HUD.PageDebug }, FApp.HUD.Pages);
				Assert.Equal (FApp.HUD.PageDebug, FFPSGraph.Instance.Graph.Container);
				Assert.NotEmpty (FFPSGraph.Instance.Graph.Points);
			} finally {
				FConfig.ShowFPSGraph = false;
			}
		}

		[Fact]
		public void An_ok_dialog_opens_over_the_page_and_its_OK_button_closes_it ()
		{
			FrameworkTests.StartStage ();
			FUIPage page = new FUIPage ("Page");
			FApp.HUD.PushPage (page);
			// The dialog is pushed over the page, and half a second of frames lets its transition
			// run.
			FPageOkDialog dialog = FApp.HUD.OpenOkDialog ("Pick Your Ambassador", "Choose one", page);
			Engine.RunUntil (Time.time + 0.5f, 0.05f);
			Assert.Equal (new List<FUIPage> { page, dialog }, FApp.HUD.Pages);

			// A tap at (0, -100) is expected to land on the dialog's OK button, which closes it
			// and leaves only the page.
			Tap (new Vector2 (0, -100));
			Engine.RunUntil (Time.time + 0.5f, 0.05f);

			Assert.Equal (new List<FUIPage> { page }, FApp.HUD.Pages);
		}

		[Fact]
		public void A_wait_dialog_has_no_button_and_stays_until_closed ()
		{
			FrameworkTests.StartStage ();
			// A wait dialog is opened with false as its last argument and then given a spinner.
			// Neither a tap where an OK button would be nor Escape closes it; only Close takes it
			// off.
			FPageOkDialog dialog = FApp.HUD.OpenWaitDialog ("Connecting", "Connecting", null, FPageOkDialog.Styles.Normal, FUIPage.TransitionStyles.Top, false);
			dialog.TurnOnSpinner ();
			Engine.RunUntil (Time.time + 0.5f, 0.05f);
			Tap (new Vector2 (0, -100));
			Input.FeedKey (KeyCode.Escape);
			Engine.RunUntil (Time.time + 0.5f, 0.05f);
			Assert.True (dialog.On);

			dialog.Close ();
			Engine.RunUntil (Time.time + 0.5f, 0.05f);
			Assert.False (dialog.On);
		}

		[Fact]
		public void A_page_that_does_not_darken_replaces_the_pages_and_one_pushed_under_replaces_those_below ()
		{
			FrameworkTests.StartStage ();
			FUIPage first = new FUIPage ("First");
			FUIPage second = new FUIPage ("Second");
			// Overlay and Dialog darken the pages below them, so pushing them keeps First in the
			// stack.
			FUIPage overlay = new FUIPage ("Overlay") { DarkenLowerPages = true };
			FUIPage dialog = new FUIPage ("Dialog") { DarkenLowerPages = true };
			FApp.HUD.PushPage (first);
			FApp.HUD.PushPage (overlay);
			FApp.HUD.PushPage (dialog);
			Assert.Equal (new List<FUIPage> { first, overlay, dialog }, FApp.HUD.Pages);

			// Pushing Second under Dialog drops everything that was below Dialog, First and
			// Overlay, and keeps Dialog on top.
			FApp.HUD.PushPageUnder (second, dialog);
			Assert.Equal (new List<FUIPage> { second, dialog }, FApp.HUD.Pages);

			// First does not darken lower pages, so pushing it again replaces the whole stack.
			FApp.HUD.PushPage (first);
			Assert.Equal (new List<FUIPage> { first }, FApp.HUD.Pages);
		}

		[Fact]
		public void The_toggle_button_flips_on_release_and_shows_the_matching_foreground ()
		{
			FrameworkTests.StartStage ();
			FUIToggleButton toggle = new FUIToggleButton ("Sound");
			toggle.SetBackground ("ButtonBG.png", 100, 60, string.Empty);
			toggle.SetForeground ("SoundOn.png");
			toggle.SetForegroundUnchecked ("SoundOff.png");
			Futile.stage.AddChild (toggle);
			// A new toggle starts checked. Each tap flips it, and the checked foreground is
			// visible only while the toggle is checked.
			Assert.True (toggle.Checked);

			Tap (Vector2.zero);
			Assert.False (toggle.Checked);
			Assert.False (toggle.GetForeground ().Visible);

			Tap (Vector2.zero);
			Assert.True (toggle.Checked);
			Assert.True (toggle.GetForeground ().Visible);
		}

		[Fact]
		public void An_ambassador_slot_shows_the_card_level_and_player_and_a_tap_picks_it_and_closes_the_picker ()
		{
			FrameworkTests.StartStage ();
			FPagePickAmbassador picker = FApp.HUD.PagePickAmbassador;
			FApp.HUD.PushPage (picker);
			// The ambassador is built from server data, with 6 XP on a Knight card.
			FAvailableAmbassador ambassador = FAvailableAmbassador.CreateFromServer (new Valleza.Shared.Data.AvailableAmbassador {
				Player = new Valleza.Shared.Data.PlayerInfo { PlayFabId = "P1", Username = "Lancelot" },
				CardName = "Knight",
				XP = 6,
			});
			FAvailableAmbassador picked = null;
			FAmbassadorSlot slot = new FAmbassadorSlot ();
			// Initialize returns true and takes a callback that receives the picked ambassador.
			Assert.True (slot.Initialize (ambassador, new Vector2 (500, 120), a => picked = a));
			picker.AddChild (slot);

			Assert.Equal ("Lancelot", Field<FLabel> (slot, "mName").Text);
			// The level label, nested inside the slot's FUIVisualText, reads the Knight card's
			// level for 6 XP.
			Assert.Equal (FApp.CardManager.GetCard ("Knight").GetLevelForXP (6).ToString (), Field<FLabel> (Field<FUIVisualText> (slot, "mLevel"), "mLabel").Text);
			// A tap at the stage origin is expected to hit the slot. The slot reports its
			// ambassador, and half a second later the picker page is off.
			Tap (new Vector2 (0, 0));
			Engine.RunUntil (Time.time + 0.5f, 0.05f);

			Assert.Same (ambassador, picked);
			Assert.False (picker.On);

			// A slot initialized again shows the new ambassador's star level.
			FAvailableAmbassador novice = FAvailableAmbassador.CreateFromServer (new Valleza.Shared.Data.AvailableAmbassador {
				Player = new Valleza.Shared.Data.PlayerInfo { PlayFabId = "P2", Username = "Percival" },
				CardName = "Knight",
				XP = 0,
			});
			// Initializing the same slot again with 0 XP must replace the level text with 0.
			Assert.True (slot.Initialize (novice, new Vector2 (500, 120), a => picked = a));
			Assert.Equal ("0", Field<FLabel> (Field<FUIVisualText> (slot, "mLevel"), "mLabel").Text);
		}

		[Fact]
		public void A_swipe_streaks_from_its_start_to_its_end_then_leaves_and_says_so ()
		{
			FrameworkTests.StartStage ();
			FNode board = new FNode ("Board");
			Futile.stage.AddChild (board);
			FUISwipe swipe = new FUISwipe ("Swipe");
			bool complete = false;
			// complete is set to true only if the swipe has already left its container when
			// CompleteEvent fires.
			swipe.CompleteEvent += () => complete = swipe.Container == null;
			// The swipe runs from (300, 0) to (100, 0) over 0.5 seconds. Since the end lies to the
			// left, the flame is turned 180 degrees, and the swipe itself sits at the start point.
			Assert.True (swipe.Start (board, new Vector2 (300, 0), new Vector2 (100, 0), 32, FUISwipe.Styles.Match4, 0.5f));
			FSprite flame = Field<List<FNode>> (swipe, "mChildNodes") [0] as FSprite;
			Assert.Equal (new Vector2 (300, 0), swipe.Position);
			Assert.Equal (180f, flame.Rotation);

			// At 0.2 seconds, before the halfway point, the flame still sits at the swipe's origin
			// and has grown past half scale.
			Engine.RunUntil (Time.time + 0.2f, 0.02f);
			Assert.True (flame.ScaleX > 0.5f && flame.Position == Vector2.zero);
			// At 0.3 seconds the expected -200 is end minus start on x, 100 - 300, because the
			// flame is placed in the swipe's own coordinates, which start at (300, 0).
			Engine.RunUntil (Time.time + 0.1f, 0.02f);
			// Past half way it has jumped to the far end, 200 to the left, and shrinks there.
			Assert.Equal (new Vector2 (-200, 0), flame.Position);
			Assert.Equal (1f, flame.AnchorX);
			// Once complete, the board has no children left.
			Engine.RunUntil (() => complete, 0.02f);
			Assert.Empty (Field<List<FNode>> (board, "mChildNodes"));
		}

		[Fact]
		public void A_pvp_loot_slot_shows_the_building_the_resource_and_the_signed_amount ()
		{
			FrameworkTests.StartStage ();
			// The amount of 120 is shown with a plus sign.
			FPvpLootSlot slot = new FPvpLootSlot ("Warehouse", "WarehouseIcon.png", "Resource.Gold", "GoldIcon.png", 120);
			Futile.stage.AddChild (slot);
			slot.EnablePopInFX (true);

			Assert.Equal ("Warehouse", Field<FLabel> (slot, "mBuildingNameText").Text);
			Assert.Equal ("+120", Field<FLabel> (slot, "mAmountText").Text);
			Assert.Equal (FPvpLootSlot.cLootSlotSize.x, slot.Width, 3);
			FSprite building = Field<FSprite> (slot, "mBuildingIcon");
			FSprite resource = Field<FSprite> (slot, "mResourceIcon");
			// The resource icon sits one icon width plus the spacing to the right of the building
			// icon.
			Assert.Equal (FPvpLootSlot.cIconSize.x + FPvpLootSlot.cIconSpacing, resource.x - building.x, 3);

			// With an amount of 0, the slot creates no amount label at all.
			FPvpLootSlot empty = new FPvpLootSlot ("Warehouse", "WarehouseIcon.png", "Resource.Gold", "GoldIcon.png", 0);
			Assert.Null (Field<FLabel> (empty, "mAmountText"));
		}

		[Fact]
		public void A_hero_badge_on_the_game_page_follows_its_squads_health_and_a_press_selects_the_squad ()
		{
			FrameworkTests.StartStage ();
			// The Meadow level is started and paused. One frame later the game page is alone on
			// the stack, with a single badge for the knight squad whose BadgeID matches it.
			FWorld world = FWorld.StartLevel (FApp.CampaignManager.GetLevel ("Meadow"), FWorld.MapSubtype.None);
			FSquad knights = world.Squads.Find (s => s.Type.Name == "KnightSquad");
			world.PauseGame ();
			EngineLoop.Step (0.02f);
			Assert.Equal (new List<FUIPage> { FApp.HUD.PageGame }, FApp.HUD.Pages);
			List<FUIHeroBadge> badges = Field<List<FUIHeroBadge>> (FApp.HUD.PageGame, "mHeroBadges");
			FUIHeroBadge badge = Assert.Single (badges);
			Assert.Same (knights, badge.Hero);
			Assert.Equal (badge.ID, knights.BadgeID);

			FUnit hero = knights.Units [0].Unit;
			// Taking a quarter of the hero's hit points leaves 75 percent, which the badge's bar
			// shows after one frame.
			hero.TakeDamage (hero.MaxHitPoints / 4, null);
			EngineLoop.Step (0.02f);
			Assert.Equal (0.75f, Field<float> (Field<FUIProgressBar> (badge, "mHeroHitpointBar"), "mPercentage"), 3);

			// Selection is cleared first, so the tap alone must select the squad; 0.2 seconds
			// later, the pressed badge is at scale 1.1.
			world.ClearAllSelection (false);
			Vector2 center = badge.Position;
			Tap (center);
			Assert.Equal (new List<FSquad> { knights }, world.SelectedSquads);
			Engine.RunUntil (Time.time + 0.2f, 0.02f);
			Assert.Equal (1.1f, badge.Scale, 3);
		}

		[Fact]
		public void A_card_slot_in_a_list_shows_its_card_at_the_players_level_flags_a_rallying_card_and_reports_a_tap ()
		{
			FrameworkTests.StartStage ();
			FCard knight = FApp.CardManager.GetCard ("Knight");
			// The Knight card gets 6 XP and is marked as rallying before the panel is built, so
			// the panel shows the player's level and a flag.
			FApp.PlayerData.UnlockCard ("Knight", 6, null);
			FApp.PlayerData.RallyingCards.Add ("Knight");
			FUIScrollList list = new FUIScrollList ("Cards");
			list.Initialize (new Vector2 (400, 200), FCardDisplay.cDisplaySize);
			Futile.stage.AddChild (list);
			FCardDisplay tapped = null;
			FCardSlotPanel panel = new FCardSlotPanel ();
			// The tap callback records the tapped card display and returns true.
			panel.Init (null, (FCardDisplay card, out Vector2 pos) => { pos = Vector2.zero; tapped = card; return true; }, null, list, 0);
			panel.SetCardData (knight, true);
			panel.ShowRallyFlag (true);
			list.AddItem (panel);
			list.LayoutHorizontal (new Vector2 (400, 200), FCardDisplay.cDisplaySize);

			Assert.Same (knight, panel.Card.Card);
			Assert.Equal (knight.GetLevel (FApp.PlayerData.HumanPlayer).ToString (), Field<FLabel> (panel.Card, "mLevel").Text);
			Assert.True (Field<FSprite> (panel, "mRallyFlag").OnStage);
			// One frame is stepped before tapping at the panel's position, and the callback must
			// receive the panel's own card display.
			EngineLoop.Step (0.02f);
			Tap (panel.Position);
			Assert.Same (panel.Card, tapped);

			// With Knight no longer rallying, ShowRallyFlag(true) leaves no flag sprite, so the
			// flag follows the player's rallying cards and not only the argument.
			FApp.PlayerData.RallyingCards.Clear ();
			panel.SetCardData (knight, true);
			panel.ShowRallyFlag (true);
			Assert.Null (Field<FSprite> (panel, "mRallyFlag"));
		}

		[Fact]
		public void A_reward_row_shows_its_icon_and_text_and_drops_its_second_icon ()
		{
			FrameworkTests.StartStage ();
			FRewardDisplayItem row = new FRewardDisplayItem ();
			// The row is 400 wide, so its left edge is at x = -200. The icon is expected 55 in
			// from that edge after ResizeChildren, and the inner sprite shares its position.
			row.Initialize (new Vector2 (400, 80), "GoldIcon.png", "120 Gold", "GoldInner.png");
			row.SetSecondIcon ("RallyFlag.png", 60);
			Futile.stage.AddChild (row);
			row.SetSize (400, 80);
			row.ResizeChildren ();

			FSprite icon = Field<FSprite> (row, "mRewardIcon");
			FLabel text = Field<FLabel> (row, "mRewardText");
			Assert.Equal ("120 Gold", text.Text);
			Assert.Equal (-200 + 20 + 35, icon.x, 3);
			Assert.Equal (icon.Position, Field<FSprite> (row, "mRewardInner").Position);
			Assert.True (Field<FSprite> (row, "mSecondIcon").OnStage);

			// RemoveSecondIcon drops the sprite and leaves the field null.
			row.RemoveSecondIcon ();
			Assert.Null (Field<FSprite> (row, "mSecondIcon"));
		}

		[Fact]
		public void A_progress_bar_takes_the_colour_between_its_points_and_its_midground_falls_behind_a_loss ()
		{
			FrameworkTests.StartStage ();
			FUIProgressBar bar = new FUIProgressBar ("Bar");
			bar.SetData ("BlackSquare.png", new Vector2 (72, 8), "WhiteSquare.png", new Vector2 (68, 4), "WhiteSquare.png", new Vector2 (68, 4));
			// The colour points are red at 0.3 and green at 1, so a full bar is plain green.
			bar.AddForegroundPoint (0.3f, Color.red);
			bar.AddForegroundPoint (1f, Color.green);
			Futile.stage.AddChild (bar);
			bar.SetPercentage (1f, true);
			FSlicedSprite foreground = Field<FSlicedSprite> (bar, "mForeground");
			Assert.Equal (Color.green, foreground.Color);

			// 0.65 lies halfway from 0.3 to 1, since (0.65 - 0.3) / 0.7 = 0.5, so red and green
			// each come out at 0.5. The width is 68 * 0.65 = 44.2.
			bar.SetPercentage (0.65f, false);
			Assert.Equal (0.5f, foreground.Color.r, 3);
			Assert.Equal (0.5f, foreground.Color.g, 3);
			Assert.Equal (68 * 0.65f, foreground.Width, 3);
			// The midground stays at 1 right after the loss, then falls to 0.65 within
			// cMidgroundFallTime.
			Assert.Equal (1f, bar.MidgroundPercentage);
			Engine.RunUntil (Time.time + FUIProgressBar.cMidgroundFallTime + 0.1f, 0.02f);
			Assert.Equal (0.65f, bar.MidgroundPercentage, 3);

			// At 0.1, below the first point, the bar takes that point's colour, red; a rise to 0.9
			// moves the midground straight up with it.
			bar.SetPercentage (0.1f, false);
			Assert.Equal (Color.red, foreground.Color);
			bar.SetPercentage (0.9f, false);
			Assert.Equal (0.9f, bar.MidgroundPercentage);
		}

		[Fact]
		public void A_lost_connection_brings_back_the_main_menu_with_a_dialog_saying_why_and_play_signs_in_again ()
		{
			FrameworkTests.StartStage ();
			// The test waits for the server session first, then reports a lost connection while
			// the game page is up.
			Engine.RunUntil (() => Valleza.Server.FServer.HaveEstablished);
			FApp.HUD.PushPage (FApp.HUD.PageGame);

			Valleza.Server.FServer.RestartGame (Valleza.Server.FServer.ConnectionLostReason.NoConnection);

			// The game page is replaced by the main menu with an OK dialog on top.
			List<FUIPage> pages = FApp.HUD.Pages;
			Assert.Equal (2, pages.Count);
			Assert.Same (FApp.HUD.PageMainMenu, pages [0]);
			Assert.IsType<FPageOkDialog> (pages [1]);

			// Escape closes the dialog. Tapping Play then disables the button until the session is
			// established again.
			Input.FeedKey (KeyCode.Escape);
			Engine.RunUntil (() => FApp.HUD.Pages.Count == 1);
			FUIButton play = Field<FUIButton> (FApp.HUD.PageMainMenu, "mPlayButton");
			Tap (play.Position);
			Assert.False (play.Enabled);
			Engine.RunUntil (() => Valleza.Server.FServer.HaveEstablished);
			Assert.True (play.Enabled);
		}

		[Fact]
		public void The_card_selection_shows_the_equipped_cards_greys_the_locked_slots_and_its_ambassador_card_opens_a_dialog ()
		{
			FrameworkTests.StartStage ();
			FPlayer player = FApp.PlayerData.HumanPlayer;
			// Only slot 0 holds a card, the Knight.
			player.EquippedCards [0] = FApp.CardManager.GetCard ("Knight");
			FCardSelection selection = new FCardSelection ();
			selection.Init (null, null, player, new Vector2 (800, 240));
			Futile.stage.AddChild (selection);
			EngineLoop.Step (0.02f);

			Assert.Same (player.EquippedCards [0], selection.GetSlotDisplay (0).Card);
			Assert.Null (selection.GetSlotDisplay (1).Card);
			int unlocked = FApp.PlayerData.NumCardSlotsUnlocked;
			// The slot at index NumCardSlotsUnlocked, the first one past the unlocked slots, is
			// grey. An empty slot is found only if more than slot 0 is unlocked.
			Assert.Equal (Color.grey, selection.GetSlotDisplay (unlocked).Color);
			int empty;
			Assert.Equal (unlocked > 1, selection.FindEmptySlot (out empty));

			Vector2 outPos;
			// Tapping the ambassador card with no display opens an OK dialog on top of the pages.
			selection.AmbassadorCardTapped (null, out outPos);
			Assert.IsType<FPageOkDialog> (FApp.HUD.Pages [FApp.HUD.Pages.Count - 1]);
		}

		[Fact]
		public void Inventory_slots_show_the_recipe_and_its_count_mark_new_gains_and_the_vault_and_sort_by_count ()
		{
			FrameworkTests.StartStage ();
			// The player holds 3 Iron with 1 new gain, and 5 more Iron sit in the protected
			// inventory, which the vault slot shows.
			FApp.PlayerData.Inventory ["Iron"] = 3;
			FApp.PlayerData.InventoryGains ["Iron"] = 1;
			FApp.PlayerData.ProtectedInventory ["Iron"] = 5;
			FRecipe iron = new FRecipe ("Iron", FRecipe.RecipeRarity.Common);
			FInventorySlotItem slot = new FInventorySlotItem ();
			slot.Initialize (iron, new Vector2 (100, 140), false);
			slot.UpdateRecipeDisplayText ();
			FInventorySlotItem vault = new FInventorySlotItem ();
			vault.Initialize (iron, new Vector2 (100, 140), true);
			vault.UpdateRecipeDisplayText ();

			Assert.Equal ("Iron", Field<FLabel> (slot, "mLabel").Text);
			Assert.Equal ("3", Field<FRecipeDisplay> (slot, "mRecipeDisplay").Text.Text);
			// The plain slot marks the new gain and hides the vault icon; the vault slot does the
			// reverse.
			Assert.True (Field<FLabel> (slot, "mNewLabel").Visible);
			Assert.False (Field<FSprite> (slot, "mVaultIcon").Visible);
			Assert.Equal ("5", Field<FRecipeDisplay> (vault, "mRecipeDisplay").Text.Text);
			Assert.False (Field<FLabel> (vault, "mNewLabel").Visible);
			Assert.True (Field<FSprite> (vault, "mVaultIcon").Visible);

			List<FInventorySlotItem> slots = new List<FInventorySlotItem> { slot, null, vault };
			// Under both comparers, null sorts first, and the vault slot with a count of 5 comes
			// before the slot with 3.
			slots.Sort (FInventorySlotItem.CompareCount);
			Assert.Equal (new List<FInventorySlotItem> { null, vault, slot }, slots);
			slots.Sort (FInventorySlotItem.CompareAlpha);
			Assert.Equal (new List<FInventorySlotItem> { null, vault, slot }, slots);

			// A pooled slot initialized again shows the new recipe's name, icon and border.
			FRecipe copper = new FRecipe ("Copper", FRecipe.RecipeRarity.Rare);
			// The vault slot is reused with a rare Copper recipe and no vault flag.
			vault.Initialize (copper, new Vector2 (100, 140), false);
			FRecipeDisplay display = Field<FRecipeDisplay> (vault, "mRecipeDisplay");
			Assert.Equal (copper.DisplayName, Field<FLabel> (vault, "mLabel").Text);
			Assert.Equal ("RecipeCopper.png", display.Icon.Element.Name);
			Assert.Equal ("RecipeBorder.png", display.Border.Element.Name);
		}

		/// <summary>
		/// Starts Meadow and kills every attackable squad of the side that must lose: the enemies
		/// for a win, the control player's squads for a loss. Once the world is over, one more
		/// frame lets the game over page come up.
		/// </summary>
		static FPageGameOver FinishMeadow (bool win)
		{
			FrameworkTests.StartStage ();
			FWorld world = FWorld.StartLevel (FApp.CampaignManager.GetLevel ("Meadow"), FWorld.MapSubtype.None);
			foreach (FSquad squad in world.Squads.FindAll (s => s.IsAttackableType () && (win ? s.Player != world.ControlPlayer : s.Player == world.ControlPlayer))) {
				squad.Kill (null, null);
			}
			Engine.RunUntil (() => world.Over);
			EngineLoop.Step (0.02f);
			return FApp.HUD.PageGameOver;
		}

		[Fact]
		public void A_won_battle_ends_on_the_game_over_page_with_the_victory_title_and_the_card_won_and_Continue_leads_to_the_map ()
		{
			FPageGameOver page = FinishMeadow (true);
			Assert.True (page.On);
			Assert.True (FApp.PlayerData.WonLastAttempt);
			Assert.Equal ("Victory!", Field<FLabel> (page, "mTitleText").Text);
			Assert.False (Field<FNode> (page, "mObjectivesFrame").OnStage);
			// The items list holds a single entry, and the celebration page has a card queued.
			FUIScrollList items = Field<FUIScrollList> (page, "mItems");
			Assert.Equal (1, items.GetNumItems ());
			// The first win of the Meadow wins an Archer card, new to the player.
			Assert.Same (FApp.CardManager.GetCard ("Archer"), Field<FCardDisplay> (items.GetItem (0), "mCardDisplay").Card);
			Assert.True (FApp.HUD.PageCelebrateHeroUpgrade.HasCards ());

			// Once the items are in, the new card is celebrated over the page, until its own Continue.
			Engine.RunUntil (Time.time + 3f, 0.05f);
			// Three seconds in, the celebration page is on. The first Continue tap closes it and
			// leaves the game over page on, and the second tap leaves for the map, focused on
			// Meadow.
			Assert.True (FApp.HUD.PageCelebrateHeroUpgrade.On);
			FUIButton button = Field<FUIButton> (page, "mContinueButton");
			Tap (button.Position);
			Engine.RunUntil (() => !FApp.HUD.PageCelebrateHeroUpgrade.On);
			Assert.True (page.On);
			Tap (button.Position);
			// The test waits until both the game over page and the loading page are off.
			Engine.RunUntil (() => !page.On && !FApp.HUD.PageLoading.On);

			Assert.Equal (new List<FUIPage> { FApp.HUD.PageMetaMap }, FApp.HUD.Pages);
			Assert.Same (FApp.CampaignManager.GetLevel ("Meadow"), FApp.HUD.PageMetaMap.FocusedLevel);
		}

		[Fact]
		public void A_lost_battle_ends_on_the_game_over_page_with_the_defeat_title_and_nothing_won_and_the_back_button_leads_to_the_map ()
		{
			// A loss lists no items and puts the "Nothing won this time" text on the stage.
			FPageGameOver page = FinishMeadow (false);
			Assert.True (page.On);
			Assert.False (FApp.PlayerData.WonLastAttempt);
			Assert.Equal ("Defeat", Field<FLabel> (page, "mTitleText").Text);
			Assert.Equal ("Your army has fallen.", Field<FLabel> (page, "mDescriptionText").Text);
			Assert.Equal (0, Field<FUIScrollList> (page, "mItems").GetNumItems ());
			FLabel nothing = Field<FLabel> (page, "mNoResourcesText");
			Assert.True (nothing.OnStage);
			Assert.Equal ("Nothing won this time", nothing.Text);

			// The back button leads to the map too.
			Input.FeedKey (KeyCode.Escape);
			// A single frame after Escape is enough for the page to go and for the map to be the
			// only page.
			EngineLoop.Step (0.02f);

			Assert.False (page.On);
			Assert.Equal (new List<FUIPage> { FApp.HUD.PageMetaMap }, FApp.HUD.Pages);
		}

		[Fact]
		public void A_pvp_rewards_slot_shows_the_resource_its_amount_the_rally_bonus_and_the_rallying_card ()
		{
			FrameworkTests.StartStage ();
			FPvpRewardsSlot slot = new FPvpRewardsSlot ();
			// The gold slot shows 100 with a rally bonus of 30 and the Knight as its rallying
			// card; the recipe slot has neither a bonus nor a card.
			slot.Init ("Gold", 100, 30, FApp.CardManager.GetCard ("Knight"));
			FPvpRewardsSlot recipe = new FPvpRewardsSlot ();
			// The cast makes null select the overload whose third parameter is a string.
			recipe.Init ("Iron", 1, (string)null, null);

			Assert.Equal ("100", Field<FLabel> (slot, "mAmountText").Text);
			Assert.Equal ("+30", Field<FLabel> (slot, "mBonusText").Text);
			Assert.Same (FApp.CardManager.GetCard ("Knight"), Field<FCardDisplay> (slot, "mRallyCard").Card);
			// The icon is gold.png, as in gold's shipped definition.
			Assert.Equal ("gold.png", Field<FSprite> (slot, "mIcon").Element.Name);
			Assert.Equal (string.Empty, Field<FLabel> (recipe, "mBonusText").Text);
			Assert.Null (Field<FCardDisplay> (recipe, "mRallyCard"));
		}
	}
}
