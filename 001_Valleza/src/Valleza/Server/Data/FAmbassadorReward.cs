/*
 * Turns a pending ambassador reward from the server into the client's form. Its setters are
 * protected, so outside code fills it only through CreateFromPending.
 */
using System;
using Valleza.Shared.Data;

namespace Valleza.Server.Data
{
    /// <summary>
    /// A reward the offered card earned when another player used it.
    /// </summary>
    public class FAmbassadorReward
    {
        public string UserName { get; protected set; }
        public string CardName { get; protected set; }
        public DateTime UsedUtc { get; protected set; }

        public static FAmbassadorReward CreateFromPending(Ambassador.PendingReward reward)
        {
            // The name passes through FUtil.GetUsernameDisplay, and the use time is turned to UTC.
            // A time already in UTC stays as it is, while one of unspecified kind is treated as
            // local.
            return new FAmbassadorReward()
            {
                UserName = FUtil.GetUsernameDisplay(reward.UserName),
                CardName = reward.CardName,
                UsedUtc = reward.UsedUtc.ToUniversalTime()
            };
        }
    }
}
