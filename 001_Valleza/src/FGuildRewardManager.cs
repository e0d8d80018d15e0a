using System;
using Valleza.Shared.Data;

/// <summary>
/// Keeps the guild season the server reports, which the season's scores and rewards are counted in.
/// </summary>
public class FGuildRewardManager
{
	public void Init (DateTime seasonStartDate, int seasonLengthMinutes)
	{
		Guild.SeasonStartDate = seasonStartDate;
		Guild.SeasonLengthMinutes = seasonLengthMinutes;
	}
}
