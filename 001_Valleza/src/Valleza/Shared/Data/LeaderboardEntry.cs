namespace Valleza.Shared.Data
{
    /// <summary>
    /// A row of a player or guild leaderboard.
    /// </summary>
    public interface LeaderboardEntry
    {
        string ID { get; }
        string DisplayName { get; }
        long Rank { get; }
        double Score { get; }
    }
}
