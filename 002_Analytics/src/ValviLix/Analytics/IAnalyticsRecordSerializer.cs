namespace ValviLix.Analytics
{
	public interface IAnalyticsRecordSerializer
	{
		string Serialize (IAnalyticsRecord record);

		/// <summary>The record, or null when the text is not one.</summary>
		IAnalyticsRecord Deserialize (string recordString);
	}
}
