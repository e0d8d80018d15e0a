using System;

/// <summary>
/// Calls a method: at once, or with waitForNextFrame on the frame after the action begins, so
/// what came before it in a sequence has been drawn.
/// </summary>
public class FNodeActionCallMethod : FNodeAction
{
	protected Action mMethod;
	protected bool mWaitForNextFrame;
	protected bool mWaited;

	public FNodeActionCallMethod(Action method, bool waitForNextFrame)
	{
		mMethod = method;
		mWaitForNextFrame = waitForNextFrame;
	}

	public override void Start(FNode node)
	{
		base.Start(node);
		mWaited = false;
	}

	public override bool Update(float deltaTime)
	{
		if(mWaitForNextFrame && !mWaited)
		{
			mWaited = true;
			return false;
		}
		mMethod();
		return true;
	}
}
