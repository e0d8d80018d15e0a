/*
 * One method that takes a single analytics record to log.
 */
namespace ValviLix.Analytics
{
	public interface IAnalyticsLogger
	{
		void Log (IAnalyticsRecord record);
	}
}
