/*
 * Bootstraps the online session and exposes the per-area server controllers as static singletons.
 * Init validates the configured "titleId;serverUri" string, builds a persistent client object,
 * creates the controllers and starts the client. EstablishAndFetch authenticates if needed, then
 * FetchPlayerData sends an InitCommand whose result seeds app-wide managers before DataLoaded
 * marks the session established and raises ContextReceived and EstablishedSession. Batch errors,
 * failed authentication and resume all go through RestartGame, which sets the Failed state and
 * hands a ConnectionLostReason to the main menu, creating that page first if it is absent.
 */
using PlayFab;
using UnityEngine;
using System;
using Valleza.Server.Controllers;
using Valleza.Server.Data;
using Valleza.Analytics.Events;
using Valleza.Shared.Commands;
using Valleza.Shared.Data;
using PlayFab.ClientModels;
using System.Collections.Generic;

namespace Valleza.Server
{
    public class FServer
    {
        /// <summary>
        /// Picks how an establish attempt is shown; EstablishAndFetch maps Dialog, Button and
        /// anything else onto the matching Establishing* state.
        /// </summary>
        public enum VisualEstablishMode
        {
            None,
            Dialog,
            Button
        }

        /// <summary>
        /// Goes to an Establishing* value in EstablishAndFetch, to Established in DataLoaded, to
        /// Failed in RestartGame, and back to NotEstablished in Reconnect.
        /// </summary>
        public enum EstablishState
        {
            NotEstablished,
            EstablishingSilently,
            EstablishingWithDialog,
            EstablishingWithButton,
            Established,
            Failed
        }



        const bool sServerEnabledDefault = true;
        const string sServerEnabledFilename = "OnlineMode.txt";

        /// <summary>
        /// Opened by HUDAvailable and closed by DataLoaded, so it outlives a single call; it is
        /// null whenever no wait dialog is showing.
        /// </summary>
        protected static FPageOkDialog mConnectingDialog = null;
        protected static VisualEstablishMode mDefaultVisualEstablishMode = VisualEstablishMode.Button;

        protected static EstablishState mCurrentEstablishState = EstablishState.NotEstablished;
        /// <summary>
        /// Unset until the first EnableServer read, which fills it with the compile-time default.
        /// </summary>
        private static bool? mEnableServer;

        /// <summary>
        /// DataLoaded raises ContextReceived first and EstablishedSession second, so subscribers of
        /// the latter can rely on controllers already holding the new context.
        /// </summary>
        public static event System.Action EstablishedSession;
        public static event System.Action ResetControllers;
        public static event Action<PlayerContext> ContextReceived;
        public static event Action<PlayerDelta, Command> DeltaReceived;

        public static FAmbassadorController Ambassador { get; protected set; }
        public static FAuthController Auth { get; protected set; }
        public static FContentController Content { get; protected set; }
        public static FGameController Game { get; protected set; }
        public static FGuildController Guild { get; protected set; }
        public static FPlayerController Player { get; protected set; }
        public static FLeaderboardController Leaderboard { get; protected set; }
        public static VallezaClient Client { get; protected set; }

        public static VisualEstablishMode DefaultVisualEstablishMode
        {
            get { return mDefaultVisualEstablishMode; }
        }

        public static EstablishState CurrentEstablishState
        {
            get { return mCurrentEstablishState; }
        }

        public static bool HaveEstablished
        {
            get { return mCurrentEstablishState == EstablishState.Established; }
        }

        public static bool EnableServer
        {
            // Lazily resolves the flag, so with nothing else assigning the field the getter
            // returns true.
            get
            {
                if (!mEnableServer.HasValue)
                    mEnableServer = sServerEnabledDefault;
                return mEnableServer == true;
            }
            set { ; }
        }

        /// <summary>
        /// Expects FConfig.VallezaServerString as "titleId;serverUri" with exactly one semicolon;
        /// any other count throws before anything is created.
        /// </summary>
        public static void Init()
        {
            CheckForLocalServer();

            String[] split = FConfig.VallezaServerString.Split(';');
            if (split.Length != 2)
            {
                throw new Exception("VallezaServerString format: [TITLE_ID];[SERVER_URI]");
            }

            PlayFabSettings.TitleId = split[0];

            var gameObject = new GameObject("Server");
            // Unity keeps this object across scene loads, so the client component and its session
            // survive level changes.
            GameObject.DontDestroyOnLoad(gameObject);

            Client = gameObject.AddComponent<VallezaClient>();
            Client.ServerUri = split[1];
            // The configured URI is kept separately so Reconnect can put ServerUri back after it
            // has been changed.
            Client.OriginalServerUri = split[1];

            // Must follow the Client assignment because each controller stores the client it is
            // given in its constructor.
            CreateControllers();

            // Subscribed before the client starts, so errors from the first requests already reach
            // OnBatchError.
            Client.BatchErrorEvent += OnBatchError;

            StartClient();
        }

        public static void StartClient()
        {
            if (Client != null)
                Client.Start();
        }

        public static void Startup()
        {
            EstablishAndFetch(true);
        }

        public static void Resume()
        {
            // Resuming is handled as an OutOfSync connection loss without a dialog, so the main
            // menu drives the reconnect.
            RestartGame(ConnectionLostReason.OutOfSync, true);
        }

        public static void ApplyDelta(PlayerDelta delta, Command context)
        {
            // A null delta is dropped silently, and nothing is raised when no controller has
            // subscribed.
            if (null != DeltaReceived && null != delta)
            {
                DeltaReceived(delta, context);
            }
        }

        public static void Reconnect()
        {
            // Clearing state, URI and client before raising ResetControllers means controllers
            // reset against a fresh client before the new establish attempt begins.
            mCurrentEstablishState = EstablishState.NotEstablished;
            Client.ServerUri = Client.OriginalServerUri;
            Client.Reset();

            ResetControllers();

            EstablishAndFetch(true);
            
            // The main menu is created on demand and its buttons refreshed once the new establish
            // attempt has started.
            if (FApp.HUD != null)
            {
                if (FApp.HUD.PageMainMenu == null)
                {
                    FApp.HUD.PageMainMenu = new FPageMainMenu("MainMenu");
                    FApp.HUD.PageMainMenu.Initialize();
                }

                FApp.HUD.PageMainMenu.UpdateButtonState();
            }
        }

        public static void HUDAvailable()
        {
            // Only acts during a dialog-style establish, showing the spinner that DataLoaded later
            // closes once the HUD exists.
            if (mCurrentEstablishState == EstablishState.EstablishingWithDialog)
            {
                mConnectingDialog = FApp.HUD.OpenWaitDialog(FLoc.GetString("Connecting", false), FLoc.GetString("Connecting", false), null, FPageOkDialog.Styles.Normal, FUIPage.TransitionStyles.Fade, false);
                mConnectingDialog.TurnOnSpinner();
            }
        }

        public static void ClearProgress(Player newPlayer = null, System.Action callback = null)
        {
            // Without a session nothing is sent and the callback runs at once.
            if (!Client.HaveSession)
            {
                if (callback != null)
                    callback();
                return;
            }

            ResetCommand command = new ResetCommand();
            command.NewPlayer = newPlayer;
            // The handler ignores validity, so controllers reset and the callback runs whatever
            // the server answered.
            command.OnExecute((CommandResult commandResult, Validity validity, string details) =>
            {
                if (ResetControllers != null)
                    ResetControllers();

                if (callback != null)
                    callback();
            });
            Client.Call(command);
        }

        protected static void CreateControllers()
        {
            Ambassador = new FAmbassadorController(Client);
            Auth = new FAuthController(Client);
            Content = new FContentController(Client);
            Game = new FGameController(Client);
            Guild = new FGuildController(Client);
            Player = new FPlayerController(Client);
            Leaderboard = new FLeaderboardController(Client);
        }

        /// <summary>
        /// Sets the establishing state, then either reuses the existing session or authenticates
        /// first; failed authentication restarts with reason Unknown and still invokes the
        /// callback.
        /// </summary>
        protected static void EstablishAndFetch(bool enableConnectingDialog, Action callback = null)
        {
            // The controllers were never created, this has to be a dev build that skips Server startup
            if (Auth == null)
            {
                if (callback != null)
                    callback();
                return;
            }

            if (enableConnectingDialog)
            {
                // With the default Button mode this yields EstablishingWithButton, which
                // DataLoaded later answers by refreshing the main menu buttons.
                switch (mDefaultVisualEstablishMode)
                {
                    case VisualEstablishMode.Dialog:
                        mCurrentEstablishState = EstablishState.EstablishingWithDialog;
                        break;
                    case VisualEstablishMode.Button:
                        mCurrentEstablishState = EstablishState.EstablishingWithButton;
                        break;
                    default:
                        mCurrentEstablishState = EstablishState.EstablishingSilently;
                        break;
                }
            }
            else
            {
                mCurrentEstablishState = EstablishState.EstablishingSilently;
            }
            
            if (Client.HaveSession)
            {
                FetchPlayerData(callback);
            }
            else
            {
                Auth.Establish((haveSession) =>
                {
                    if (haveSession)
                    {
                        FetchPlayerData(callback);
                    }
                    else
                    {
                        RestartGame(ConnectionLostReason.Unknown);
                        if (callback != null)
                            callback();
                    }
                });
            }
        }

        /// <summary>
        /// Returns without calling back when not logged in; success reports true and most errors
        /// report false.
        /// </summary>
        public static void LinkFacebookOrReestablish(System.Action<bool> callback = null)
        {
            if (!FFacebook.IsLoggedIn())
                return;

            var request = new LinkFacebookAccountRequest();
            request.AccessToken = FFacebook.AccessToken;
            PlayFabClientAPI.LinkFacebookAccount(request,
                                                 (linkResult) =>
                                                 {
                                                     if (callback != null) callback(true);
                                                 },
                                                 (error) =>
                                                 {
                                                     // For these two codes the session is cleared and the
                                                     // main menu takes a ReestablishRequested loss
                                                     // without a dialog; the callback is not invoked on
                                                     // this path.
                                                     if (error.Error == PlayFabErrorCode.AccountAlreadyLinked ||
                                                         error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
                                                     {
                                                         Client.ClearSession();

                                                         if (FApp.HUD != null)
                                                         {
                                                             if (FApp.HUD.PageMainMenu == null)
                                                             {
                                                                 FApp.HUD.PageMainMenu = new FPageMainMenu("MainMenu");
                                                                 FApp.HUD.PageMainMenu.Initialize();
                                                             }

                                                             FApp.HUD.PageMainMenu.HandleConnectionLost(ConnectionLostReason.ReestablishRequested, true);
                                                         }
                                                     }
                                                     else
                                                     {
                                                         if (callback != null) callback(false);
                                                     }
                                                 });
        }

        /// <summary>
        /// Sends an InitCommand and applies its result to app-wide state before handing the player
        /// context to DataLoaded.
        /// </summary>
        protected static void FetchPlayerData(System.Action callback = null)
        {
            InitCommand command = new InitCommand();
            command.OnExecute((CommandResult commandResult, Validity validity, string details) =>
            {
                // Runs before the result is checked, so the client is reset even when the result
                // turns out unusable.
                Client.Reset();
                InitCommandResult initResult = commandResult as InitCommandResult;

                PlayerContext playerContext = initResult == null ? null : initResult.PlayerState;
                // Without a player context the handler returns before DataLoaded, so the state
                // keeps its establishing value and the callback is not run.
                if (playerContext == null)
                    return;

                if (!string.IsNullOrEmpty(playerContext.ExperimentGroup))
                {
                    FApp.PlayerData.SetDeltaDnaABTestGroup(playerContext.ExperimentGroup);
                }

                FApp.ServerTunedVariableManager.FillCurrent(initResult.ServerTunedVariables);
                FApp.GuildRewardManager.Init(initResult.SeasonStartDate.ToUniversalTime(), initResult.SeasonLengthMinutes);

                // Guard against null name
                if (!FUtil.Valid(initResult.PlayerState.Player.PlayerName))
                {
                    // A standard GUID string has 36 characters; keeping the first 25 gives the
                    // first four groups plus one character, e.g. "xxxxxxxx-xxxx-xxxx-xxxx-x".
                    string display = Guid.NewGuid().ToString().Remove(25);
                    Auth.SetDisplayName(display, true);
                    initResult.PlayerState.Player.PlayerName = display;
                }

                FApp.UtcNow = initResult.UtcNow.ToUniversalTime();
                FApp.InitTime = initResult.UtcNow.ToUniversalTime();
                // By this point the name has been repaired if invalid, so this call always
                // receives a valid name.
                Auth.SetDisplayName(initResult.PlayerState.Player.PlayerName, false);

                if (initResult.SlotsReplaced != null)
                {
                    // Sends a NewPVPOpponent analytics event for each replaced slot that still has
                    // an opponent; slots with no opponent are skipped.
                    foreach (int slot in initResult.SlotsReplaced)
                    {
                        FCandidateOpponent opponent = Player.GetOpponent(slot);
                        if (opponent != null)
                        {
                            var evt = new NewPVPOpponent();
                            evt.SetData(opponent.Level,
                                        0,
                                        0,
                                        opponent.HumanOpponent);
                            evt.Send();
                        }
                    }
                }

                DataLoaded(playerContext, callback);
            });
            Client.Call(command);
        }

        /// <summary>
        /// Sets Established before raising ContextReceived so handlers already see HaveEstablished
        /// as true; the previous state decides whether the dialog closes or the menu buttons
        /// refresh.
        /// </summary>
        protected static void DataLoaded(PlayerContext context, System.Action callback = null)
        {
            EstablishState oldState = CurrentEstablishState;
            mCurrentEstablishState = EstablishState.Established;

            if (ContextReceived != null)
                ContextReceived(context);

            switch (oldState)
            {
                case EstablishState.EstablishingWithDialog:
                    if (mConnectingDialog != null)
                    {
                        mConnectingDialog.TurnOffSpinner();
                        mConnectingDialog.Close();
                        mConnectingDialog = null;
                    }
                    break;

                case EstablishState.EstablishingWithButton:
                    if (FApp.HUD != null)
                    {
                        if (FApp.HUD.PageMainMenu == null)
                        {
                            FApp.HUD.PageMainMenu = new FPageMainMenu("MainMenu");
                            FApp.HUD.PageMainMenu.Initialize();
                        }

                        FApp.HUD.PageMainMenu.UpdateButtonState();
                    }
                    break;
            }

            if (EstablishedSession != null)
                EstablishedSession();

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Maps the HTTP-style status to a reason: 401 with "Expired Session" gives ExpiredSession
        /// and otherwise NoConnection, 426 UpgradeRequired, 408 TimedOut, 0 NoConnection; any other
        /// status such as 500, or a null error, gives OutOfSync.
        /// </summary>
        protected static void OnBatchError(ResponseError error)
        {
            if (error == null)
            {
                RestartGame(ConnectionLostReason.OutOfSync);
                return;
            }

            ConnectionLostReason reason = ConnectionLostReason.OutOfSync;
            switch (error.Status)
            {
                case 401: // Unauthorized call

                    // Special case, expired token
                    if (FUtil.Valid(error.Message) && error.Message.Contains("Expired Session"))
                    {
                        reason = ConnectionLostReason.ExpiredSession;
                    }
                    else // Invalid authentication
                    {
                        reason = ConnectionLostReason.NoConnection;
                    }

                    break;

                case 426: // Upgrade required
                    reason = ConnectionLostReason.UpgradeRequired;
                    break;

                case 408: // Client timed out
                    reason = ConnectionLostReason.TimedOut;
                    break;

                case 0: // Failed to connect
                    reason = ConnectionLostReason.NoConnection;
                    break;
            }

            RestartGame(reason);
        }

        public static void RestartGame(ConnectionLostReason reason = ConnectionLostReason.Unknown, bool skipDialog = false)
        {
            // The state becomes Failed even when no HUD exists to show the loss.
            mCurrentEstablishState = EstablishState.Failed;

            if (FApp.HUD != null)
            {
                if (FApp.HUD.PageMainMenu == null)
                {
                    FApp.HUD.PageMainMenu = new FPageMainMenu("MainMenu");
                    FApp.HUD.PageMainMenu.Initialize();
                }

                FApp.HUD.PageMainMenu.HandleConnectionLost(reason, skipDialog);
            }
        }

        /// <summary>
        /// Passed to the main menu's HandleConnectionLost to say why the session ended.
        /// </summary>
        public enum ConnectionLostReason
        {
            Unknown,
            OutOfSync,
            UpgradeRequired,
            ExpiredSession,
            NoConnection,
            ReestablishRequested,
            TimedOut
        }

        protected static void CheckForLocalServer()
        {
        }

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are compiled out unless
        /// the DEBUG_SERVER symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_SERVER")]
        public static void Log(string message, Exception exception = null)
        {
            if (exception != null)
                message += "\n" + exception.Message + "\n" + exception.StackTrace;
        }
    }
}
