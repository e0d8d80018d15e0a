using System;
using System.Collections.Generic;

namespace Valleza.Shared.Data
{
    /// <summary>
    /// The card this player offers other players as a helper, and what its uses earned.
    /// </summary>
    public class Ambassador
    {
        public OfferedCard CurrentOfferedCard { get; set; }
        public List<PendingReward> PendingRewards { get; set; }
        public List<DateTime> PastUsesUtc { get; set; }

        /// <summary>
        /// A copy whose lists can change without changing this one's.
        /// </summary>
        public object Clone()
        {
            Ambassador clone = (Ambassador)MemberwiseClone();
            clone.PendingRewards = PendingRewards == null ? null : new List<PendingReward>(PendingRewards);
            clone.PastUsesUtc = PastUsesUtc == null ? null : new List<DateTime>(PastUsesUtc);
            return clone;
        }

        public class OfferedCard
        {
            public string CardName { get; set; }
            public int XP { get; set; }
            public DateTime SetDateTimeUtc { get; set; }
        }

        /// <summary>
        /// What another player's use of the offered card earned. Two are equal when they tell of
        /// the same use.
        /// </summary>
        public class PendingReward
        {
            public string UserName { get; set; }
            public string CardName { get; set; }
            public DateTime UsedUtc { get; set; }

            public override bool Equals(object obj)
            {
                PendingReward other = obj as PendingReward;
                return other != null && other.UserName == UserName && other.CardName == CardName && other.UsedUtc == UsedUtc;
            }

            public override int GetHashCode()
            {
                return UsedUtc.GetHashCode();
            }
        }
    }
}
