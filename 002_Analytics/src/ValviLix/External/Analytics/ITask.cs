namespace ValviLix.External.Analytics
{
	/// <summary>
	/// Work that a Scheduler runs.
	/// </summary>
	public interface ITask
	{
		void Run ();
	}
}
