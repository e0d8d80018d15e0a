/*
 * Starts every child action together, then updates each running one every frame and drops those
 * that report done. The whole is done once none remain, so with no children it ends on its first
 * update.
 */
using System.Collections.Generic;

/// <summary>
/// Runs its actions side by side; done when all are.
/// </summary>
public class FNodeActionSpawn : FNodeAction
{
	protected List<FNodeAction> mActions = new List<FNodeAction>();
	protected List<FNodeAction> mRunning = new List<FNodeAction>();

	public FNodeActionSpawn(params FNodeAction[] actions)
	{
		mActions.AddRange(actions);
	}

	public override void Start(FNode node)
	{
		base.Start(node);
		mRunning.Clear();
		for(int i = 0; i < mActions.Count; i++)
		{
			mActions[i].Start(node);
			mRunning.Add(mActions[i]);
		}
	}

	public override bool Update(float deltaTime)
	{
		// Removing finished actions stops them from being updated again while slower ones run on.
		mRunning.RemoveAll(action => action.Update(deltaTime));
		return mRunning.Count == 0;
	}
}
