namespace Valleza.Shared.Data
{
    /// <summary>
    /// A row of a player or guild leaderboard.
    /// </summary>
    public interface LeaderboardEntry
    {
    }
}
