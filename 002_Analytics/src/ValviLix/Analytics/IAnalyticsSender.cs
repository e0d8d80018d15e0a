namespace ValviLix.Analytics
{
	/// <summary>
	/// Sends one record to a back end, and tells its dispatcher how it went.
	/// </summary>
	public interface IAnalyticsSender
	{
		void Send (IAnalyticsRecord record);
	}
}
