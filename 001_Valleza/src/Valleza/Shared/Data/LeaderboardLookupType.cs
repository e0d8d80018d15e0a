/*
 * Two ways to look up a leaderboard: Top is 0, AroundGuild 1.
 */
namespace Valleza.Shared.Data
{
    public enum LeaderboardLookupType
    {
        Top,
        AroundGuild
    }
}
