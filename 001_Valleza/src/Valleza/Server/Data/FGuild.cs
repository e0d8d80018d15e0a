/*
 * Wraps the server's guild record for the client. The member list and join requests are the
 * wrapper's own lists, built from the record and then edited locally. Building levels and the lost
 * score are read from, and written to, the wrapped record itself. Members are found by account id,
 * and CurrentMember matches the signed-in player's PlayFab id against that list. The guild score
 * is summed from each member's score for the season now running.
 */
using System.Collections.Generic;
using Valleza.Shared.Data;

namespace Valleza.Server.Data
{
    /// <summary>
    /// The player's guild, as the client shows it: its members, the requests to join it and its
    /// buildings' research. CurrentMember is the signed-in player's own entry.
    /// </summary>
    public class FGuild
    {
        protected Guild mGuild;

        public FGuild(Guild guild)
        {
            mGuild = guild;
            Members = new List<FGuildMember>();
            RequestsToJoin = new List<FGuildRequestToJoin>();
            // A null member list from the server gives an empty guild rather than a failure.
            if (guild.Members != null)
            {
                foreach (GuildMember member in guild.Members)
                {
                    Members.Add(new FGuildMember(member));
                }
            }
            // Levels is filled in on the server record itself, so the building-level lookups below
            // need no null check.
            if (mGuild.Levels == null)
                mGuild.Levels = new Dictionary<string, Guild.Level>();
        }

        public List<FGuildMember> Members { get; protected set; }
        public List<FGuildRequestToJoin> RequestsToJoin { get; protected set; }

        public FGuildMember CurrentMember
        {
            get
            {
                // Null when there is no client, no signed-in player, or when that player is not in
                // Members.
                PlayerInfo self = FServer.Client != null ? FServer.Client.CurrentPlayer : null;
                return self == null ? null : GetMember(self.PlayFabId);
            }
        }

        public FGuildMember GetMember(string accountId)
        {
            // Gives the first member with that id, or null.
            return Members.Find(m => m.Player.AccountId == accountId);
        }

        public bool HasMember(FGuildMember member)
        {
            return member != null && GetMember(member.Player.AccountId) != null;
        }

        /// <summary>
        /// The requester joins as a plain member.
        /// </summary>
        public void AddMember(FGuildRequestToJoin request)
        {
            // A player already in the guild is not added twice. The request itself stays in
            // RequestsToJoin until RemoveRequestToJoin is called.
            if (GetMember(request.Player.AccountId) != null)
                return;
            Members.Add(new FGuildMember(new GuildMember()
            {
                Player = new PlayerInfo() { PlayFabId = request.Player.AccountId, Username = request.Player.UserName },
                Role = GuildMemberRole.Member
            }));
        }

        public void RemoveMember(string accountId)
        {
            // Removes every entry with that id, and an unknown id changes nothing.
            Members.RemoveAll(m => m.Player.AccountId == accountId);
        }

        public void UpdateMemberRole(string accountId, GuildMemberRole role)
        {
            FGuildMember member = GetMember(accountId);
            if (member != null)
                member.Role = role;
        }

        public void SetPendingJoins(List<GuildMembershipRequest> requests)
        {
            // The list is replaced, not merged, so a null list leaves no pending requests.
            RequestsToJoin.Clear();
            if (requests == null)
                return;
            foreach (GuildMembershipRequest request in requests)
            {
                RequestsToJoin.Add(new FGuildRequestToJoin(request));
            }
        }

        public void RemoveRequestToJoin(FGuildRequestToJoin request)
        {
            // Requests are matched by RequestID, so a different object for the same request is
            // removed too.
            RequestsToJoin.RemoveAll(r => r.RequestID == request.RequestID);
        }

        public Guild.Level GetBuildingLevelInfo(string levelName)
        {
            Guild.Level level;
            return mGuild.Levels.TryGetValue(levelName, out level) ? level : null;
        }

        public void SetBuildingLevelInfo(string levelName, Guild.Level level)
        {
            // Adds the level, or overwrites the one already under that name.
            mGuild.Levels[levelName] = level;
        }

        /// <summary>
        /// What all members earned in the season running now.
        /// </summary>
        public int GetGuildScore()
        {
            // For example, members with 30 and 12 this season and one with no entry give 42.
            int score = 0;
            foreach (FGuildMember member in Members)
            {
                score += member.GetEarnedGuildScore();
            }
            return score;
        }

        public int GetGuildLostScore()
        {
            return mGuild.LostScore;
        }
    }
}
