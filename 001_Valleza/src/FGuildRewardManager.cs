using System;
using Valleza.Shared.Data;

/// <summary>
/// Keeps the guild season the server reports, which the season's scores and rewards are counted in.
/// </summary>
public class FGuildRewardManager
{
	public DateTime SeasonStartDate { get { return Guild.SeasonStartDate; } }

	public int SeasonLengthMinutes { get { return Guild.SeasonLengthMinutes; } }

	public void Init (DateTime seasonStartDate, int seasonLengthMinutes)
	{
		Guild.SeasonStartDate = seasonStartDate;
		Guild.SeasonLengthMinutes = seasonLengthMinutes;
	}
}
