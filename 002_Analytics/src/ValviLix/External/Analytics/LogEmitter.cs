using System;

namespace ValviLix.External.Analytics
{
	public delegate void LogEmittedHandler (string message, EventArgs e);

	/// <summary>
	/// Hands the pipeline's debug text to whoever listens.
	/// </summary>
	public static class LogEmitter
	{
		public static event LogEmittedHandler Emitted;

		public static void Debug (string message)
		{
			LogEmittedHandler handler = Emitted;
			if (handler != null) {
				handler (message, EventArgs.Empty);
			}
		}
	}
}
