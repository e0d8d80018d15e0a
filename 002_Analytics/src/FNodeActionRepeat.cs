/// <summary>
/// Runs an action a number of times; a count below zero repeats it for as long as the node runs it.
/// </summary>
public class FNodeActionRepeat : FNodeAction
{
	protected int mCount;
	protected int mDone;
	protected FNodeAction mAction;

	public FNodeActionRepeat(int count, FNodeAction action)
	{
		mCount = count;
		mAction = action;
	}

	public override void Start(FNode node)
	{
		base.Start(node);
		mDone = 0;
		mAction.Start(node);
	}

	public override bool Update(float deltaTime)
	{
		if(!mAction.Update(deltaTime)) return false;
		mDone++;
		if(mCount >= 0 && mDone >= mCount) return true;
		mAction.Start(mNode);
		return false;
	}
}
