using UnityEngine;

/// <summary>
/// A label over a background sprite that fills the node, such as a level number on a star.
/// </summary>
public class FUIVisualText : FNode
{
	protected FSprite mBackground;

	protected FLabel mLabel;

	public FUIVisualText (string name)
		: base (name)
	{
	}

	public void SetBackground (string elementName)
	{
		if (mBackground == null) {
			mBackground = new FSprite (Name + "Background", elementName);
			mBackground.AddConstraint (Sides.Left, null, Sides.Left, 0);
			mBackground.AddConstraint (Sides.Right, null, Sides.Right, 0);
			mBackground.AddConstraint (Sides.Bottom, null, Sides.Bottom, 0);
			mBackground.AddConstraint (Sides.Top, null, Sides.Top, 0);
			AddChildAtIndex (mBackground, 0);
		} else {
			mBackground.SetSprite (elementName);
		}
	}

	public void SetText (string text, string fontStyle, float pointSize)
	{
		if (mLabel == null) {
			mLabel = new FLabel (Name + "Label", fontStyle, text, pointSize);
			AddChild (mLabel);
		} else {
			mLabel.Text = text;
		}
	}

	public void SetTextColor (Color color)
	{
		mLabel.Color = color;
	}

	/// <summary>
	/// Places the label at the size given, its sides against the node's sides, with the offsets.
	/// </summary>
	public void JustifyText (float width, float height, Sides side, Sides relativeSide, float offset, Sides sideY, Sides relativeSideY, float offsetY)
	{
		mLabel.RemoveConstraints ();
		mLabel.AddSimpleConstraintX (width, null, side, relativeSide, offset);
		mLabel.AddSimpleConstraintY (height, null, sideY, relativeSideY, offsetY);
		mLabel.Justify (side, sideY);
	}
}
