/*
 * Wraps PlayFab leaderboard records and shared card and tower data in server-side types.
 * FLeaderboardPlayer builds an FNamedPlayer from a PlayFab entry and exposes that player's id and
 * name through the LeaderboardEntry members. Each FNamedPlayer constructor passes the raw username
 * through FUtil.GetUsernameDisplay before storing it. FTower reads its time rate from
 * FApp.PlayerVariables, scales the time elapsed since SlotTime by that rate, and raises
 * TowerEntryChanged when a hero card is removed.
 */
#define CLIENT
using System;
using Valleza.Shared.Commands;
using Valleza.Shared.Data;
using PlayFab.ClientModels;
using Valleza.Shared;
using Random = UnityEngine.Random;
using Valleza.Shared.Data.Battleground;
using static Valleza.Shared.Data.Player;

namespace Valleza.Server.Data
{
    public class FLeaderboardPlayer : LeaderboardEntry
    {
        public FLeaderboardPlayer(PlayerLeaderboardEntry leaderboardEntry)
        {
            Player = new FNamedPlayer(leaderboardEntry);
            // Rank comes from the PlayFab entry's position and Score from its statistic value, so
            // the wrapper mirrors the leaderboard row as PlayFab returned it.
            Rank = leaderboardEntry.Position;
            Score = leaderboardEntry.StatValue;
        }

        public FNamedPlayer Player { get; set; }
        public long Rank { get; set; }
        public double Score { get; set; }

        /// <summary>
        /// ID and DisplayName read through Player, so they fail if Player has been set to null
        /// after construction.
        /// </summary>
        public string ID => Player.AccountId;
        public string DisplayName => Player.UserName;
    }

    public class FNamedPlayer
    {
        public FNamedPlayer(string accountId, string username)
        {
            AccountId = accountId;
            // The stored name is the display form from FUtil.GetUsernameDisplay, not the raw
            // PlayFab username, so comparing it against raw names may not match.
            UserName = FUtil.GetUsernameDisplay(username);
        }
        
        public FNamedPlayer(PlayerInfo playerInfo)
        {
            AccountId = playerInfo.PlayFabId;
            UserName = FUtil.GetUsernameDisplay(playerInfo.Username);
        }

        public FNamedPlayer(PlayerLeaderboardEntry leaderboardEntry)
        {
            AccountId = leaderboardEntry.PlayFabId;
            UserName = FUtil.GetUsernameDisplay(leaderboardEntry.DisplayName);
        }

        public string AccountId { get; set; }
        public string UserName { get; set; }

        public override string ToString()
        {
            return $"{{{nameof(FNamedPlayer)}: {nameof(AccountId)}: {AccountId}, {nameof(UserName)}: {UserName}}}";
        }
    }

    /// <summary>
    /// The final card type. We can extend if needed.
    /// </summary>
    public class FPlayerCard : Card
    {
        public FPlayerCard()
        {
        }

        public FPlayerCard(Card card)
        {
            XP = card.XP;
            BattlegroundDeployment = card.BattlegroundDeployment;
            BattlegroundX = card.BattlegroundX;
            BattlegroundZ = card.BattlegroundZ;
            GamesUntilRally = card.GamesUntilRally;
        }
        
        /// <summary>
        /// The FCard argument is not read; the result has zero XP, no deployment and zero
        /// coordinates, the same state the parameterless constructor leaves.
        /// </summary>
        public FPlayerCard(FCard card)
        {
            XP = 0;
            BattlegroundDeployment = null;
            BattlegroundX = 0;
            BattlegroundZ = 0;
            GamesUntilRally = 0;
        }
    }

    public class FTower : Tower
    {
        #region Private Properties

        private Action<FTower> mTowerEntryChanged;
        /// <summary>
        /// The initial value of 4 is replaced in both constructors by DefaultTowerRate, so it only
        /// holds if a subclass adds a constructor that skips that assignment.
        /// </summary>
        protected float mRate = 4f;

        #endregion

        #region Events

        public event Action<FTower> TowerEntryChanged
        {
            add { mTowerEntryChanged += value; }
            remove { mTowerEntryChanged -= value; }
        }

        #endregion

        public FTower()
        {
            mRate = FApp.PlayerVariables.DefaultTowerRate;
        }

        public FTower(Tower tower)
        {
            HeroCard = tower.HeroCard;
            SlotTime = tower.SlotTime;
            mRate = FApp.PlayerVariables.DefaultTowerRate;
        }

        /// <summary>
        /// Send back tower time with rate applied
        /// </summary>
        public TimeSpan GetTowerTime()
        {
            // Elapsed real time is multiplied by the rate and truncated to whole seconds; with
            // SlotTime 10 s ago and a rate of 4, the result is 40 s.
            var timeSinceLock = FApp.UtcNow - SlotTime;
            var secondsSince = timeSinceLock.TotalSeconds * mRate;
            return new TimeSpan(0, 0, (int)secondsSince);
        }
        
        /// <summary>
        /// This is used when speeding up a timer. Allows us to see the time saved by speeding up.
        /// </summary>
        public TimeSpan GetPossibleTimeSaved(TimeSpan timeRemaining)
        {
            // Both terms are truncated to whole seconds; with 100 s remaining and a rate of 4, the
            // sped-up time is 25 s, so 75 s is reported as saved.
            var timeSaved = (int)timeRemaining.TotalSeconds - (int)((float)timeRemaining.TotalSeconds / mRate);
            return new TimeSpan(0, 0, timeSaved);
        }
        
        public void ClearTower()
        {
            // The event fires only when a hero card was present, so clearing an already empty
            // tower notifies no one.
            if (HeroCard != null)
            {
                HeroCard = null;
                mTowerEntryChanged?.Invoke(this);
            }
        }
    }
}
