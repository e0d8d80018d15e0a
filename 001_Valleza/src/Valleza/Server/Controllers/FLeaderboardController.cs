using System;
using Valleza.Shared;
using Valleza.Shared.Commands;
using System.Collections.Generic;
using Valleza.Shared.Data;
using Valleza.Server.Data;
using PlayFab;
using PlayFab.ClientModels;

namespace Valleza.Server.Controllers
{
    /// <summary>
    /// The leaderboard controller.
    /// </summary>
    public class FLeaderboardController : FServerControllerBase
    {
        /// <summary>
        /// The guild leaderboards.
        /// </summary>
        public Dictionary<LeaderboardLookupType, List<LeaderboardEntry>> GuildLeaderboards = new Dictionary<LeaderboardLookupType, List<LeaderboardEntry>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FLeaderboardController"/> class.
        /// </summary>
        /// <param name="client">The client.</param>
        public FLeaderboardController(VallezaClient client) : base(client)
        {

        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {

        }

        /// <summary>
        /// Get aggregate entries.
        /// </summary>
        /// <param name="aggregateName">The aggregate name.</param>
        /// <param name="callback">The callback.</param>
        public void GetAggregateLevelEntries( string aggregateName, Action<List<LeaderboardEntry>> callback )
        {
            GetEntries( GetAggregateLeaderboardName( aggregateName ), callback );
        }

        /// <summary>
        /// Get aggregate leaderboard name.
        /// </summary>
        /// <param name="aggregateName">The aggregate name.</param>
        /// <returns>The aggregate leaderboard name.</returns>
        public string GetAggregateLeaderboardName( string aggregateName )
        {
            // The aggregate name is used unchanged as the statistic name.
            return aggregateName;
        }

        /// <summary>
        /// Refreshes the guild leaderboards.
        /// </summary>
        /// <param name="lookupTypes">The lookup types.</param>
        /// <param name="guildID">The guild ID.</param>
        /// <param name="callback">The callback.</param>
        public void RefreshGuildLeaderboards( List<LeaderboardLookupType> lookupTypes, string guildID = null, Action<bool> callback = null )
        {
            var command = new GuildGetLeaderboardCommand();
            command.LookupTypes = lookupTypes;
            command.GuildID = guildID;

            command.OnExecute( ( CommandResult commandResult, Validity validity, string details ) =>
            {
                // A success whose result is not a GuildGetLeaderboardCommandResult still reports
                // true without touching the cache.
                if ( validity.IsSuccess )
                {
                    var result = commandResult as GuildGetLeaderboardCommandResult;
                    if ( result != null )
                    {
                        for ( int i = 0; i < result.Leaderboards.Count; i++ )
                        {
                            // Entries are stored per key, so a refresh replaces only the lookup
                            // types returned and leaves other cached boards in place; a repeated
                            // key in one result keeps the last list.
                            GuildLeaderboards[result.Leaderboards[i].Key] = result.Leaderboards[i].Value;
                        }
                    }
                }

                // The callback runs on failure too, with false, and the cache is left unchanged
                // then.
                if ( callback != null )
                {
                    callback( validity.IsSuccess );
                }
            } );

            Client.Call( command );
        }

        /// <summary>
        /// Gets the entries.
        /// </summary>
        /// <param name="leaderboard">The leaderboard.</param>
        /// <param name="callback">The callback.</param>
        protected void GetEntries( string leaderboard, Action<List<LeaderboardEntry>> callback )
        {
            // With no established server connection the service is not called and the callback
            // gets an empty list at once, so callers never wait on an offline request.
            if ( !FServer.HaveEstablished )
            {
                callback( new List<LeaderboardEntry>() );
                return;
            }

            var countAround = 10;
            // The request asks for twice the count around the player, so with 10 around up to 20
            // entries are returned in total.
            var maxResults = countAround * 2;

            var request = new GetLeaderboardAroundCurrentUserRequest();
            request.MaxResultsCount = maxResults;
            request.StatisticName = leaderboard;

            PlayFabClientAPI.GetLeaderboardAroundCurrentUser(
                request,
                result =>
            {
                var leaderboardPlayers = new List<LeaderboardEntry>();

                result.Leaderboard.ForEach( entry =>
                {
                    // Each service entry is wrapped as an FLeaderboardPlayer so player and guild
                    // boards share the LeaderboardEntry type.
                    leaderboardPlayers.Add( new FLeaderboardPlayer( entry ) );
                } );

                callback.Invoke( leaderboardPlayers );
            },
                error =>
            {
                // Any service error is reported as an empty list rather than an error, so callers
                // cannot tell a failure from an empty board.
                callback( new List<LeaderboardEntry>() );
            }
            );
        }
    }
}
