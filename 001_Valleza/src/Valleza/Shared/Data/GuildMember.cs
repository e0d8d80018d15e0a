using System.Collections.Generic;

namespace Valleza.Shared.Data
{
    /// <summary>
    /// A player in a guild, with the guild score earned each season and the donations made.
    /// </summary>
    public class GuildMember
    {
        public PlayerInfo Player { get; set; }
        public GuildMemberRole Role { get; set; }
        public Dictionary<string, int> SeasonScores { get; set; }
        public Dictionary<string, int> Donations { get; set; }

        /// <summary>
        /// One rank up; a leader stays leader.
        /// </summary>
        public static GuildMemberRole HigherRole(GuildMemberRole role)
        {
            return role == GuildMemberRole.Leader ? role : role + 1;
        }

        /// <summary>
        /// One rank down; a member stays member.
        /// </summary>
        public static GuildMemberRole LowerRole(GuildMemberRole role)
        {
            return role == GuildMemberRole.Member ? role : role - 1;
        }
    }
}
