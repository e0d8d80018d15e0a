namespace Valleza.Shared.Data
{
    /// <summary>
    /// The reward of a finished guild season, waiting for the player to claim it.
    /// </summary>
    public class GuildReward
    {
        public bool Claimed { get; set; }
    }
}
