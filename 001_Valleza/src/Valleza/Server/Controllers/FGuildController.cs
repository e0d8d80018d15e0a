/*
 * Keeps the client's copy of the player's guild in mGuild and sends guild commands to the server,
 * registering each reply handler with OnExecute before passing the command to Client.Call. Guild
 * state arrives from create, leave and refresh results and from the player context, and all of it
 * goes through ApplyGuildData, which rebuilds the FGuild and raises GuildJoined or GuildLeft.
 * Kick, promote, demote and join-request rejection change local state and raise events before the
 * server answers; accepting a request waits for success. Research, dock-load and potion commands
 * set lockout timers or level state at once and restart the game as out of sync when the server
 * refuses them. PendingGuildName tracks an outstanding application to join a guild.
 */
using System;
using System.Collections.Generic;
using Valleza.Server.Data;
using Valleza.Shared.Commands;
using Valleza.Shared.Data;

namespace Valleza.Server.Controllers
{
    public class FGuildController : FServerControllerBase
    {
        /// <summary>
        /// Null while the player has no guild; ApplyGuildData replaces it as a whole, and Reset and
        /// ClearCurrent set it back to null.
        /// </summary>
        protected FGuild mGuild = null;

        /// <summary>
        /// Reset runs from the constructor, so the display-name handler is subscribed as soon as
        /// the controller exists.
        /// </summary>
        public FGuildController(VallezaClient client) : base(client) { Reset(); }

        /// <summary>
        /// Member and request events can fire before the server confirms a change, as in KickMember
        /// and RejectJoinRequest, so handlers see the optimistic state.
        /// </summary>
        public event Action<FGuildRequestToJoin> RequestToJoinAdded;
        public event Action<FGuildRequestToJoin> RequestToJoinRemoved;
        public event Action<FGuildMember> MemberRemoved;
        public event Action<FGuildMember> MemberAdded;
        public event Action<FGuildMember> MemberUpdated;
        public event Action<FGuild> GuildJoined;
        public event Action<FGuild> GuildLeft;

        public bool HaveGuild { get { return mGuild != null; } }
        public FGuild CurrentGuild { get { return mGuild; } }
        /// <summary>
        /// A pending request counts only while no guild is held, so once a guild is installed a
        /// leftover PendingGuildName no longer reports as pending, even though nothing clears it.
        /// </summary>
        public bool HavePendingJoinRequest { get { return !HaveGuild && FUtil.Valid(PendingGuildName); } }
        public string PendingGuildName { get; set; }

        public override void Reset()
        {
            mGuild = null;
            // Removing the handler before adding it keeps repeated Reset calls from stacking
            // duplicate subscriptions.
            FServer.Auth.DisplayNameChanged -= OnDisplayNameChanged;
            FServer.Auth.DisplayNameChanged += OnDisplayNameChanged;
        }

        public void Create(string name, string description, int gemCost, Action<Validity> callback)
        {
            // With no established connection the callback receives null instead of a Validity, so
            // callers must handle a null argument.
            if (!FServer.HaveEstablished)
            {
                callback?.Invoke(null); return;
            }

            var  cmd = new GuildCreateCommand()
            {
                GuildName = name,
                GemCost = gemCost,
            };
            // On success the result is read as GuildCreateCommandResult and installed through
            // ApplyGuildData, which raises GuildJoined before the callback runs.
            cmd.OnExecute((commandResult, validity, details) =>
            {
                if (validity.IsSuccess)
                {
                    GuildCreateCommandResult gcResult = commandResult as GuildCreateCommandResult;
                    ApplyGuildData(gcResult.Guild, gcResult.Roster);
                    callback?.Invoke(validity);
                }
                else
                {
                    callback?.Invoke(validity);
                }
            });

            // The handler is registered first, so the reply can be routed to it once the command
            // is sent.
            Client.Call(cmd);
        }

        public void Find(string searchName, Action <List<LeaderboardEntry>> callback)
        {
            // Without a connection the callback gets an empty list, while a failed command gives
            // it null, so callers see the two outcomes differently.
            if (!FServer.HaveEstablished)
            {
                callback?.Invoke(new List<LeaderboardEntry>());
                return;
            }

            var cmd = new GuildFindCommand()
            {
                GuildName = searchName,
            };
            cmd.OnExecute((commandResult, validity, details) =>
            {
                if (validity.IsSuccess)
                {
                    GuildFindCommandResult gcResult = commandResult as GuildFindCommandResult;
                    callback(gcResult.Guilds);
                }
                else
                {
                    callback?.Invoke(null);
                }
            });

            Client.Call(cmd);
        }

        public void GetRecommended(Action<List<LeaderboardEntry>> callback)
        {
            if (!FServer.HaveEstablished)
            {
                callback?.Invoke(new List<LeaderboardEntry>());
                return;
            }

            var cmd = new GuildRecommendCommand();
            cmd.OnExecute((commandResult, validity, details) =>
            {
                if (validity.IsSuccess)
                {
                    // The recommendation reply is read as the same GuildFindCommandResult type
                    // that Find uses, so both callbacks receive the same list shape.
                    GuildFindCommandResult gcResult = commandResult as GuildFindCommandResult;
                    callback(gcResult.Guilds);
                }
                else
                {
                    callback?.Invoke(null);
                }
            });

            Client.Call(cmd);
        }

        public void SendApplication(string guildId, string guildName, Action<string> callback = null)
        {
            if (!FServer.HaveEstablished)
            {
                callback?.Invoke(null); return;
            }

            // Set before the call so HavePendingJoinRequest already reads true while the reply is
            // awaited; a failure clears it again.
            PendingGuildName = guildName;

            var  cmd = new GuildJoinCommand()
            {
                GuildID = guildId,
                CancelRequest = false,
            };
            cmd.OnExecute((commandResult, validity, details) =>
            {
                if (validity.IsSuccess)
                {
                    // Success passes null, and failure passes the server's reason string, so a
                    // null argument means success or no connection.
                    callback?.Invoke(null);
                }
                else
                {
                    PendingGuildName = null;
                    callback?.Invoke(validity.Reason);
                }
            });

            Client.Call(cmd);
        }

        public void WithdrawApplication(Action<string> callback = null)
        {
            if (!FServer.HaveEstablished)
            {
                callback?.Invoke(null); return;
            }

            // The name is cleared straight away and put back only if the server refuses the
            // cancel, mirroring SendApplication.
            var oldPendingName = PendingGuildName;
            PendingGuildName = null;
            var cmd = new GuildJoinCommand()
            {
                CancelRequest = true,
            };
            cmd.OnExecute((commandResult, validity, details) =>
            {
                if (validity.IsSuccess)
                {
                    callback?.Invoke(null);
                }
                else
                {
                    PendingGuildName = oldPendingName;
                    callback?.Invoke(validity.Reason);
                }
            });

            Client.Call(cmd);
        }

        public void AcceptJoinRequest(FGuildRequestToJoin request, Action<bool> callback = null)
        {
            var cmd = new GuildHandleRequestCommand()
            {
                RequestID = request.RequestID,
                Accept = true,
            };
            cmd.OnExecute((commandResult, validity, details) =>
           {
               // Local state changes only after success: the request becomes a roster member,
               // leaves the pending list, and RequestToJoinRemoved fires.
               if (validity.IsSuccess)
               {
                   CurrentGuild.AddMember(request);
                   CurrentGuild.RemoveRequestToJoin(request);
                   RequestToJoinRemoved?.Invoke(request);
               }
               callback?.Invoke(validity.IsSuccess);
           });

            Client.Call(cmd);
        }

        public void RejectJoinRequest(FGuildRequestToJoin request, Action<bool> callback = null)
        {
            var cmd = new GuildHandleRequestCommand()
            {
                RequestID = request.RequestID,
                Accept = false,
            };

            // The request is dropped locally and the event raised before the command is sent, so
            // whatever the server answers, the request stays gone from the local list.
            CurrentGuild.RemoveRequestToJoin(request);
            RequestToJoinRemoved?.Invoke(request);

            cmd.OnExecute((commandResult, validity, details) =>
            {
                // don't actually check the result - let the request go through
                callback?.Invoke(validity.IsSuccess);
            });

            Client.Call(cmd);
        }

        public void KickMember(FGuildMember member, Action<bool> callback = null)
        {
            // Sends nothing and reports false unless the player holds a guild, the target is on
            // its roster, and the current member's CanKick allows it.
            if (HaveGuild && CurrentGuild.HasMember(member) && CurrentGuild.CurrentMember.CanKick(member))
            {
                var cmd = new GuildEditMemberCommand()
                {
                    Op = GuildEditOperation.Kick,
                    MemberID = member.Player.AccountId,
                };

                // The member leaves the local roster and MemberRemoved fires before the server
                // answers; a failure reaches only the callback and the removal is not undone.
                CurrentGuild.RemoveMember(member.Player.AccountId);
                MemberRemoved?.Invoke(member);

                cmd.OnExecute((commandResult, validity, details) =>
               {
                   callback?.Invoke(validity.IsSuccess);
               });

                Client.Call(cmd);
            }
            else
            {
                callback?.Invoke(false);
            }
        }

        public void PromoteMember(FGuildMember member, Action<bool> callback = null)
        {
            if (HaveGuild && CurrentGuild.HasMember(member) && CurrentGuild.CurrentMember.CanPromote(member))
            {
                var cmd = new GuildEditMemberCommand()
                {
                    Op = GuildEditOperation.Promote,
                    MemberID = member.Player.AccountId,
                };

                // The role moves up one step through HigherRole and is applied locally before the
                // reply, with MemberUpdated raised for the target.
                CurrentGuild.UpdateMemberRole(member.Player.AccountId, GuildMember.HigherRole(member.Role));
                MemberUpdated?.Invoke(member);

                // if promoting someone to leader, we need to downgrade our self.
                if (member.Role == GuildMemberRole.Leader && CurrentGuild.CurrentMember.Role == GuildMemberRole.Leader)
                {
                    CurrentGuild.UpdateMemberRole(CurrentGuild.CurrentMember.Player.AccountId, GuildMember.LowerRole(CurrentGuild.CurrentMember.Role));
                    // This second MemberUpdated reports the current member's own lowered role,
                    // while only the one Promote command goes to the server.
                    MemberUpdated?.Invoke(CurrentGuild.CurrentMember);
                }

                cmd.OnExecute((commandResult, validity, details) =>
                {
                    callback?.Invoke(validity.IsSuccess);
                });

                Client.Call(cmd);
            }
            else
            {
                callback?.Invoke(false);
            }
        }

        public void DemoteMember(FGuildMember member, Action<bool> callback = null)
        {
            if (HaveGuild && CurrentGuild.HasMember(member) && CurrentGuild.CurrentMember.CanDemote(member))
            {
                var cmd = new GuildEditMemberCommand()
                {
                    Op = GuildEditOperation.Demote,
                    MemberID = member.Player.AccountId,
                };

                // Same optimistic pattern as PromoteMember but one step down through LowerRole; a
                // server failure is reported as false and the local role is not restored.
                CurrentGuild.UpdateMemberRole(member.Player.AccountId, GuildMember.LowerRole(member.Role));
                MemberUpdated?.Invoke(member);

                cmd.OnExecute((commandResult, validity, details) =>
                {
                    if (validity.IsSuccess)
                    {
                        callback?.Invoke(true);
                    }
                    else
                    {
                        callback?.Invoke(false);
                    }
                });

                Client.Call(cmd);
            }
            else
            {
                callback?.Invoke(false);
            }
        }

        public void Leave(Action<string> callback = null)
        {
            if (!FServer.HaveEstablished)
            {
                callback?.Invoke(null); return;
            }

            var cmd = new GuildLeaveCommand();
            cmd.OnExecute((commandResult, validity, details) =>
            {
                if (validity.IsSuccess)
                {
                    // Passing null guild data clears mGuild and raises GuildLeft before the
                    // callback runs.
                    ApplyGuildData(null, null);
                    callback?.Invoke(null);
                }
                else
                {
                    callback?.Invoke(validity.Reason);
                }
            });

            Client.Call(cmd);
        }

        public override void OnContextReceived(PlayerContext context)
        {
            if (context == null) return;

            // A context with no guild changes local state only when the player has a pending
            // request ID and a valid name; in that case the name is recorded and ApplyGuildData
            // with a null guild clears any held guild, otherwise the method returns and mGuild is
            // left as it was.
            if (context.Guild == null)
            {
                if (context.Player != null && context.Player.PendingGuildRequestID != null && FUtil.Valid(context.Player.PendingGuildName))
                {
                    PendingGuildName = context.Player.PendingGuildName;
                }
                else
                    return;
            }

            ApplyGuildData(context.Guild, context.GuildRoster, context.GuildRequests);
        }

        /// <summary>
        /// Keeps the player's own roster entry in step with display-name changes from Auth; does
        /// nothing while there is no guild or current member.
        /// </summary>
        public void OnDisplayNameChanged(string displayName)
        {
            if (CurrentGuild != null && CurrentGuild.CurrentMember != null)
            {
                CurrentGuild.CurrentMember.UpdateUsername(displayName);
            }
        }

        public void Refresh(Action<string> callback = null) { UpdateGuildData(callback); }

        protected void UpdateGuildData(Action<string> callback = null)
        {
            var cmd = new GuildRefreshCommand();
            cmd.OnExecute((commandResult, validity, details) =>
            {
                // On success the guild, roster and pending requests from the result replace local
                // state through ApplyGuildData; on failure the reason goes to the callback and
                // local state stays as it was.
                if (validity.IsSuccess)
                {
                    var refreshResult = commandResult as GuildRefreshResult;
                    ApplyGuildData(refreshResult.Guild, refreshResult.Roster, refreshResult.Requests);
                    callback?.Invoke(null);
                }
                else
                {
                    callback?.Invoke(validity.Reason);
                }
            });

            Client.Call(cmd);
        }

        protected void ApplyGuildData(Guild guildInfo, List<GuildMember> roster, List<GuildMembershipRequest> joinRequests = null)
        {
            FGuild newGuild = null;

            if (guildInfo != null)
            {
                // The roster is attached to the server Guild object before the FGuild wrapper is
                // built from it.
                guildInfo.Members = roster;
                foreach (var level in guildInfo.Levels)
                {
                    // Upgrade expirations are converted to UTC so they compare with FApp.UtcNow,
                    // as used in ActivatePotion; entries equal to DateTime.MinValue are left as
                    // they are.
                    if (level.Value != null && level.Value.ActiveUpgradeExpiration != DateTime.MinValue)
                        level.Value.ActiveUpgradeExpiration = level.Value.ActiveUpgradeExpiration.ToUniversalTime();
                }

                newGuild = new FGuild(guildInfo);
            }

            // if we had a guild, and now we dont, clear our current guild to indicate we left
            if (newGuild == null && mGuild != null)
            {
                var removed = CurrentGuild;
                // The guild is cleared before GuildLeft fires, so handlers already see no guild;
                // the removed instance is kept in a local variable to pass to them.
                ClearCurrent();
                if (GuildLeft != null && removed != null)
                    GuildLeft.Invoke(removed);
            }
            else if (newGuild != null)
            {
                // Create passes no join requests, so SetPendingJoins receives null on that path.
                newGuild.SetPendingJoins(joinRequests);
                // GuildJoined fires for every non-null guild, including a refresh of the same
                // guild, and it fires before mGuild is assigned, so handlers reading CurrentGuild
                // still see the previous instance.
                if (GuildJoined != null)
                    GuildJoined.Invoke(newGuild);
            }

            mGuild = newGuild;
        }

        protected void ClearCurrent()
        {
            mGuild = null;
        }

        public override void OnDeltaReceived(PlayerDelta delta, Command command)
        {
            base.OnDeltaReceived(delta, command);

            // Each season score in the delta is copied onto the player's own member entry; the
            // delta is ignored while there is no guild or no current member.
            if (delta.NewSeasonScores != null && CurrentGuild != null) {
                FGuildMember myself = CurrentGuild.CurrentMember;
                if (myself != null) {
                    foreach (var kvp in delta.NewSeasonScores) {
                        myself.SetEarnedGuildScore (kvp.Key, kvp.Value);
                    }
                }
            }
        }

        public void ResetResearchTimer(string levelName, int gemAllowance, Action<Guild.Level> callback = null)
        {
            var cmd = new GuildResetResearchTimerCommand()
            {
                LevelName = levelName,
                GemAllowance = gemAllowance,
            };
            cmd.OnExecute((commandResult, validity, details) =>
            {
                if (validity.IsSuccess)
                {
                    GuildResetResearchTimerResult gcResult = commandResult as GuildResetResearchTimerResult;
                    // Success clears this level's donation lockout by setting its timer to
                    // DateTime.MinValue; on failure the callback is never called because the game
                    // restarts.
                    FApp.PlayerData.GuildDonationTimers[levelName] = DateTime.MinValue;
                    callback?.Invoke(gcResult.NewLevelState);
                }
                else
                {
                    FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
                }
            });

            Client.Call(cmd);
        }

        public void ContributeToResearch(string levelName, string researchName, string resourceName, string recipeName, int amount, int gems, Action<Guild.Level> callback = null)
        {
            var cmd = new GuildContributeToResearchCommand()
            {
                LevelName = levelName,
                ResearchName = researchName,
                ResourceName = resourceName,
                RecipeName = recipeName,
                Amount = amount,
                GemAllowance = gems,
            };
            if (FServer.Guild.CurrentGuild != null)
            {
                var myMember = FServer.Guild.CurrentGuild.CurrentMember;
                if (myMember != null) {
                    // The player's donation is credited locally before the server replies, using
                    // the requested amount rather than the amount actually spent.
                    myMember.SetEarnedDonations(resourceName, amount);
                }
            }

            // regardless of the result, apply the donation lockout lest a player be left with 0 resources
            FApp.PlayerData.GuildDonationTimers[levelName] = FApp.UtcNow.AddSeconds(FApp.PlayerVariables.GuildDonationLockoutSeconds);

            cmd.OnExecute((commandResult, validity, details) =>
            {
                if (validity.IsSuccess)
                {
                    GuildContributeToResearchResult gcResult = commandResult as GuildContributeToResearchResult;
                    FMatchLootCollection refund = new FMatchLootCollection();
                    // Any shortfall is refunded, e.g. amount 10 with ActualSpend 7 returns 3; when
                    // resourceName is "Inventory" the refund is counted in recipe items instead of
                    // a resource.
                    if (gcResult.ActualSpend < amount)
                    {
                        if (resourceName == "Inventory")
                        {
                            refund.AddRecipe(recipeName, amount - gcResult.ActualSpend);
                        }
                        else
                        {
                            refund.AddResource(resourceName, amount - gcResult.ActualSpend);
                        }
                    }
                    // Unspent gems are refunded as the Gems resource, e.g. gems 5 with
                    // ActualGemSpend 2 returns 3; a full spend adds nothing.
                    if (gcResult.ActualGemSpend < gems)
                    {
                        refund.AddResource(FApp.ResourceManager.GetType(FApp.ResourceManager.ResourceIDs.Gems).Name, gems - gcResult.ActualGemSpend);
                    }
                    // The refund collection is applied even when it is empty.
                    FApp.PlayerData.ApplyMatchLoot(refund);
                    if (gcResult.NewLevelState != null && FServer.Guild.CurrentGuild != null)
                    {
                        FServer.Guild.CurrentGuild.SetBuildingLevelInfo(levelName, gcResult.NewLevelState);
                    }
                    callback?.Invoke(gcResult.NewLevelState);
                }
                else
                {
                    FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
                }
            });

            Client.Call(cmd);
        }

        public void ContributeToDockLoad(string recipeName, Action callback = null)
        {
            var cmd = new GuildContributeToDockLoadCommand()
            {
                RecipeName = recipeName,
            };

            // regardless of the result, apply the donation lockout lest a player be left with 0 resources
            FApp.PlayerData.GuildDockLoadTimers[recipeName] = FApp.UtcNow.AddSeconds(FApp.PlayerVariables.GuildDockLoadLockoutSeconds);


            cmd.OnExecute((commandResult, validity, details) =>
            {
                if (validity.IsSuccess)
                {
                    callback?.Invoke();
                }
                else
                {
                    FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
                }
            });

            Client.Call(cmd);
        }

        public void ActivatePotion(string levelName, FBuildable.BuildingResearch research, Action<Guild.Level> callback = null)
        {
            var cmd = new GuildActivatePotionCommand()
            {
                LevelName = levelName,
                ResearchName = research.Name,
            };

            var guild = FServer.Guild.CurrentGuild;
            Guild.Level levelInfo = null;
            if (guild != null)
            {
                // The level is updated optimistically before the reply: the research becomes the
                // active upgrade, its expiration is set from the first tier's duration, and
                // progress on the matching upgrade is cleared.
                levelInfo = guild.GetBuildingLevelInfo(levelName);
                if (levelInfo != null)
                {
                    levelInfo.ActiveUpgrade = research.Name;
                    levelInfo.ActiveUpgradeExpiration = FApp.UtcNow.AddSeconds(research.Tiers[0].Duration);
                    for (int ii = 0; ii < levelInfo.Upgrades.Count; ++ii)
                    {
                        if (levelInfo.Upgrades[ii].Name == research.Name)
                            levelInfo.Upgrades[ii].UpgradeProgress.Clear();
                    }
                }
            }

            cmd.OnExecute((commandResult, validity, details) =>
            {
                if (validity.IsSuccess)
                {
                    GuildContributeToResearchResult gcResult = commandResult as GuildContributeToResearchResult;

                    // A successful reply overwrites the optimistic level state with the server's
                    // version when it returns one.
                    if (guild != null && gcResult.NewLevelState != null)
                    {
                        guild.SetBuildingLevelInfo(levelName, gcResult.NewLevelState);
                    }

                    callback?.Invoke(gcResult.NewLevelState);
                }
                else
                {
                    FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
                }
            });

            Client.Call(cmd);

            // The map refresh runs right after the command is sent, so it shows the optimistic
            // level state without waiting for the reply.
            FApp.HUD.PageMetaMap.SpecialRefresh();
        }
    }
}
