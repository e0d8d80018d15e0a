/*
 * Keeps the client's view of the player's ambassador: the ambassador last loaded from the server,
 * a per-civ cache of candidate ambassadors, and the candidate the user has selected. GetAvailable
 * fills the cache or answers from it. The SelectedAmbassador setter accepts only a candidate found
 * in that cache, and UseSelected returns the selection while emptying both the selection and the
 * cache. MakeAvailable sends a command offering a card and, on success, updates the held
 * ambassador locally. OnContextReceived replaces the held ambassador and raises
 * NewPendingRewardsAvailable when rewards appear that were not there before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valleza.Server.Data;
using Valleza.Shared;
using Valleza.Shared.Commands;
using Valleza.Shared.Data;

namespace Valleza.Server.Controllers
{
    public class FAmbassadorController : FServerControllerBase
    {
        /// <summary>
        /// While this is non-null, MakeAvailable returns at once, sending no command and not
        /// invoking its callback.
        /// </summary>
        protected Ambassador mAmbassadorBeingSaved;

        /// <summary>
        /// Candidate lists keyed by civ, filled by GetAvailable and searched by the
        /// SelectedAmbassador setter.
        /// </summary>
        protected CandidateAmbassadorCache mCandidateAmbassadors = new CandidateAmbassadorCache();

        /// <summary>
        /// Holds the last Ambassador instance loaded from the saved player context from the server.
        /// </summary>
        protected Ambassador mLastLoadedAmbassador;

        /// <summary>
        /// Holds the last Ambassador that was selected from the candidate cache.
        /// </summary>
        protected FAvailableAmbassador mSelectedAmbassador;


        public FAmbassadorController(VallezaClient client) : base(client)
        {
        }

        public event Action NewPendingRewardsAvailable;

        /// <summary>
        /// The candidate cache keeps its civ keys here; only the lists under them are emptied.
        /// </summary>
        public override void Reset()
        {
            mAmbassadorBeingSaved = null;
            mCandidateAmbassadors.Clear();
            mLastLoadedAmbassador = null;
            mSelectedAmbassador = null;
        }

        public FAvailableAmbassador SelectedAmbassador
        {
            get { return mSelectedAmbassador; }
            set
            {
                // With no candidates under any civ, the assignment is ignored and the previous
                // selection stays in place.
                if(!mCandidateAmbassadors.HaveCandidates) { return; }
                
                // A value not matching any cached candidate is also ignored silently, so callers
                // cannot tell whether the selection took.
                if(mCandidateAmbassadors.CandidateIsValid(value))
                {
                    mSelectedAmbassador = value;
                }
            }
        }

        public string CurrentOfferedCardName
        {
            get
            {
                if(mLastLoadedAmbassador != null && mLastLoadedAmbassador.CurrentOfferedCard != null)
                {
                    return mLastLoadedAmbassador.CurrentOfferedCard.CardName;
                }
                return null;
            }
        }
        
        public bool HavePendingRewards
        {
            get { return mLastLoadedAmbassador != null && mLastLoadedAmbassador.PendingRewards != null && mLastLoadedAmbassador.PendingRewards.Count > 0; }
        }

        /// <summary>
        /// Builds a new list on each read by converting every pending reward; when there are none
        /// it returns an empty list, not null.
        /// </summary>
        public List<FAmbassadorReward> PendingRewards
        {
            get
            {
                List<FAmbassadorReward> rtnVal = new List<FAmbassadorReward>();
                if(HavePendingRewards)
                {
                    for(int i = 0; i < mLastLoadedAmbassador.PendingRewards.Count; i++)
                    {
                        rtnVal.Add(FAmbassadorReward.CreateFromPending(mLastLoadedAmbassador.PendingRewards[i]));
                    }
                }
                return rtnVal;
            }
        }
        
        public void MakeAvailable(string cardName, int xp, Action callback = null)
        {
            // Without a session the callback still runs, so callers can continue, but nothing is
            // sent.
            if(!Client.HaveSession)
            {
                if(callback != null) { callback(); }
                return;
            }
            
            if(mAmbassadorBeingSaved != null)
            {
                return;
            }
            
            SetAvailableAmbassadorCommand command;
            
            var newCard = new Ambassador.OfferedCard()
            {
                CardName = cardName,
                XP = xp,
                SetDateTimeUtc = FApp.UtcNow
            };

            command = new SetAvailableAmbassadorCommand(newCard);
            // The callback runs whatever the validity; only a Success result changes the held
            // ambassador.
            command.OnExecute((commandResult, validity, details) =>
            {
                if(validity == Validity.Success)
                {
                    Ambassador ambassador = null;
                    if(mLastLoadedAmbassador != null)
                    {
                        // Works on a clone so the previously held instance is not changed in
                        // place; if nothing was loaded, or the clone is not an Ambassador, a fresh
                        // one with empty rewards and use history is built instead.
                        ambassador = mLastLoadedAmbassador.Clone() as Ambassador;
                    }
                    if(ambassador == null)
                    {
                        ambassador = new Ambassador()
                        {
                            CurrentOfferedCard = newCard,
                            PendingRewards = new List<Ambassador.PendingReward>(),
                            PastUsesUtc = new List<DateTime>()
                        };
                    }
                    else
                    {
                        ambassador.CurrentOfferedCard = newCard;
                    }
                    mLastLoadedAmbassador = ambassador;
                }
                
                if(callback != null) { callback(); }
            });
            Client.Call(command);
        }

        /// <summary>
        /// Returns the selection once: a second call returns null until a new candidate is
        /// selected, and the cleared cache means GetAvailable must fetch again.
        /// </summary>
        public FAvailableAmbassador UseSelected()
        {
            FAvailableAmbassador rtnVal = mSelectedAmbassador;
            
            mSelectedAmbassador = null;
            mCandidateAmbassadors.Clear();

            return rtnVal;
        }
        
        public override void OnContextReceived(PlayerContext context)
        {
            Ambassador ambassador = null;
            
            // A null context, or one without an ambassador, leaves all held state unchanged.
            if(context != null) { ambassador = context.Ambassador; }

            if(ambassador != null)
            {
                // If we previously had a context and now we have more pending rewards, we should probably let the GUI know...
                if(mLastLoadedAmbassador != null && NewPendingRewardsAvailable != null)
                {
                    bool shouldRaiseEvent = false;
                    if(ambassador.PendingRewards != null && ambassador.PendingRewards.Count > 0)
                    {
                        if(mLastLoadedAmbassador.PendingRewards == null || mLastLoadedAmbassador.PendingRewards.Count == 0)
                        {
                            shouldRaiseEvent = true;
                        }
                        else
                        {
                            // Any reward not found in the previous list by List.Contains triggers
                            // the event. For example, previous [A] and new [A, B] raises it
                            // because B is missing; new [A] alone does not. The loop does not stop
                            // early, but the event fires at most once.
                            for(int i = 0; i < ambassador.PendingRewards.Count; i++)
                            {
                                if(!mLastLoadedAmbassador.PendingRewards.Contains(ambassador.PendingRewards[i]))
                                {
                                    shouldRaiseEvent = true;
                                }
                            }
                        }
                    }

                    if(shouldRaiseEvent) { NewPendingRewardsAvailable(); }
                }

                mLastLoadedAmbassador = ambassador;
            }
        }
        
        public void GetAvailable(string civ, int limit, Action<List<FAvailableAmbassador>> callback)
        {
            // Before the server is established the callback receives an empty list and nothing is
            // cached.
            if(!FServer.HaveEstablished)
            {
                callback(new List<FAvailableAmbassador>());
                return;
            }
            
            if(mCandidateAmbassadors.HaveCandidatesForCiv(civ))
            {
                // A cache hit hands back the cached list instance itself, not a copy.
                callback(mCandidateAmbassadors.GetCandidatesForCiv(civ));
                return;
            }
                        
            var command = new GetAvailableAmbassadorsCommand();
            // The command carries only the limit; the results are filed under the civ passed to
            // this method.
            command.Limit = limit;
            command.OnExecute((commandResult, validity, details) =>
            {
                var getCommandResult = commandResult as GetAvailableAmbassadorsCommandResult;
                var available = getCommandResult != null ? getCommandResult.AvailableAmbassadors : null;
                // A missing or mistyped result is treated as an empty list, and entries that fail
                // conversion are dropped.
                if(available == null) { available = new List<AvailableAmbassador>(); }

                var candidates = new List<FAvailableAmbassador>(available.Count);
                for(var i = 0; i < available.Count; i++)
                {
                    var candidate = FAvailableAmbassador.CreateFromServer(available[i]);
                    if(candidate != null)
                    {
                        candidates.Add(candidate);
                    }
                }
                // An empty result is stored too, but HaveCandidatesForCiv reports false for it, so
                // the next call fetches again.
                mCandidateAmbassadors.SetCandidatesForCiv(civ, candidates);

                callback(candidates);
            });
            Client.Call(command);

        }
        
        /// <summary>
        /// Maps each civ to its list of candidates; lists are emptied in place rather than removed.
        /// </summary>
        protected class CandidateAmbassadorCache
        {
            protected Dictionary<string, List<FAvailableAmbassador>> mCache = new Dictionary<string, List<FAvailableAmbassador>>();

            public CandidateAmbassadorCache() { }
            
            public bool HaveCandidates
            {
                // Counts candidates across every civ, so a single non-empty list is enough.
                get { return mCache.Sum(item => item.Value.Count) > 0; }
            }
            
            public bool HaveCandidatesForCiv(string civ)
            {
                // True only when the civ has a non-null, non-empty list.
                return mCache.ContainsKey(civ) && mCache[civ] != null && mCache[civ].Count > 0;
            }

            public List<FAvailableAmbassador> GetCandidatesForCiv(string civ)
            {
                return FUtil.Get(mCache, civ);
            }

            public void SetCandidatesForCiv(string civ, List<FAvailableAmbassador> candidates)
            {
                mCache[civ] = candidates;
            }

            /// <summary>
            /// Linear search through all civs, comparing with IsSameCardInstanceAs.
            /// </summary>
            public bool CandidateIsValid(FAvailableAmbassador candidate)
            {
                foreach(var entry in mCache)
                {
                    for(int j = 0; j < entry.Value.Count; j++)
                    {
                        if(entry.Value[j].IsSameCardInstanceAs(candidate))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            
            /// <summary>
            /// Each list is emptied in place, so lists handed out earlier by GetAvailable become
            /// empty for their holders as well.
            /// </summary>
            public void Clear()
            {
                foreach(var entry in mCache)
                {
                    entry.Value.Clear();
                }
            }
        }
    }
}
