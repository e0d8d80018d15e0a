using System.Collections.Generic;

/// <summary>
/// Shows a level's story, one event after another, over the other pages; an event that waits for
/// a button of the HUD moves on when that button is pressed, any other on its Next button.
/// </summary>
public class FPageStoryPopup : FUIPage
{
	protected List<FStoryEvent> mStories = new List<FStoryEvent> ();

	protected int mCurrentIndex;

	public FPageStoryPopup (string name)
		: base (name)
	{
		DarkenLowerPages = true;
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
		}
	}
}
