using System.Collections.Generic;

/// <summary>
/// Runs its actions one after another.
/// </summary>
public class FNodeActionSequence : FNodeAction
{
	protected List<FNodeAction> mActions = new List<FNodeAction>();
	protected int mCurrent;

	public FNodeActionSequence(params FNodeAction[] actions)
	{
		mActions.AddRange(actions);
	}

	public void AddAction(FNodeAction action)
	{
		mActions.Add(action);
	}

	public override void Start(FNode node)
	{
		base.Start(node);
		mCurrent = 0;
		if(mActions.Count > 0) mActions[0].Start(node);
	}

	/// <summary>An action that ends within a frame lets the next one start in the same frame.</summary>
	public override bool Update(float deltaTime)
	{
		while(mCurrent < mActions.Count)
		{
			if(!mActions[mCurrent].Update(deltaTime)) return false;
			mCurrent++;
			if(mCurrent < mActions.Count) mActions[mCurrent].Start(mNode);
			deltaTime = 0;
		}
		return true;
	}
}
