using DeltaDNA;
using Valleza.Server;

/// <summary>
/// Starts DeltaDNA's telemetry for the signed-in player, once a session is made.
/// </summary>
public static class FTelemetryDdnaInitializer
{
	public static void Init ()
	{
		DDNA.Instance.StartSDK (FServer.Client.CurrentPlayer.PlayFabId);
	}
}
