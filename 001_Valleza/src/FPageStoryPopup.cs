using System.Collections.Generic;

/// <summary>
/// Shows a level's story, one event after another, over the other pages; an event that waits for
/// a button of the HUD moves on when that button is pressed, any other on its Next button.
/// </summary>
public class FPageStoryPopup : FUIPage
{
	protected List<FStoryEvent> mStories = new List<FStoryEvent> ();

	protected int mCurrentIndex;

	protected FLabel mStoryText;

	protected FUIButton mNextButton;

	public FPageStoryPopup (string name)
		: base (name)
	{
		DarkenLowerPages = true;
	}

	public override void Initialize ()
	{
		base.Initialize ();
		mStoryText = new FLabel (FHUD.DefaultFontStyle, string.Empty, FHUD.BodyFontSize, true);
		mStoryText.ClipAndWrap (true);
		mStoryText.AddSimpleConstraintX (600, null, Sides.Center, Sides.Center, 0);
		mStoryText.AddSimpleConstraintY (120, null, Sides.Bottom, Sides.Bottom, 120);
		AddChild (mStoryText);
		mNextButton = new FUIButton ("StoryNext");
		mNextButton.SetBackground (FHUD.DefaultButtonBGImage, false);
		mNextButton.SetText (FLoc.GetString ("Next", false), FHUD.DefaultButtonFontStyle, FHUD.DefaultButtonPtSize, 14);
		mNextButton.HandleRelease += (button, touch) => AdvanceStory (false);
		mNextButton.AddSimpleConstraintX (200, null, Sides.Center, Sides.Center, 0);
		mNextButton.AddSimpleConstraintY (FHUD.DefaultButtonHeight, null, Sides.Bottom, Sides.Bottom, 20);
	}

	/// <summary>
	/// Shows the set's events over the other pages, from the first; a set with none shows nothing.
	/// </summary>
	public void ShowStory (FStoryEventSet set)
	{
		mStories = new List<FStoryEvent> (set.StoryEvents);
		mCurrentIndex = 0;
		if (mStories.Count == 0) {
			return;
		}
		FApp.HUD.PushPage (this);
		ShowCurrentStory ();
	}

	protected void ShowCurrentStory ()
	{
		FStoryEvent story = GetCurrentStory ();
		mStoryText.Text = story.Text;
		if (FUtil.Valid (story.ButtonName)) {
			mNextButton.RemoveFromContainer ();
		} else {
			AddChild (mNextButton);
		}
	}

	public FStoryEvent GetCurrentStory ()
	{
		return On && mCurrentIndex < mStories.Count ? mStories [mCurrentIndex] : null;
	}

	public bool CanAdvanceStory ()
	{
		return GetCurrentStory () != null;
	}

	public bool IsMatchingButtonInput (string buttonName)
	{
		FStoryEvent story = GetCurrentStory ();
		return story != null && story.ButtonName == buttonName;
	}

	/// <summary>
	/// Moves on to the next event, or, after the last or when skipped, closes the popup.
	/// </summary>
	public void AdvanceStory (bool skip)
	{
		mCurrentIndex++;
		if (skip || mCurrentIndex >= mStories.Count) {
			mStories.Clear ();
			FApp.HUD.PopPage (this);
		} else {
			ShowCurrentStory ();
		}
	}
}
