/// <summary>
/// Something a node does over frames once added with FNode.AddAction.
/// </summary>
public abstract class FNodeAction
{
	protected FNode mNode;

	/// <summary>Begins (or begins again) on the node.</summary>
	public virtual void Start(FNode node)
	{
		mNode = node;
	}

	/// <summary>Moves on by deltaTime; true once done.</summary>
	public abstract bool Update(float deltaTime);
}
