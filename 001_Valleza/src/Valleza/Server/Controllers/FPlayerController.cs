/*
 * Client-side facade for a player's server actions and for the cached opponent, occupier, attack
 * and guild-reward state that arrives with each player context. Most public methods build one
 * command, attach an OnExecute handler and send it through Client.Call; many handlers run the
 * optional callback on Validity.Success and otherwise restart the game as out of sync. Some
 * methods (defense rewards, placements, tutorial flags, rewarded ads, ransom) change local player
 * data before the server answers. OnContextReceived replaces the cached lists wholesale through
 * LoadFrom, while OnDeltaReceived patches single opponent slots. mSlotLocks ties ReplaceOpponent
 * requests to their responses and is cleared by Reset.
 */
using System;
using System.Collections.Generic;
using Valleza.Shared.Commands;
using Valleza.Server.Data;
using Valleza.Shared.Data;
using static Valleza.Shared.Data.Player;
using Valleza.Analytics;
using Valleza.Analytics.Events;

namespace Valleza.Server.Controllers
{
	public class FPlayerController : FServerControllerBase
	{
		/// <summary>
		/// Unseen attacks taken straight from the last loaded Player; ClaimDefenseRewards clears
		/// CanCollectRewards on entries here so later report lists reflect the claim.
		/// </summary>
		protected List<NamedFVPAttack> mNewAttacks;
		protected List<NamedFVPAttack> mRecentAttacks;
		/// <summary>
		/// Indexed by opponent slot; entries can be null, which is why lookups such as
		/// GetCandidateSlot check each element before reading it.
		/// </summary>
		protected List<HumanOpponent> mOpponents;		//Current opponents suggested by the server
		/// <summary>
		/// Keyed by level name and rebuilt by LoadFrom; holds only levels that are occupied and
		/// have a non-null occupying opponent.
		/// </summary>
		protected Dictionary<string,HumanOpponent> mOccupiers;
		/// <summary>
		/// Considered pending only while non-null and not Claimed; ClaimGuildReward sets it to null
		/// after a successful claim.
		/// </summary>
		protected GuildReward mPendingGuildReward;
		/// <summary>
		/// Slots with a NewOpponentCommand still awaiting its response; an entry is removed inside
		/// that command's handler or by Reset.
		/// </summary>
		protected List<int> mSlotLocks = new List<int>();

		#region Controller Implementation

		public FPlayerController(VallezaClient client) : base(client) { }
		
		public override void Reset()
		{
			// Only the slot locks are cleared here; cached opponents, attacks and occupiers stay
			// until the next context replaces them.
			mSlotLocks.Clear();
		}

		#endregion

		public bool HaveNewAttacks
		{
			get
			{
				return (mNewAttacks != null && mNewAttacks.Count > 0);
			}
		}

		public bool HaveRecentAttacks
		{
			get
			{
				return (mRecentAttacks != null && mRecentAttacks.Count > 0);
			}
		}

		public bool HavePendingGuildReward
		{
			get
			{
				return mPendingGuildReward != null && !mPendingGuildReward.Claimed;
			}
		}

		/// <summary>
		/// Builds a new report list on every read, so changes made to the returned reports are not
		/// written back to mNewAttacks.
		/// </summary>
		public List<FAttackReport> NewAttacks
		{
			get
			{
				return BuildAttackList(mNewAttacks);
			}
		}

		public List<FAttackReport> RecentAttacks
		{
			get
			{
				return BuildAttackList(mRecentAttacks);
			}
		}

		/// <summary>
		/// Wraps the server opponent for a slot in a new FCandidateOpponent; returns null when no
		/// opponents are loaded or the slot is at or past the list end.
		/// </summary>
		public FCandidateOpponent GetOpponent(int slot)
		{
			FCandidateOpponent retValue = null;

			if ( mOpponents != null && mOpponents.Count > slot )
			{
				retValue = FCandidateOpponent.Create(mOpponents[slot]);
			}

			return retValue;

		}

		public int GetOpponentCount()
		{
			if (mOpponents == null)
			{
				return 0;
			}

			return mOpponents.Count;
		}

		/// <summary>
		/// Same bounds rule as GetOpponent but returns the raw HumanOpponent held in the list.
		/// </summary>
		public HumanOpponent GetServerOpponent(int slot)
		{
			HumanOpponent retValue = null;

			if ( mOpponents != null && mOpponents.Count > slot )
			{
				retValue = mOpponents[slot];
			}

			return retValue;

		}

		/// <summary>
		/// Returns -1 without sending anything when the slot already has a request in flight;
		/// otherwise locks the slot and returns whatever Client.Call returns.
		/// </summary>
		public int ReplaceOpponent(int slot, int gems, System.Action<bool> callback)
		{
			if ( mSlotLocks.Contains(slot) )
			{
				return -1;
			}

			mSlotLocks.Add(slot);

			NewOpponentCommand command = new NewOpponentCommand();

			command.Slot = slot;
			command.GemAllowance = gems;

			command.OnExecute( delegate(CommandResult commandResult,Validity validity,string details)
			{
				// The lock is released before the callback runs, so a callback may immediately
				// request another replacement for the same slot.
				mSlotLocks.Remove(slot);
				
				// Success needs more than a successful result: the returned delta must also carry
				// a replacement opponent for this exact slot, e.g. a successful command whose
				// delta only replaces slot 2 reports false for slot 1.
				bool replacementSuccess = commandResult.WasSuccessful && commandResult.Delta != null && commandResult.Delta.HasReplacementOpponent(slot);
				if ( callback != null )
				{
					callback(replacementSuccess);
				}
			});


			return Client.Call(command);
		}

		/// <summary>
		/// Given a candidate ID return the slot number for that candidate (or -1 if not found)
		/// </summary>
		public int GetCandidateSlot(string candidateId)
		{
			int retValue = -1;

			if ( mOpponents != null )
			{
				// Returns the first matching slot, so if the same id appeared twice the lower
				// index wins.
				for ( int i = 0; i < mOpponents.Count; i++ )
				{
					if ( mOpponents[i] != null && mOpponents[i].OpponentId == candidateId )
					{
						retValue = i;
						break;
					}
				}
			}

			return retValue;
		}

		/// <summary>
		/// Is the candidate id specified the building occupier?
		/// </summary>
		public bool CandidateIdIsOccupier(string candidateId)
		{
			if ( mOccupiers != null )
			{
				// A linear scan over occupier values, since the dictionary is keyed by level name
				// rather than opponent id.
				foreach (KeyValuePair<string,HumanOpponent> valuePair in mOccupiers)
				{
					if ( valuePair.Value != null && valuePair.Value.OpponentId == candidateId )
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Get the occupier of a level.
		/// </summary>
		public FCandidateOpponent GetLevelOccupier(string levelName)
		{
			FCandidateOpponent retValue = null;

			HumanOpponent occupier;
			// Returns null both when nothing is loaded and when the level has no occupier entry.
			if ( mOccupiers != null && mOccupiers.TryGetValue(levelName,out occupier) )
			{
				retValue = FCandidateOpponent.Create(occupier);
			}

			return retValue;
		}

		/// <summary>
		/// Get the name of the occupier of a level.
		/// </summary>
		public string GetLevelOccupierName(string levelName)
		{
			HumanOpponent occupier;
			string retValue = null;

			// Returns null for a level with no occupier entry and "Random" when an entry exists
			// but has no player attached.
			if ( mOccupiers != null && mOccupiers.TryGetValue(levelName,out occupier) )
			{
				if (occupier != null && occupier.Player != null)
				{
					retValue = occupier.Player.Username;
				}
				else
				{
					retValue = "Random";
				}
			}

			return retValue;
		}

		public void StartBuildingWork(string levelName, string workName, Action<DateTime> callback = null)
		{
			BuildingStartWorkCommand command = new BuildingStartWorkCommand();
			command.LevelName = levelName;
			command.WorkOrderName = workName;

			// This handler only runs when the command is actually sent; with the server disabled
			// the callback below is invoked directly instead.
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success) 
				{
					BuildingStartWorkCommandResult result = commandResult as BuildingStartWorkCommandResult;

					if ( callback != null )
					{
						// The server timer is converted to UTC before reaching the caller,
						// matching the FApp.UtcNow value used in the offline branch.
						callback(result.Timer.ToUniversalTime());
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}

			});

			if (FServer.EnableServer) 
			{
				Client.Call(command);
			}
			else if (callback != null)
			{
				// Offline mode reports the work as starting now.
				callback(FApp.UtcNow);
			}
		}

		public void ClaimDefenseRewards(FAttackReport report, Action callback = null)
		{
            // Returning early here keeps a report whose rewards were already claimed from paying
            // out twice.
            if(!report.CanCollectRewards) return;

            if(mNewAttacks == null) return;

			ClaimDefenderRewardsCommand command = new ClaimDefenderRewardsCommand();
			command.AttackID = report.AttackID;

			// Every stored attack with the same AttackID is flagged, so reports rebuilt later from
			// mNewAttacks also show the rewards as taken.
			for ( int i = 0; i < mNewAttacks.Count; i++ )
			{
				if ( mNewAttacks[i].AttackID == report.AttackID )
				{
					mNewAttacks[i].CanCollectRewards = false;
				}
			}

            report.CanCollectRewards = false;

            // Rewards are credited locally before the server answers: medals only when the
            // defender held, while gems, the defensive-win stat and the achievement check apply on
            // every claim.
            if (!report.AttackerWon)
                FApp.PlayerData.EarnResource(FApp.ResourceManager.ResourceIDs.Medals, report.DefenderSuccessMedals);

            FApp.PlayerData.EarnResource(FApp.ResourceManager.GetType(FApp.ResourceManager.ResourceIDs.Gems), FApp.PlayerVariables.GemsPerDefense);
            FStat.DefensiveBattlesWon.Add(1);
			FAchievementManager.CheckDefensiveBattles();

			// Local rewards are not rolled back here; a failed claim restarts the game as out of
			// sync instead.
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if( validity == Validity.Success )
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}

			});

			Client.Call(command);
		}

		public void CollectFromBuilding(string levelName, int gemCost, Action callback = null)
		{
			BuildingCollectCommand command = new BuildingCollectCommand();
			command.LevelName = levelName;
			command.GemCost = gemCost;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);
		}

		public void TempCreateGuild()
		{
			GuildCreateCommand command = new GuildCreateCommand();
			// The guild name is fixed in code and the handler ignores the result, so the caller
			// gets no outcome.
			command.GuildName = "Tunnel Snakes";

			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				return;
			});
			
			Client.Call(command);
		}
		
		public void CollectTribute(string levelName, Action callback = null)
		{
			TributeCollectCommand command = new TributeCollectCommand();
			command.LevelName = levelName;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success) 
				{
					// The collection time is recorded only after the server accepts the command.
					FApp.PlayerData.LastTributeCollectionTime = FApp.UtcNow;

					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);
		}

		
		/// <param name="gemAllowance">This is the amount of gems that we think we'll need when we purchase the item; the caller is responsible for determining this.</param>
		public void PurchaseStoreItem(StoreItemCategory category, string identifier, int amount, int gemAllowance, Action<FMatchLootCollection> callback = null)
		{
			PurchaseStoreItemCommand command = new PurchaseStoreItemCommand();
			command.Category = category;
			command.ItemIdentifier = identifier;
			command.Amount = amount;
			command.GemAllowance = gemAllowance;

			// Captured when the purchase is sent, not when the response arrives, so loyalty timers
			// start at request time.
			DateTime commandTime = FApp.UtcNow;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					PurchaseStoreItemCommandResult result = commandResult as PurchaseStoreItemCommandResult;
					FMatchLootCollection lootCollection = new FMatchLootCollection();

					// The purchased items from the server become a loot collection, are applied to
					// player data and are handed to the callback.
					lootCollection.FromPassableList(result.PurchasedItems);
					FApp.PlayerData.ApplyMatchLoot(lootCollection);

					// save loyalty pack purchase times
					if (category == StoreItemCategory.GearPack)
					{
						// Each timer is set only when absent, so buying a second gear pack does
						// not restart a Daily, Weekly or Monthly timer that is already running.
						if (!FApp.PlayerData.LoyaltyTimers.ContainsKey("Daily")) FApp.PlayerData.LoyaltyTimers["Daily"] = commandTime;
						if (!FApp.PlayerData.LoyaltyTimers.ContainsKey("Weekly")) FApp.PlayerData.LoyaltyTimers["Weekly"] = commandTime;
						if (!FApp.PlayerData.LoyaltyTimers.ContainsKey("Monthly")) FApp.PlayerData.LoyaltyTimers["Monthly"] = commandTime;
					}

					if ( callback != null )
					{
						callback(lootCollection);
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);
		}

		public void OpenStoredPack(string packName, Action<FMatchLootCollection> callback = null)
		{
			OpenStoredPackCommand command = new OpenStoredPackCommand();
			command.PackName = packName;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					// The result is read as a PurchaseStoreItemCommandResult, the same shape used
					// by store purchases, and its items are applied as loot.
					PurchaseStoreItemCommandResult result = commandResult as PurchaseStoreItemCommandResult;
					FMatchLootCollection lootCollection = new FMatchLootCollection();
					lootCollection.FromPassableList(result.PurchasedItems);
					FApp.PlayerData.ApplyMatchLoot(lootCollection);
					// The unopened count for this pack drops by one only after the server confirms
					// the opening.
					FApp.PlayerData.ModifyUnopenedPackCount(packName,-1);

					if ( callback != null )
					{
						callback(lootCollection);
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);
		}

		public void SaveBattlegroundPlacements(string levelName, List<FBattlegroundPlacement> placements, int gemAllowance, Action callback = null)
		{		
			// A null placement list is sent as an empty list, which clears every placement for the
			// level.
			if(placements == null)
			{
				SaveBattlegroundPlacements2(levelName, new List<BattlegroundPlacement>(), gemAllowance, callback);
			}
			else
			{
				List<BattlegroundPlacement> newPlacements = new List<BattlegroundPlacement>();

				for (int i = 0; i < placements.Count; ++i)
				{
					// Starting map items are left out, so only placements the player made are
					// converted and sent.
					if (!placements[i].isStartingMapItem)
					{
						newPlacements.Add(placements[i].ToServerFormat());
					}
				}

				SaveBattlegroundPlacements2(levelName, newPlacements, gemAllowance, callback);
			}
		}

		public void SaveBattlegroundPlacements2(string levelName, List<BattlegroundPlacement> placements, int gemAllowance, Action callback = null)
		{
			// The command and the local updates below both use the value returned by FUtil.Clone
			// instead of the caller's list.
			List<BattlegroundPlacement> rPlacements = FUtil.Clone(placements);
			BattlegroundSaveCommand command = new BattlegroundSaveCommand();
			command.LevelName = levelName;
			command.Placements = rPlacements;
			command.GemAllowance = gemAllowance;
			
			FPlayerData playerData = FApp.PlayerData;

			// reset deployment pointers for all the cards...
			foreach (KeyValuePair<string, FPlayerCard> pair in playerData.CardsUnlocked)
			{
				if (pair.Value.BattlegroundDeployment == levelName)
				{
					pair.Value.BattlegroundDeployment = null;
				}
			}

			FLevelInfo levelInfo = playerData.GetLevelInfo(levelName);
			if(levelInfo != null)
			{
				// Defenses and destroyed defenses are emptied so the list rebuilt below holds
				// exactly the newly saved defense placements.
				levelInfo.Defenses.Clear();
				levelInfo.DestroyedDefenses.Clear();
			}

			for (int i = 0; i < rPlacements.Count; ++i)
			{
				BattlegroundPlacement placement = rPlacements[i];

				// A placement naming a hero moves that card to the given X and Z; otherwise one
				// naming a defense is added to the level's defenses, and a placement with neither
				// is skipped.
				if (placement.HeroName != null)
				{
					FPlayerCard card = playerData.GetCard(placement.HeroName);
					if(card != null)
					{
						card.BattlegroundDeployment = levelName;
						card.BattlegroundX = placement.X;
						card.BattlegroundZ = placement.Z;
					}
				}
				else if (placement.DefenseName != null)
				{
					levelInfo.Defenses.Add(placement);
				}
			}

			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success) 
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			// As in StartBuildingWork, offline mode calls back at once; the local changes made
			// above stay either way.
			if (FServer.EnableServer) 
			{
				Client.Call(command);
			}
			else if ( callback != null )
			{
				callback();
			}
		}

		/// <param name="gemAllowance">This is the amount of gems that we think we'll need when we build the building; the caller is responsible for determining this.</param>
		public void BuildBuilding(string levelName, string aggregateBuildableType, int gemAllowance, Action callback = null)
		{
			BuildingConstructCommand command = new BuildingConstructCommand();
			command.LevelName = levelName;
			command.AggregateBuildableType = aggregateBuildableType;
			command.GemAllowance = gemAllowance;
			
			FLevelInfo levelInfo = FApp.PlayerData.GetLevelInfo(levelName);
			if(levelInfo != null)
			{
				// We do not clean up any defenses that might be at that location because the player may be upgrading;
				// the new building will overwrite the old building.
			}

			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success) 
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);
		}

		public void SellBuilding(string levelName, Action callback = null)
		{
			BuildingSellCommand command = new BuildingSellCommand();
			command.LevelName = levelName;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success) 
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);
		}

		public void RechargeFVPBoat(int slot, int gemAllowance, Action callback = null)
		{
			FVPBoatRechargeCommand command = new FVPBoatRechargeCommand();
			command.Slot = slot;
			command.GemAllowance = gemAllowance;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);
		}

		/// <summary>
		/// Builds a cheat command from category, item and count and uses the same success or
		/// out-of-sync handling as the other commands.
		/// </summary>
		public void Cheat(CheatCommand.Categories category, string item, int count, System.Action callback)
		{
			CheatCommand command = new CheatCommand();
			command.Category = category;
			command.Item = item;
			command.Count = count;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);
		}

		/// <summary>
		/// Takes a caller-built cheat command and only attaches the standard handler before sending
		/// it.
		/// </summary>
		public void Cheat(CheatCommand command, System.Action callback)
		{
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});

			Client.Call(command);
		}
		
		public override void OnContextReceived(PlayerContext context)
		{
			base.OnContextReceived(context);

			Player player = null;

			if ( context != null )
			{
				player = context.Player;
			}

			// A null context or a context without a player leaves every cached list unchanged.
			if ( player == null )
			{
				return;
			}

			LoadFrom(player);

		}

		/// <summary>
		/// Load member variables from the specified player
		/// </summary>
		protected void LoadFrom(Player player)
		{
			if ( player != null )
			{				
				// The lists are taken from the player as they are, replacing the previous cache
				// wholesale rather than merging with it.
				mNewAttacks = player.NewAttacks;
				mRecentAttacks = player.RecentAttacks;
				mPendingGuildReward = player.PendingGuildReward;
				mOpponents = player.Opponents;

				// Occupiers are rebuilt from scratch on every load, so levels no longer occupied
				// disappear from the map.
				mOccupiers = new Dictionary<string, HumanOpponent>();
				if ( player.Levels != null )
				{
					foreach (KeyValuePair<string,Player.Level> valuePair in player.Levels)
					{
						Player.Level level = valuePair.Value;
						if ( level.IsOccupied() && level.OccupyingOpponent != null )
						{
							mOccupiers.Add(valuePair.Key,level.OccupyingOpponent);
						}
					}
				}
			}
		}

		public override void OnDeltaReceived(PlayerDelta delta, Command context)
		{
			base.OnDeltaReceived(delta, context);

			// Each replacement overwrites its slot; the analytics event is skipped when the delta
			// came from a NewOpponentCommand, and also when the campaign manager does not know the
			// opponent's level.
			if ( delta.ReplacementOpponents != null )
			{
				foreach( KeyValuePair<int, HumanOpponent> valuePair in delta.ReplacementOpponents )
				{
					SetOpponent(valuePair.Key, valuePair.Value);

					FCampaignLevel level = FApp.CampaignManager.GetLevel(valuePair.Value.Level);
					if ( level != null && !(context is NewOpponentCommand) )
					{
						NewPVPOpponent newOpponentAnalyticsEvent = new NewPVPOpponent();
						newOpponentAnalyticsEvent.SetData(level.AlternateKey, 0, 0, valuePair.Value);
						newOpponentAnalyticsEvent.Send();
					}
				}
			}
		}

		/// <summary>
		/// Creates the list when missing and grows it with null entries so the slot index exists
		/// before assigning the opponent.
		/// </summary>
		protected void SetOpponent(int slot, HumanOpponent opponent)
		{
			if ( mOpponents == null )
			{
				mOpponents = new List<HumanOpponent>();
			}

			// Ensure our opponents list is at least as big as the slot
			if ( slot > mOpponents.Count - 1 )
			{
				for ( int i = 0; i <= slot; i++ )
				{
					mOpponents.Add(null);
				}
			}

			mOpponents[slot] = opponent;
		}

		/// <summary>
		/// Always returns a list, empty for a null input, and drops any attack that
		/// FAttackReport.CreateFromAttack turns into null.
		/// </summary>
		protected List<FAttackReport> BuildAttackList(List<NamedFVPAttack> attacks)
		{
			List<FAttackReport> retValue = new List<FAttackReport>();

			if ( attacks != null )
			{
				for ( int i = 0; i < attacks.Count; i++ )
				{
					FAttackReport newReport = FAttackReport.CreateFromAttack(attacks[i]);
					if ( newReport != null )
					{
						retValue.Add(newReport);
					}
				}
			}

			return retValue;
		}
		/// <summary>
		/// The rebuild dialog is shown and local defenses are pruned before the server answers,
		/// while the occupier is removed only after a successful result.
		/// </summary>
		public void PayRansom(string levelName, Action callback)
		{
			PayRansomCommand command = new PayRansomCommand();
			command.LevelName = levelName;

			FLevelInfo levelInfo = FApp.PlayerData.GetLevelInfo(levelName);
			if (levelInfo != null && levelInfo.DestroyedDefenses != null)
			{
				// For each destroyed defense, matching entries by GUID are removed only when the
				// defense manager does not know the defense or its type is "Merc"; other destroyed
				// defenses stay in the list.
				for (int i = 0; i < levelInfo.DestroyedDefenses.Count; ++i)
				{
					// Walking j downward keeps RemoveAt from shifting entries that are still to be
					// checked.
					for (int j = levelInfo.Defenses.Count - 1; j >= 0; --j)
					{
						if (levelInfo.DestroyedDefenses[i].GUID == levelInfo.Defenses[j].GUID)
						{
							FDefense defense = null;
							if (FApp.DefenseManager.GetDefense(levelInfo.Defenses[j].DefenseName, out defense) == false || defense.DefenseType == "Merc")
								levelInfo.Defenses.RemoveAt(j);
						}
					}
				}
			}

			FApp.HUD.PageMetaMap.ShowBattlegroundRebuildDialog(levelName, false);
			command.OnExecute(delegate (CommandResult commandResult, Validity validity, string details)
			{
				// The callback runs whether or not the ransom succeeded, and a failure does not
				// restart the game.
				if (commandResult.WasSuccessful)
					mOccupiers.Remove(levelName);

				if (callback != null)
				{
					callback();
				}
			});

			Client.Call(command);
		}

		public void ClaimGuildReward(Action<ClaimGuildRewardCommandResult> callback)
		{
			ClaimGuildRewardCommand command = new ClaimGuildRewardCommand();
			command.OnExecute(delegate (CommandResult commandResult, Validity validity, string details)
			{
				ClaimGuildRewardCommandResult result = commandResult as ClaimGuildRewardCommandResult;
				// On success the rewards are applied locally through the loot table, the pending
				// reward is cleared so HavePendingGuildReward turns false, an analytics event is
				// sent and the callback gets the result.
				if (validity.IsSuccess && result != null)
				{
					// Local update rewards
					FMatchLootCollection rewards = new FMatchLootCollection();
					rewards.FromPassableList(result.Rewards);
					FLootContext lootContext = new FLootContext();
					FApp.LootTableManager.ApplyWinLoot(lootContext, rewards);
					mPendingGuildReward = null;

					// Raise Analytics event
					CollectGuildRewardsEvent collectGuildRewardsEvent = new CollectGuildRewardsEvent();
					// The analytics values come from the current guild and member at response
					// time, after the claim has been processed.
					int guildScore = FServer.Guild.CurrentGuild.GetGuildScore();
					int guildLostScore = FServer.Guild.CurrentGuild.GetGuildLostScore();
					int currentPlayerMedals = FServer.Guild.CurrentGuild.CurrentMember.GetEarnedGuildScore();
					collectGuildRewardsEvent.SetData(rewards.ToDictionary(), Shared.Data.Guild.GetSeasonID(), guildScore, Shared.Data.Guild.ScoreToLevel(guildScore), currentPlayerMedals, guildLostScore, result.GuildBattleCount);
					collectGuildRewardsEvent.Send();

					if (callback != null)
						callback(result);
				}
				else
				{
					// Failure passes null to the callback instead of restarting the game.
					if (callback != null)
						callback(null);
				}
			});
			Client.Call(command);
		}

		public void SellRecipe(string recipeName, bool isProtected, System.Action<Validity> callback)
		{
			SellRecipeCommand command = new SellRecipeCommand();
			command.RecipeName = recipeName;
			command.IsProtected = isProtected; // Server will still method verify on exe either way
			command.OnExecute(delegate (CommandResult commandResult, Validity validity, string details)
			{
				// The validity is passed through unchanged, so the caller decides how to handle a
				// rejected sale.
				if(callback != null)
				{
					callback(validity);
				}
			});

			Client.Call(command);
		}

		public void ProtectRecipe(string recipeName, System.Action callback)
		{
			ProtectRecipeCommand command = new ProtectRecipeCommand();
			command.RecipeName = recipeName;
			// The callback runs on any outcome; this command, like the recipe sell, unprotect and
			// craft commands, never triggers an out-of-sync restart.
			command.OnExecute(delegate (CommandResult commandResult, Validity validity, string details)
			{
				if (callback != null)
				{
					callback();
				}
			});

			Client.Call(command);
		}

		public void UnprotectRecipe(string recipeName, System.Action callback)
		{
			UnprotectRecipeCommand command = new UnprotectRecipeCommand();
			command.RecipeName = recipeName;
			command.OnExecute(delegate (CommandResult commandResult, Validity validity, string details)
			{
				if (callback != null)
				{
					callback();
				}
			});

			Client.Call(command);
		}

		public void UpgradeHero(string cardName, Action callback)
		{
			UpgradeHeroCommand command = new UpgradeHeroCommand();
			command.CardName = cardName;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);
		}

		public void UnlockHero(string cardName, Action callback)
		{
			UnlockHeroCommand command = new UnlockHeroCommand();
			command.CardName = cardName;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);
		}
		
		public void CraftRecipe(string recipeName, Action callback)
		{
			CraftRecipeCommand command = new CraftRecipeCommand();
			command.RecipeName = recipeName;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if ( callback != null )
				{
					callback();
				}
			});
			
			Client.Call(command);
		}

		public void PurchaseGems(PurchaseCompleteEventData data, Action callback = null)
		{
			// Without purchase data nothing is sent and the callback is never called.
			if(data == null)
			{
				return;
			}

			PurchaseGemsCommand command = new PurchaseGemsCommand();
			command.AdvertiserID = Analytics.Objects.MetaDataObject.GetAdvertiserId();
			command.DeviceID = Analytics.Objects.MetaDataObject.GetIdForVendor();
			command.ProductId = data.ProductId;
			command.Base64EncodedTransactionReceipt = data.Base64Receipt;
			command.StoreConfirmationTime = data.StoreConfirmationTime;

			command.IapTransactionData = data.IapTransactionData;
			command.Platform = data.Platform;
			command.IsProductionBuild = data.IsProductionBuild;
			// The quantity sent is the pack's item count, not a value given by the caller.
			command.Quantity = data.Pack.ItemCount;
			command.StoreItemName = data.StoreItemName;
			
			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success) 
				{
					// A consumption event is sent on success and on failure, with the flag marking
					// which case happened; only failure restarts the game.
					PurchaseConsumedEvent purchaseConsumedEvent = new PurchaseConsumedEvent();
					purchaseConsumedEvent.SetData(data, true, string.Empty);
					purchaseConsumedEvent.Send();
					if(callback != null)
					{
						callback();
					}
				}
				else
				{
					PurchaseConsumedEvent purchaseConsumedEvent = new PurchaseConsumedEvent();
					purchaseConsumedEvent.SetData(data, false, string.Empty);
					purchaseConsumedEvent.Send();
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
				
			});
			
			Client.Call(command);

		}

		public void PurchaseInventory(Action callback)
		{

			PurchaseInventoryCommand command = new PurchaseInventoryCommand();

			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success) 
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
			});
			
			Client.Call(command);
			
		}

		public void PurchaseCostume(string costumeName, bool autoEquip, Action callback)
		{

			PurchaseCostumeCommand command = new PurchaseCostumeCommand();
			command.CostumeName = costumeName;
			command.AutoEquip = autoEquip;

			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			              {
				if(validity == Validity.Success) 
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
			});

			Client.Call(command);
		}

		public void EquipVanityItem(string costumeName, Action callback)
		{

			EquipVanityItemCommand command = new EquipVanityItemCommand();
			command.CostumeName = costumeName;

			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			              {
				if(validity == Validity.Success) 
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
			});
			
			Client.Call(command);
		}
		
		public void UnequipVanityItem(string costumeName, Action callback)
		{

			UnequipVanityItemCommand command = new UnequipVanityItemCommand();
			command.CostumeName = costumeName;

			command.OnExecute( delegate(CommandResult commandResult, Validity validity, string details)
			              {
				if(validity == Validity.Success) 
				{
					if ( callback != null )
					{
						callback();
					}
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
			});
			
			Client.Call(command);
		}

		public void TutorialSetState(string tutorialName, bool state, Action callback = null)
		{
			TutorialSetStateCommand command = new TutorialSetStateCommand();
			command.TutorialName = tutorialName;
			command.State = state;
			// The local flag is set before sending, so it already reads the new state while the
			// command is in flight.
			FApp.PlayerData.TutorialFlags[tutorialName] = state;
			command.OnExecute(delegate (CommandResult commandResult, Validity validity, string details)
			{
				if (validity == Validity.Success)
				{
					if (callback != null)
						callback();
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
			});
			Client.Call(command);
		}

		public void ClaimQuest(string questId, Action callback = null)
		{
			ClaimQuestCommand command = new ClaimQuestCommand();
			command.QuestId = questId;
			command.OnExecute(delegate (CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					if (callback != null)
						callback();
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
			});
			Client.Call(command);
		}

		public void CollectRewardedAd(string resourceName, int amount, Action callback = null)
		{
			VideoAdRewardCommand command = new VideoAdRewardCommand();
			command.ResourceName = resourceName;
			command.Amount = amount;

			// A fixed number of gems is credited locally as soon as the ad reward is sent,
			// independent of the resource and amount passed in.
			FApp.PlayerData.EarnResource(FApp.ResourceManager.ResourceIDs.Gems, 2);

			// Update rewarded ad count
			DateTime today = FApp.UtcNow;
			// The daily counter resets when the stored date differs from today's UTC date, e.g. a
			// last date of yesterday with 5 watched restarts at 0 and then becomes 1 after this
			// ad.
			if (today.Date != FApp.PlayerData.LastRewardedAdDate)
			{
				FApp.PlayerData.RewardedAdsWatched = 0;
				FApp.PlayerData.LastRewardedAdDate = FApp.UtcNow.Date;
			}
			FApp.PlayerData.RewardedAdsWatched += 1;
			
			command.OnExecute(delegate (CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					if (callback != null)
						callback();
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
			});
			Client.Call(command);
		}

		/// <summary>
		/// Tell server to update attribution params
		/// </summary>
		/// <param name="trackerToken">Current tracker token</param>
		/// <param name="trackerName">Current tracker name</param>
		/// <param name="network">Current network</param>
		/// <param name="campaign">Current campaign</param>
		/// <param name="adGroup">Current ad group</param>
		/// <param name="creative">Current creative</param>
		/// <param name="callback"></param>
		public void AttributionChanged(string trackerToken, string trackerName, string network, string campaign, string adGroup, string creative, Action callback = null)
		{
			AttributionChangedCommand command = new AttributionChangedCommand();
			command.TrackerToken = trackerToken;
			command.TrackerName = trackerName;
			command.Network = network;
			command.Campaign = campaign;
			command.AdGroup = adGroup;
			command.Creative = creative;
			// Any change in attribution values is reported through the same success or out-of-sync
			// handling as the other player commands.
			command.OnExecute(delegate (CommandResult commandResult, Validity validity, string details)
			{
				if(validity == Validity.Success)
				{
					if (callback != null)
						callback();
				}
				else
				{
					FServer.RestartGame(FServer.ConnectionLostReason.OutOfSync);
				}
			});
			Client.Call(command);
		}
	}
}
