/// <summary>
/// The device's local notifications: scheduled while the game is out of focus, all cancelled when it comes
/// back.
/// </summary>
public static class FLocalNotifications
{
	static bool mScheduled;

	public static bool Scheduled
	{
		get { return mScheduled; }
	}

	public static void ScheduleLocalNotifications ()
	{
		mScheduled = true;
	}

	public static void CancelAll ()
	{
		mScheduled = false;
	}
}
