using System.Collections.Generic;

/// <summary>
/// One event of the objective history: its kind, its title and a line for each detail.
/// </summary>
public class FObjectiveEventDetailsData
{
	public enum EventTypes
	{
		Objective, Alert
	}

	public EventTypes EventType { get; private set; }

	public string ObjectiveTitle { get; private set; }

	public List<string> ObjectiveDetails { get; private set; }
}
