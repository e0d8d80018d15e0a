/*
 * Keeps one guild member's name, role, per-season scores and running donation totals. The server's
 * dictionaries are copied, so local changes do not touch the server record. The Can methods
 * compare roles by their enum order, a higher value being the higher rank.
 */
using System.Collections.Generic;
using Valleza.Shared.Data;

namespace Valleza.Server.Data
{
    /// <summary>
    /// A member of the player's guild, as the client shows it. A member may act only on members
    /// of a lower rank; only the leader may promote to leader.
    /// </summary>
    public class FGuildMember
    {
        protected Dictionary<string, int> mSeasonScores;
        protected Dictionary<string, int> mDonations;

        public FGuildMember(GuildMember member)
        {
            Player = new FNamedPlayer(member.Player);
            Role = member.Role;
            // Copies are taken, and a null dictionary becomes an empty one, so the methods below
            // never see null.
            mSeasonScores = member.SeasonScores != null ? new Dictionary<string, int>(member.SeasonScores) : new Dictionary<string, int>();
            mDonations = member.Donations != null ? new Dictionary<string, int>(member.Donations) : new Dictionary<string, int>();
        }

        public FNamedPlayer Player { get; protected set; }
        public GuildMemberRole Role { get; set; }

        public void UpdateUsername(string username)
        {
            Player.UserName = FUtil.GetUsernameDisplay(username);
        }

        public void SetEarnedGuildScore(string seasonId, int score)
        {
            // Overwrites the season's score rather than adding to it.
            mSeasonScores[seasonId] = score;
        }

        /// <summary>
        /// The score earned in the season running now.
        /// </summary>
        public int GetEarnedGuildScore()
        {
            int score;
            // A season with no entry counts as zero.
            return mSeasonScores.TryGetValue(Guild.GetSeasonID(), out score) ? score : 0;
        }

        public void SetEarnedDonations(string resourceName, int amount)
        {
            int donated;
            // An absent resource leaves donated at 0. The first donation of 5 stores 5, and a
            // second of 3 stores 8.
            mDonations.TryGetValue(resourceName, out donated);
            mDonations[resourceName] = donated + amount;
        }

        public bool CanKick(FGuildMember other)
        {
            // Nobody can kick themselves, and a strictly higher role is needed, so members of
            // equal rank cannot kick each other.
            return other != null && other != this && Role > other.Role;
        }

        public bool CanPromote(FGuildMember other)
        {
            // A leader may promote anyone who is not already a leader. Any other member may
            // promote only when their role is above what GuildMember.HigherRole gives for the
            // other's role.
            return other != null && other != this && other.Role != GuildMemberRole.Leader && (Role == GuildMemberRole.Leader || Role > GuildMember.HigherRole(other.Role));
        }

        public bool CanDemote(FGuildMember other)
        {
            // A plain member cannot be demoted further.
            return other != null && other != this && other.Role != GuildMemberRole.Member && Role > other.Role;
        }
    }
}
