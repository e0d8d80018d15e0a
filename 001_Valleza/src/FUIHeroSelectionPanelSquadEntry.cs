using UnityEngine;

/// <summary>
/// One member of a hero's squad beside the hero's badge: the member's icon, or the icon of the unit
/// being trained for it under a wipe that shrinks as the training ends, or an empty slot.
/// </summary>
public class FUIHeroSelectionPanelSquadEntry : FNode
{
	protected IHeroSquadEntryResponder mResponder;

	protected Vector2 mSize;

	protected FSprite mIcon;

	protected FRadialWipeSprite mTrainingTimer;

	protected FUnit mUnit;

	protected FItemType mItemType;

	protected int mTrainingIndex = -1;

	public FUIHeroSelectionPanelSquadEntry (IHeroSquadEntryResponder responder, Vector2 size)
		: base ("HeroSquadEntry")
	{
		mResponder = responder;
		mSize = size;
	}

	public void Initialize ()
	{
		mIcon = new FSprite ("SquadEntryEmpty.png");
		mIcon.AddSimpleConstraint (mSize);
		AddChild (mIcon);
		mTrainingTimer = new FRadialWipeSprite ("BlackSquare.png", false, 0f, 0f);
		mTrainingTimer.Alpha = 0.8f;
		mTrainingTimer.AddSimpleConstraint (mSize);
		AddChild (mTrainingTimer);
	}

	public bool NeedsSet (FUnit unit, FItemType itemType, int trainingIndex)
	{
		return unit != mUnit || itemType != mItemType || trainingIndex != mTrainingIndex;
	}

	public void SetItemType (FUnit unit, FItemType itemType, int trainingIndex)
	{
		mUnit = unit;
		mItemType = itemType;
		mTrainingIndex = trainingIndex;
		mIcon.SetSprite (itemType != null ? itemType.Icon : "SquadEntryEmpty.png");
		SyncTrainingTimer ();
	}

	protected void SyncTrainingTimer ()
	{
		float progress = 0f;
		if (mTrainingIndex < 0 || !mResponder.IsTraining (mItemType, mTrainingIndex, out progress)) {
			progress = 0f;
		}
		mTrainingTimer.percentage = progress;
	}

	protected override void HandleUpdate ()
	{
		base.HandleUpdate ();
		SyncTrainingTimer ();
	}
}
