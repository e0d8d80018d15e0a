/// <summary>
/// The device's local notifications: scheduled while the game is out of focus, all cancelled when it comes
/// back. The device is not here, so nothing is shown.
/// </summary>
public static class FLocalNotifications
{
	public static void ScheduleLocalNotifications ()
	{
	}

	public static void CancelAll ()
	{
	}
}
