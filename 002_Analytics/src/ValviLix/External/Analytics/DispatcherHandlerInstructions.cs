namespace ValviLix.External.Analytics
{
	/// <summary>
	/// What a sender tells its dispatcher once a send is over.
	/// </summary>
	public enum DispatcherHandlerInstructions
	{
		Dequeue,
		Retry
	}
}
