/*
 * Defines the serializable request and result contract shared by client and server. Each Command
 * subclass carries its request fields along with the client's timestamp and a player context that
 * is excluded from serialization. IsPredictable tells the caller whether the outcome can be
 * checked locally. Results derive from CommandResult, whose Validity decides success, and
 * CommandBatchResult gathers them and counts the successes. A caller registers one callback with
 * OnExecute and later fires it through Invoke with the result, validity and details; registration
 * has to come first or the invocation does nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valleza.Shared.Data;
using Valleza.Shared.Data.Battleground;

namespace Valleza.Shared.Commands
{
    /// <summary>
    /// A command is a minimal set of information intended to be sent from the client to the server
    /// in order to receive a response. This client / server shared class defines the contract between
    /// both sides so changes must be made in both places in order to function.
    /// </summary>
    public abstract class Command
    {
        #region Private Members

        /// <summary>
        /// Backing field for Context; marking the property IgnoreDataMember keeps the player state
        /// out of payloads for serializers that honour that attribute, so the receiving side must
        /// assign it.
        /// </summary>
        protected PlayerContext mContext;
        /// <summary>
        /// Holds only a single callback, so each OnExecute call replaces the previous one rather
        /// than adding to it.
        /// </summary>
        protected Action<CommandResult, Validity, string> mPostExecuteCallback;

        #endregion

        #region Properties

        /// <summary>
        /// Context is not carried with the command, so code that reads it on the receiving end sees
        /// null until it is set there.
        /// </summary>
        [IgnoreDataMember]
        public PlayerContext Context { get => mContext; set => mContext = value; }
        
        /// <summary>
        /// This is the UTC time that the client came up with the timestamp at.
        /// </summary>
        public DateTime UtcNow { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Certain commands will not tell us what their "true" output was, but will have random elements.
        /// In these cases we cannot do a local sanity test.
        /// </summary>
        public abstract bool IsPredictable();

        /// <summary>
        /// This function determines if we should ignore the UtcNow time used.
        /// A command may be saved with a time longer than 4 minutes into the future and it may resolve.
        /// No commands will EVER need to have a time be this far in the future, so we can clamp all processing
        /// to 4 minutes forward, assuming the command isn't this function returning true (InitCommand)
        /// </summary>
        public virtual bool IgnoreUtcNow()
        {
            return false;
        }

        protected void Execute()
        {
        }

        public void OnExecute(Action<CommandResult, Validity, string> callback)
        {
            // Plain assignment: registering a second callback discards the first, and passing null
            // clears it.
            mPostExecuteCallback = callback;
        }

        public void Invoke(CommandResult result, Validity validity, string details)
        {
            // If no callback was registered, Invoke silently does nothing, so results are dropped
            // rather than raising an error.
            mPostExecuteCallback?.Invoke(result, validity, details);
        }

        #endregion
    }

    public class CommandResult
    {
        // Required for serialization
        public CommandResult()
        {
        }

        /// <summary>
        /// Details is set to null explicitly, giving the same state as the validity-and-details
        /// constructor called with null.
        /// </summary>
        public CommandResult(Validity validity)
        {
            Validity = validity;
            Details = null;
        }

        public CommandResult(Validity validity, string details)
        {
            Validity = validity;
            Details = details;
        }

        public Validity Validity { get; set; }
        public string Details { get; set; }
        public PlayerDelta Delta { get; set; }

        /// <summary>
        /// WasSuccessful is derived from Validity each time and not serialized, so only Validity
        /// needs to travel with the result.
        /// </summary>
        [IgnoreDataMember]
        public bool WasSuccessful => Validity.IsSuccess;

        public string StupidLog { get; set; }

        /// <summary>
        /// Each access builds a new instance with Validity left at its default, so a caller can
        /// modify the returned result without affecting other callers.
        /// </summary>
        public static CommandResult Success => new CommandResult();

        /// <summary>
        /// Each access returns a new result whose Validity is InternalError and whose Details is
        /// unset.
        /// </summary>
        public static CommandResult GenericFailure
        {
            get
            {
                var result = new CommandResult();
                result.Validity = Valleza.Shared.Commands.Validity.InternalError;
                return result;
            }
        }

        /// <summary>
        /// Derived results can return false to refuse a delta; InitCommandResult does this.
        /// </summary>
        public virtual bool AllowDelta()
        {
            return true;
        }
    }

    public class CommandBatchResult
    {
        public CommandBatchResult()
        {
            // The list starts empty rather than null, but the public setter can replace it with
            // null, and GetSuccessfulResultCount allows for that.
            CommandResults = new List<CommandResult>();
        }

        [DataMember]
        public List<CommandResult> CommandResults { get; set; }
        [DataMember]
        public bool Success { get; set; }
        [DataMember]
        public string Error { get; set; }
        [DataMember]
        public string StupidLog { get; set; }

        /// <summary>
        /// Counts only entries that are non-null and report WasSuccessful; a null list yields 0,
        /// and a list holding one success, one null and one non-success yields 1.
        /// </summary>
        public int GetSuccessfulResultCount()
        {
            var count = 0;
            if (CommandResults != null)
            {
                for (var i = 0; i < CommandResults.Count; i++)
                {
                    if (CommandResults[i] != null && CommandResults[i].WasSuccessful)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }

    public class BuildingCollectCommand : Command
    {
        // Required for serialization
        public BuildingCollectCommand()
        {
        }

        public string LevelName { get; set; }
        public int GemCost { get; set; }

        /// <summary>
        /// Marked predictable, so the client may check the outcome of a building collection
        /// locally.
        /// </summary>
        public override bool IsPredictable()
        {
            return true;
        }
    }

    public class BuildingCollectCommandResult : CommandResult
    {
        // Required for serialization
        public BuildingCollectCommandResult()
        {
        }

        public int Collected { get; set; }
    }

    public class BuildingConstructCommand : Command
    {
        // Required for serialization
        public BuildingConstructCommand()
        {
        }

        public string LevelName { get; set; }
        public string AggregateBuildableType { get; set; }
        public int GemAllowance { get; set; }

        /// <summary>
        /// Marked unpredictable, so the client cannot check the construction outcome locally and
        /// must rely on the server's result.
        /// </summary>
        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class BuildingSellCommand : Command
    {
        // Required for serialization
        public BuildingSellCommand()
        {
        }

        public string LevelName { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class BuildingStartWorkCommand : Command
    {
        // Required for serialization
        public BuildingStartWorkCommand()
        {
        }

        public string LevelName { get; set; }
        public string WorkOrderName { get; set; }
        
        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class BuildingStartWorkCommandResult : CommandResult
    {
        // Required for serialization
        public BuildingStartWorkCommandResult()
        {
        }

        /// <summary>
        /// Timer is a DateTime the server returns for the started work, not a duration.
        /// </summary>
        public DateTime Timer { get; set; }
    }

    public class FVPBoatRechargeCommand : Command
    {
        // Required for serialization
        public FVPBoatRechargeCommand()
        {
        }

        public int Slot { get; set; }
        public int GemAllowance { get; set; }

        /// <summary>
        /// Recharging a boat slot is marked predictable, unlike NewOpponentCommand, which also
        /// targets a slot.
        /// </summary>
        public override bool IsPredictable()
        {
            return true;
        }
    }

    public class GetAvailableAmbassadorsCommand : Command
    {
        // Required for serialization
        public GetAvailableAmbassadorsCommand()
        {
        }

        /// <summary>
        /// Limit travels with the request as a plain int; nothing here checks it for zero or
        /// negative values.
        /// </summary>
        public int Limit { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GetAvailableAmbassadorsCommandResult : CommandResult
    {
        // Required for serialization
        public GetAvailableAmbassadorsCommandResult()
        {
        }

        /// <summary>
        /// The list may be null after deserialization if the server did not fill it.
        /// </summary>
        public List<AvailableAmbassador> AvailableAmbassadors { get; set; }
    }

    public class InitCommand : Command
    {
        // Required for serialization
        public InitCommand()
        {
        }

        /// <summary>
        /// Not predictable, and IgnoreUtcNow returns true below, so this is the only command here
        /// that skips the UtcNow check described on the base class.
        /// </summary>
        public override bool IsPredictable()
        {
            return false;
        }

        public override bool IgnoreUtcNow()
        {
            return true;
        }
    }

    public class InitCommandResult : CommandResult
    {
        // Required for serialization
        public InitCommandResult()
        {
        }

        /// <summary>
        /// The result carries the full PlayerContext in PlayerState rather than relying on a
        /// PlayerDelta.
        /// </summary>
        public bool IsNewPlayer { get; set; }
        public PlayerContext PlayerState { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// The server's own UtcNow, separate from the client timestamp on Command, lets the client
        /// compare the two clocks.
        /// </summary>
        public DateTime UtcNow { get; set; }
        public List<int> SlotsReplaced { get; set; }

        public DateTime SeasonStartDate { get; set; }
        public int SeasonLengthMinutes { get; set; }

        public List<FServerTunedVariable> ServerTunedVariables { get; set; }

        public string DeltaDnaABTestGroup { get; set; }

        /// <summary>
        /// The only result type here that refuses a delta; the full player state arrives in
        /// PlayerState.
        /// </summary>
        public override bool AllowDelta()
        {
            return false;
        }
    }

    public class NewOpponentCommand : Command
    {
        // Required for serialization
        public NewOpponentCommand()
        {
        }

        public int Slot { get; set; }
        public int GemAllowance { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class NewOpponentCommandResult : CommandResult
    {
        // Required for serialization
        public NewOpponentCommandResult()
        {
        }

        /// <summary>
        /// Carries the same matchmaking fields as FindOpponentsCommandResult but has no breakdown
        /// helper.
        /// </summary>
        public string Aggregate { get; set; }
        public string Offset { get; set; }
        public float AggregateScore { get; set; }
        public float OffsetScore { get; set; }
        public long UsedScore { get; set; }
    }

    public class FindOpponentsCommand : Command
    {
        // Required for serialization
        public FindOpponentsCommand()
        {
        }

        public override bool IsPredictable()
        {
            return false;
        }

        public string LevelName { get; set; }
    }

    public class FindOpponentsCommandResult : CommandResult
    {
        // Required for serialization
        public FindOpponentsCommandResult()
        {
        }

        /// <summary>
        /// The Opponents dictionary may be null after deserialization if the server omitted it.
        /// </summary>
        public Dictionary<string, HumanOpponent> Opponents { get; set; }

        public string Aggregate { get; set; }
        public string Offset { get; set; }
        public float AggregateScore { get; set; }
        public float OffsetScore { get; set; }
        public long UsedScore { get; set; }

        /// <summary>
        /// Returns a string breakdown of the mathmaking formula used on the server
        /// to pair this player with their opponents
        /// </summary>
        public string GetCalculationBreakdown()
        {
            // Formats the stored values only and does no arithmetic; with Aggregate "a" (1.5),
            // Offset "b" (2) and UsedScore 3, the text ends "aggregate: a (1.5) + offset: b (2) =
            // 3". UsedScore is reported as stored and is not recomputed from the two scores.
            return
                $"Mathmaking parameters: aggregate: {Aggregate} ({AggregateScore}) + offset: {Offset} ({OffsetScore}) = {UsedScore}";
        }
    }

    /// <summary>
    /// Declared internal, unlike the other commands, so it is visible only within its own assembly.
    /// </summary>
    internal class FinishGameCommand : Command
    {
        // Required for serialization
        public FinishGameCommand()
        {
        }

        public string Id { get; set; }
        /// <summary>
        /// Win and Loss are separate flags, so nothing here stops both, or neither, from being set.
        /// </summary>
        public bool Win { get; set; }
        public bool Loss { get; set; }
        
        public int Boost { get; set; }
        public int DefenderBoost { get; set; }
        public bool KeepBounty { get; set; }
        public bool HeroBounty { get; set; }

        // just used for in game stat reporting
        public List<int> DestroyedResourceBuildings { get; set; }
        public List<string> DeadBuildingGuids { get; set; }
        public List<string> DeadAttackers { get; set; }
        public List<string> DeadDefenders { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class BattlegroundSaveCommand : Command
    {
        // Required for serialization
        public BattlegroundSaveCommand()
        {
        }

        public string LevelName { get; set; }
        /// <summary>
        /// The placement list is sent as given; nothing here checks it for null or duplicates.
        /// </summary>
        public List<BattlegroundPlacement> Placements { get; set; }
        public int GemAllowance { get; set; }

        public override bool IsPredictable()
        {
            // Saving a battleground layout is predictable, so the client may check the saved state
            // locally.
            return true;
        }
    }

    public class ClaimGuildRewardCommand : Command
    {
        // Required for serialization
        public ClaimGuildRewardCommand()
        {
        }

        public override bool IsPredictable()
        {
            return true;
        }
    }

    public class ClaimGuildRewardCommandResult : CommandResult
    {
        // Required for serialization
        public ClaimGuildRewardCommandResult()
        {
        }

        /// <summary>
        /// Rewards is a list of name and amount pairs rather than a dictionary, so the same name
        /// may appear more than once.
        /// </summary>
        public List<KeyValuePair<string, int>> Rewards { get; set; }
        public int GuildBattleCount { get; set; }
    }

    public class ClaimQuestCommand : Command
    {
        // Required for serialization
        public ClaimQuestCommand()
        {
        }

        public string QuestId { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class CheatCommand : Command
    {
        // Required for serialization
        public CheatCommand()
        {
        }

        // Add this category to the IsPredictable function if the cheat outputs deterministic data
        public enum Categories
        {
            None,
            GrantResources,
            GrantRecipes,
            ToggleLevelState,
            ForcePlayerData,
            SetLoyaltyTimer,
            GrantGuildScore,
            GrantPack,
            SetLastGuildScore,
            ResetGuildDonationTimers,
            FullyAddToGuildResearch,
            ResetGuildDockLoadTimers
        }

        /// <summary>
        /// Category picks which cheat runs and also drives IsPredictable below; Item, Count and
        /// ResearchName are read according to that category.
        /// </summary>
        public Categories Category { get; set; }
        public string Item { get; set; }
        public int Count { get; set; }
        public string ResearchName { get; set; }

        public override bool IsPredictable()
        {
            // Categories without a case, including None and any newly added value, fall to the
            // default and count as unpredictable. For example, GrantPack returns true and
            // ForcePlayerData returns false.
            switch (Category)
            {
                case Categories.GrantResources:
                case Categories.GrantRecipes:
                case Categories.SetLoyaltyTimer:
                case Categories.GrantGuildScore:
                case Categories.GrantPack:
                case Categories.SetLastGuildScore:
                case Categories.ResetGuildDonationTimers:
                case Categories.FullyAddToGuildResearch:
                case Categories.ResetGuildDockLoadTimers:
                    return true;

                case Categories.ToggleLevelState:
                case Categories.ForcePlayerData:
                default:
                    return false;
            }
        }
    }

    public class ClaimDefenderRewardsCommand : Command
    {
        // Required for serialization
        public ClaimDefenderRewardsCommand()
        {
        }

        public string AttackID { get; set; }

        public override bool IsPredictable()
        {
            // Claiming defender rewards is predictable, so the client may check the granted
            // rewards locally.
            return true;
        }
    }

    public class CraftRecipeCommand : Command
    {
        // Required for serialization
        public CraftRecipeCommand()
        {
        }

        public string RecipeName { get; set; }

        public override bool IsPredictable()
        {
            return true;
        }
    }

    public class AttributionChangedCommand : Command
    {
        // Required for serialization
        public AttributionChangedCommand()
        {
        }

        public string TrackerToken { get; set; }
        public string TrackerName { get; set; }
        public string Network { get; set; }
        public string Campaign { get; set; }
        public string AdGroup { get; set; }
        public string Creative { get; set; }

        /// <summary>
        /// Attribution changes are predictable, so the client may check their effect on player
        /// state locally.
        /// </summary>
        public override bool IsPredictable()
        {
            return true;
        }
    }

    public class PayRansomCommand : Command
    {
        // Required for serialization
        public PayRansomCommand()
        {
        }

        public string LevelName { get; set; }

        public override bool IsPredictable()
        {
            return true;
        }
    }

    public class ProtectRecipeCommand : Command
    {
        // Required for serialization
        public ProtectRecipeCommand()
        {
        }

        public string RecipeName { get; set; }

        public override bool IsPredictable()
        {
            return true;
        }
    }

    public class OpenStoredPackCommand : Command
    {
        // Required for serialization
        public OpenStoredPackCommand()
        {
        }

        public string PackName { get; set; }

        /// <summary>
        /// Opening a stored pack is not predictable, so the client cannot check its contents
        /// locally.
        /// </summary>
        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildCreateCommand : Command
    {
        // Required for serialization
        public GuildCreateCommand()
        {
        }

        public string GuildName { get; set; }
        public int GemCost { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildCreateCommandResult : CommandResult
    {
        // Required for serialization
        public GuildCreateCommandResult()
        {
        }

        /// <summary>
        /// A successful create returns both the guild and its roster, so the client can show
        /// membership without a separate refresh.
        /// </summary>
        public Guild Guild { get; set; }
        public List<GuildMember> Roster { get; set; }
    }

    public class GuildFindCommand : Command
    {
        // Required for serialization
        public GuildFindCommand()
        {
        }

        public string GuildName { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildFindCommandResult : CommandResult
    {
        // Required for serialization
        public GuildFindCommandResult()
        {
        }

        /// <summary>
        /// Results are typed as the LeaderboardEntry interface, so any entry type such as
        /// GuildLeaderboardEntry can fill the list.
        /// </summary>
        public List<LeaderboardEntry> Guilds { get; set; }
    }

    public class GuildLeaveCommand : Command
    {
        // Required for serialization
        public GuildLeaveCommand()
        {
        }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildRecommendCommand : Command
    {
        // Required for serialization
        public GuildRecommendCommand()
        {
        }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildJoinCommand : Command
    {
        // Required for serialization
        public GuildJoinCommand()
        {
        }

        public string GuildID { get; set; }
        /// <summary>
        /// The same command both requests to join and, with CancelRequest set, withdraws a pending
        /// request.
        /// </summary>
        public bool CancelRequest { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildRefreshCommand : Command
    {
        // Required for serialization
        public GuildRefreshCommand()
        {
        }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildRefreshResult : CommandResult
    {
        // Required for serialization
        public GuildRefreshResult()
        {
        }

        public Guild Guild { get; set; }
        public List<GuildMember> Roster { get; set; }
        /// <summary>
        /// A refresh also returns pending membership requests, the items GuildHandleRequestCommand
        /// later accepts or rejects by RequestID.
        /// </summary>
        public List<GuildMembershipRequest> Requests { get; set; }
    }

    public class GuildHandleRequestCommand : Command
    {
        // Required for serialization
        public GuildHandleRequestCommand()
        {
        }

        public string RequestID { get; set; }
        public bool Accept { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildContributeToResearchCommand : Command
    {
        // Required for serialization
        public GuildContributeToResearchCommand()
        {
        }

        public string LevelName { get; set; }
        public string ResearchName { get; set; }
        public string ResourceName { get; set; }
        public string RecipeName { get; set; }
        public int Amount { get; set; }
        public int GemAllowance { get; set; }

        public override bool IsPredictable()
        {
            return true;
        }
    }

    /// <summary>
    /// Inherits GuildOutOfDate from GuildCommandResult and relies on the implicit parameterless
    /// constructor for serialization.
    /// </summary>
    public class GuildContributeToResearchResult : GuildCommandResult
    {
        /// <summary>
        /// ActualSpend and ActualGemSpend report what the server really charged, which can differ
        /// from the Amount and GemAllowance requested.
        /// </summary>
        public int ActualSpend { get; set; }
        public int ActualGemSpend { get; set; }
        /// <summary>
        /// NewLevelState returns the updated Guild.Level, so the client can replace its local copy
        /// instead of recomputing it.
        /// </summary>
        public Guild.Level NewLevelState { get; set; }
    }

    public class GuildActivatePotionCommand : Command
    {
        // Required for serialization
        public GuildActivatePotionCommand()
        {
        }

        public string LevelName { get; set; }
        public string ResearchName { get; set; }
        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildResetResearchTimerCommand : Command
    {
        // Required for serialization
        public GuildResetResearchTimerCommand()
        {
        }

        public string LevelName { get; set; }
        public int GemAllowance { get; set; }

        public override bool IsPredictable()
        {
            // Resetting a research timer is predictable, while activating a potion is not.
            return true;
        }
    }

    public class GuildResetResearchTimerResult : GuildCommandResult
    {
        public int ActualSpend { get; set; }
        public int ActualGemSpend { get; set; }
        /// <summary>
        /// Same shape as GuildContributeToResearchResult: the actual resource and gem spend plus
        /// the resulting level state.
        /// </summary>
        public Guild.Level NewLevelState { get; set; }
    }

    public class GuildContributeToDockLoadCommand : Command
    {
        // Required for serialization
        public GuildContributeToDockLoadCommand()
        {
        }

        public string RecipeName { get; set; }

        public override bool IsPredictable()
        {
            return true;
        }
    }

    public class GuildContributeToDockLoadResult : GuildCommandResult
    {
        /// <summary>
        /// Adds nothing beyond GuildCommandResult; the explicit constructor keeps a parameterless
        /// one available for serialization.
        /// </summary>
        public GuildContributeToDockLoadResult()
        {
        }
    }

    public class ClaimCostumeCommand : Command
    {
        // Required for serialization
        public ClaimCostumeCommand()
        {
        }

        public string CostumeName { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class PurchaseCostumeCommand : Command
    {
        // Required for serialization
        public PurchaseCostumeCommand()
        {
        }

        public string CostumeName { get; set; }
        /// <summary>
        /// AutoEquip asks for the purchased costume to be equipped in the same request, avoiding a
        /// separate EquipVanityItemCommand.
        /// </summary>
        public bool AutoEquip { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class EquipVanityItemCommand : Command
    {
        // Required for serialization
        public EquipVanityItemCommand()
        {
        }

        public string CostumeName { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildGetLeaderboardCommand : Command
    {
        // Required for serialization
        public GuildGetLeaderboardCommand()
        {
        }

        /// <summary>
        /// Several lookup types can be requested at once; the result returns one list per type as a
        /// key/value pair.
        /// </summary>
        public List<LeaderboardLookupType> LookupTypes { get; set; }
        public string GuildID { get; set; }
        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class GuildGetLeaderboardCommandResult : CommandResult
    {
        // Required for serialization
        public GuildGetLeaderboardCommandResult()
        {
        }

        /// <summary>
        /// A list of pairs rather than a dictionary, so duplicate lookup types are not rejected and
        /// the order is kept as sent.
        /// </summary>
        public List<KeyValuePair<LeaderboardLookupType, List<LeaderboardEntry>>> Leaderboards { get; set; }
    }

    public class GuildLeaderboardEntry : LeaderboardEntry
    {
        // Required for serialization
        public GuildLeaderboardEntry()
        {
        }

        public string GuildID { get; set; }
        /// <summary>
        /// ID and DisplayName are computed aliases excluded from serialization, so only GuildID and
        /// Name carry the values.
        /// </summary>
        [IgnoreDataMember]
        public string ID => GuildID;
        public string Name { get; set; }
        [IgnoreDataMember]
        public string DisplayName => Name;
        public double Score { get; set; }
        public int MemberCount { get; set; }
        public bool AcceptingMembers { get; set; }
        public long Rank { get; set; }
    }
    
    public class GuildEditMemberCommand : Command
    {
        // Required for serialization
        public GuildEditMemberCommand()
        {
        }

        public string MemberID { get; set; }
        /// <summary>
        /// Op selects the edit applied to the member named by MemberID.
        /// </summary>
        public GuildEditOperation Op { get; set; }
        
        public override bool IsPredictable()
        {
            return false;
        }
    }
    /// <summary>
    /// Shared base for guild results whose GuildOutOfDate flag lets the server signal that the
    /// client's guild data needs refreshing.
    /// </summary>
    public class GuildCommandResult : CommandResult
    {
        // Required for serialization
        public GuildCommandResult()
        {
        }

        public bool GuildOutOfDate { get; set; }
    }
}
