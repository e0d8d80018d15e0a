/*
 * Queues game commands into numbered batches and posts them as JSON to a game server once a user
 * session has been obtained through PlayFab. Call adds to the current batch, and Update, run by
 * Unity each frame as well as after every Call, either sends that batch or polls the one in
 * flight. At most one batch is in flight at a time. The response is then turned into per-command
 * results, or into an error raised through events. The session ticket from Login becomes the
 * Authorization header of every send. The serializer settings restrict polymorphic type names to
 * the executing assembly and the assemblies it references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Valleza.Shared.Commands;
using Valleza.Shared.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PlayFab.ClientModels;
using PlayFab;
using UnityEngine;

namespace Valleza.Server
{
	public class VallezaClient : MonoBehaviour
	{
		/// <summary>
		/// Shared by all instances, so batch ids rise across every client in the process, starting
		/// at 0.
		/// </summary>
		protected static int 							sNextBatchId = 0;

		/// <summary>
		/// Counts consecutive redirect replies; any non-redirect reply resets it to 0.
		/// </summary>
		protected int									mRedirectCount 			= 0;
		private string 									mDeviceIdSuffix;
		private string 									mDeviceIdOverride;
		/// <summary>
		/// Null when the configured timeout is zero or negative; this is what StartSending
		/// receives.
		/// </summary>
		protected TimeSpan?								mRequestTimeout; 
		/// <summary>
		/// A batch with no unpredictable commands waits until it is older than five seconds, unless
		/// a send is forced.
		/// </summary>
		protected TimeSpan								mBatchTimeout 			= new TimeSpan(0, 0, 5);

		/// <summary>
		/// The pending HTTP request for mSendingBatch; polled, not awaited.
		/// </summary>
		protected WWW									mWWW;
		protected CommandBatch							mCurrentBatch;
		protected CommandBatch							mSendingBatch;

		/// <summary>
		/// TypeNameHandling.Auto writes type names for polymorphic members, and the binder limits
		/// which of those names may be turned back into types.
		/// </summary>
		public static JsonSerializerSettings			JsonSettings 			= new JsonSerializerSettings()
		{
			Binder = new JsonSerializationBinder() ,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor ,
			ContractResolver = new IgnoreDataMemberContractResolver(),
			DefaultValueHandling = DefaultValueHandling.Ignore,
			NullValueHandling = NullValueHandling.Ignore,
			PreserveReferencesHandling = PreserveReferencesHandling.None,
			TypeNameHandling = TypeNameHandling.Auto
		};
			
		public event Action<string, Dictionary<string,string>, string>		RequestSendEvent;
		public event Action<string>											ResponseReceivedEvent;
		public event Action<ResponseError>									BatchErrorEvent;
		public event Action<string, int>									RequestErrorEvent;
		/// <summary>
		/// Set by ClearBatchThenExecute and cleared as soon as it has been invoked.
		/// </summary>
		protected event Action												OnSpecialClearFinish;

		#region Properties

		public string														ServerUri							{ get; set; }
		public string														OriginalServerUri					{ get; set; }
		public PlayerInfo													CurrentPlayer						{ get; protected set; }
		public string														LoginErrorText						{ get; protected set; }

		public bool HaveSession
		{
			get
			{
				// Set only by a successful login and cleared by ClearSession.
				return SessionToken != null;
			}
		}

		public string														SessionToken						{ get; protected set; }

		#endregion

		public VallezaClient()
		{
			if (FConfig.RequestTimeout > 0)
			{
				mRequestTimeout = new TimeSpan(0, 0, FConfig.RequestTimeout);
			}
			else
			{
				mRequestTimeout = null;
			}

			// Both handlers are empty, so these subscriptions only guarantee each event has at
			// least one listener.
			BatchErrorEvent += ReportBatchErrorEvent ;
			RequestErrorEvent += ReportRequestError ;
		}

		public void SetDeviceIdOverride(string deviceId)
		{
			mDeviceIdOverride = deviceId;
		}

		public void SetDeviceIdSuffix(string suffix)
		{
			mDeviceIdSuffix = suffix;
		}

		public void Start()
		{

		}

		public void Reset()
		{
			mWWW = null;
			mCurrentBatch = null;
			mSendingBatch = null;
		}

		public void ClearSession()
		{
			SessionToken = null;

			// Drops queued and in-flight batches without sending them, so their commands never get
			// results.
			Reset();
		}

		/// <summary>
		/// Both login routes share these two callbacks, so success always stores the ticket,
		/// initializes telemetry and reports true.
		/// </summary>
		public void Login(Action<bool> callback)
		{
			PlayFab.ErrorCallback errorCallback = (PlayFabError error) =>
			{
				this.LoginErrorText = error.ErrorMessage;
				callback(false);
			};

			PlayFabClientAPI.LoginWithAndroidDeviceIDCallback loginCallback = ((LoginResult loginResult) =>
			{
				LoginErrorText = string.Empty;
				// The player record holds only the PlayFab id here.
				CurrentPlayer = new PlayerInfo() {PlayFabId = loginResult.PlayFabId};
				SessionToken = loginResult.SessionTicket;
				
				FTelemetryDdnaInitializer.Init();

				callback(true);
			});

			// Facebook login is tried when Facebook reports a login. It does not create an
			// account, while the device-id route does.
			if (FFacebook.IsLoggedIn())
			{
				LoginUsingFacebook(callback, loginCallback, errorCallback);
			}
			else
			{
				LoginUsingDeviceID(callback, loginCallback, errorCallback);
			}
		}

		protected void LoginUsingFacebook(Action<bool> callback, PlayFabClientAPI.LoginWithAndroidDeviceIDCallback loginCallback, PlayFab.ErrorCallback errorCallback)
		{
			LoginWithFacebookRequest request = new LoginWithFacebookRequest { AccessToken = FFacebook.AccessToken, CreateAccount = false };
			PlayFabClientAPI.LoginWithFacebookCallback myCallback = delegate(LoginResult result)
			{
				if (loginCallback != null)
				{
					loginCallback(result);
				}
			};
			PlayFabClientAPI.LoginWithFacebook(request, myCallback, errorCallback);
		}

		protected void LoginUsingDeviceID(Action<bool> callback, PlayFabClientAPI.LoginWithAndroidDeviceIDCallback loginCallback, PlayFab.ErrorCallback errorCallback)
		{
			string deviceId;

			// Example: override "abc" with suffix "2" gives the id "abc_2". Without an override,
			// the player's GUID string is used instead.
			if (mDeviceIdOverride == null)
			{
				deviceId = FApp.PlayerData.PlayerGuid.ToString();
			}
			else
			{
				deviceId = mDeviceIdOverride;
			}

			if (mDeviceIdSuffix != null)
			{
				deviceId = deviceId + "_" + mDeviceIdSuffix;
			}

			LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest()
			{
				AndroidDevice = SystemInfo.deviceModel,
				AndroidDeviceId = deviceId,
				CreateAccount = true
			};

			PlayFabClientAPI.LoginWithAndroidDeviceID(request, loginCallback, errorCallback);
		}

		/// <summary>
		/// Returns -1 for a null command; otherwise returns the id of the batch the command joined,
		/// which BatchExists can test later.
		/// </summary>
		public int Call(Command command)
		{
			if (command == null)
			{
				// NULL delta and commands are valid, but create nulls in the command batch list.
				return -1;
			}

			if (mCurrentBatch == null)
			{
				// A new batch is opened lazily on the first command after the previous batch moved
				// to sending.
				mCurrentBatch = new CommandBatch(sNextBatchId++);
				mCurrentBatch.InitTime = FApp.InitTime;
			}

			int batchId = mCurrentBatch.Id;

			command.UtcNow = FApp.UtcNow;

			mCurrentBatch.AddCommand(command);

			// Running Update here lets an unpredictable command go out immediately instead of
			// waiting for the next frame.
			Update();

			return batchId;
		}

		/// <summary>
		/// Polling comes first so that a finished request frees the slot and the current batch can
		/// go out in the same pass.
		/// </summary>
		private void Update()
		{
			if (mSendingBatch != null)
			{
				CheckForBatchResponse();
			}

			if (mCurrentBatch != null)
			{
				SendBatchIfNeeded();
			}
		}

		public bool HasOutstandingBatch()
		{
			return mSendingBatch != null;
		}

		public bool BatchExists(int batchId)
		{
			return 
				(mCurrentBatch != null && mCurrentBatch.Id == batchId) ||
				(mSendingBatch != null && mSendingBatch.Id == batchId);
		}

		public void SendBatchIfNeeded(bool forceSend = false)
		{
			// Only one batch may be in flight; new commands accumulate in mCurrentBatch until the
			// response arrives.
			if (mSendingBatch != null)
			{
				return;
			}

			if (mCurrentBatch == null)
			{
				return;
			}

			if (mCurrentBatch.ContainsUnpredictableCommands)
			{
				SendCurrentBatch();
			}
			else
			if (mCurrentBatch.Age > mBatchTimeout)
			{
				SendCurrentBatch();
			}
			else
			if (forceSend)
			{
				SendCurrentBatch();
			}
		}

		/// <summary>
		/// If nothing is queued or in flight, onFinish runs at once. Otherwise onDelay runs, and
		/// batches are flushed back to back until both slots are empty. ResponseReceivedEvent fires
		/// before the results are applied, so onFinish can run before the last batch's commands are
		/// invoked.
		/// </summary>
		public void ClearBatchThenExecute(Action onDelay, Action onFinish)
		{
			OnSpecialClearFinish = onFinish;

			if (mSendingBatch == null && mCurrentBatch == null)
			{
				if (OnSpecialClearFinish != null)
				{
					OnSpecialClearFinish();
				}

				OnSpecialClearFinish = null;
			}
			else
			{
				if (onDelay != null)
				{
					onDelay();
				}

				// Removing before adding keeps repeated calls from subscribing the handlers twice.
				ResponseReceivedEvent -= KickNextBatch;
				ResponseReceivedEvent += KickNextBatch;
				BatchErrorEvent -= KickNextBatchOnError;
				BatchErrorEvent += KickNextBatchOnError;

				SendBatchIfNeeded(true);
			}
		}

		/// <summary>
		/// Runs after mSendingBatch has been cleared, so a forced send here moves any queued batch
		/// straight into flight.
		/// </summary>
		protected void KickNextBatch(string response)
		{
			if (mSendingBatch == null && mCurrentBatch == null)
			{
				if (OnSpecialClearFinish != null)
				{
					OnSpecialClearFinish();
				}

				OnSpecialClearFinish = null;

				ResponseReceivedEvent -= KickNextBatch;
				// Unsubscribes so that later responses no longer drive flushing.
				BatchErrorEvent -= KickNextBatchOnError;
			}
			else
			{
				SendBatchIfNeeded(true);
			}
		}
			
		private void KickNextBatchOnError(ResponseError error)
		{
			KickNextBatch(null);
		}

		protected void SendCurrentBatch()
		{
			// While the build number is negative, the batch stays current and is tried again on a
			// later Update.
			if (FVersionInfo.CoreBuildNumber < 0)
			{
				// Trying to send batch before version number has been set...
				return;
			}

			mSendingBatch = mCurrentBatch;
			mCurrentBatch = null;

			SendBatch(mSendingBatch);
		}

		protected void SendBatch(CommandBatch batch)
		{
			// The JSON body goes through the shared settings, so members marked IgnoreDataMember
			// are left out and default or null values are omitted.
			string body = JsonConvert.SerializeObject(batch, Formatting.None, JsonSettings);
			string fullUrl = ServerUri + "/api/v1/command";
			int minClientVersion = FVersionInfo.CoreBuildNumber;

			Dictionary<string, string> headers = new Dictionary<string, string>
			{
				{ "Content-type", "application/json" },
				{ "Authorization", "Basic " + SessionToken },
				{ "MinClientVersion", minClientVersion.ToString() },
				{ "X-DeltaDnaPlatform", DeltaDNA.DDNA.Instance.Platform },
				{ "X-DeltaDnaSessionID", DeltaDNA.DDNA.Instance.SessionID },
				{ "X-DeltaDnaEnvironmentKey", DeltaDNA.DDNA.Instance.EnvironmentKey }
			};

			if (FConfig.ServerDebugKey != null)
			{
				headers.Add("X-ServerDebugKey", FConfig.ServerDebugKey);
			}

			// Subscribers see the exact URL, headers and body before the request starts.
			if (RequestSendEvent != null)
			{
				RequestSendEvent(fullUrl, headers, body);
			}

			// Called again when a redirect resends the same batch, before the new request is
			// created.
			batch.StartSending(mRequestTimeout);

			mWWW = new WWW(fullUrl, Encoding.UTF8.GetBytes(body.ToCharArray()), headers);
		}

		/// <summary>
		/// A null result means a transport or parse failure, and a failed result is turned into a
		/// status-0 error. In both cases only BatchErrorEvent fires and the commands are never
		/// invoked.
		/// </summary>
		protected void HandleBatchResponse(CommandBatch sentBatch, CommandBatchResult batchResult, ResponseError batchError)
		{
			if (batchResult == null)
			{
				if (BatchErrorEvent != null)
				{
					BatchErrorEvent(batchError);
				}

				return;
			}

			if (!batchResult.Success)
			{
				batchError = new ResponseError() { Message = batchResult.Error, Status = 0 };

				if (BatchErrorEvent != null)
				{
					BatchErrorEvent(batchError);
				}

				return;
			}

			if (batchResult.CommandResults != null)
			{
				// Results are matched to commands by position: the i-th result applies its delta
				// and then invokes the i-th command of the sent batch.
				for (int i = 0; i < batchResult.CommandResults.Count; ++i)
				{
					CommandResult r = batchResult.CommandResults[i];
					Command c = sentBatch.Commands[i];

					FServer.ApplyDelta(r.Delta, c);

					c.Invoke(r, r.Validity, r.Details);
				}
			}
		}

		protected void CheckForBatchResponse()
		{
			if (mWWW == null)
			{
				return;
			}

			if (mWWW.isDone)
			{
				string responseHeaderStatus;
				int responseStatus = 0;

				responseHeaderStatus = null;
				// A status line such as "HTTP/1.1 200 OK" splits on spaces, and the second piece
				// "200" is parsed. A missing or unparsable piece leaves 0.
				if (mWWW.responseHeaders != null && mWWW.responseHeaders.TryGetValue("STATUS", out responseHeaderStatus))
				{
					string[] split = responseHeaderStatus.Split(new char[] { ' ' });
					int.TryParse(split.Skip(1).FirstOrDefault(), out responseStatus);
				}

				// A 200 reply whose body reads "Redirect:X/" resends the same batch to "X". After
				// the sixth consecutive redirect, the reply falls through and is handled as an
				// ordinary response.
				if (responseStatus == 200 && FUtil.Valid(mWWW.text) && mWWW.text.StartsWith("Redirect:"))
				{
					string newAddress = mWWW.text.Replace("Redirect:", string.Empty);

					// Kill a trailing slash.
					if (newAddress.EndsWith("/"))
					{
						newAddress = newAddress.Remove(newAddress.Length - 1);
					}

					mRedirectCount++;
					if (mRedirectCount <= 5)
					{
						ServerUri = newAddress;

						if (mSendingBatch != null)
						{
							// Process newly redirected address.
							SendBatch(mSendingBatch);
						}

						return;
					}
				}
				else
				{
					mRedirectCount = 0;
				}

				// The sending slot is cleared before any event fires, so handlers can start the
				// next batch.
				CommandBatch sendingBatch = mSendingBatch;
				mSendingBatch = null;

				if (mWWW.error != null)
				{
					if (responseStatus == 0)
					{
						// maybe error contains the status?
						try
						{
							// An error such as "404 Not Found" yields 404. With no space, IndexOf
							// returns -1, Substring throws, and the status stays 0.
							int.TryParse(mWWW.error.Substring(0, mWWW.error.IndexOf(" ")), out responseStatus);
						}
						catch (Exception)
						{
						}
					}

					if (RequestErrorEvent != null)
					{
						RequestErrorEvent(mWWW.error, responseStatus);
					}

					// The raw status header is preferred as the message when present, because it
					// carries the server's status text.
					string error = FUtil.Valid(responseHeaderStatus) ? responseHeaderStatus : mWWW.error;
					ResponseError serverError = new ResponseError() { Message = error, Status = responseStatus };

					CommandBatchResult batchResult = null;

					mWWW.Dispose();
					mWWW = null;

					HandleBatchResponse(sendingBatch, batchResult, serverError);
				}
				else
				{
					string json = mWWW.text;

					mWWW.Dispose();
					mWWW = null;

					if (ResponseReceivedEvent != null)
					{
						ResponseReceivedEvent(json);
					}

					CommandBatchResult batchResult;
					ResponseError error;
					try
					{
						// A body that cannot be deserialized becomes a status-0 error carrying the
						// exception message.
						batchResult = JsonConvert.DeserializeObject<CommandBatchResult>(json, JsonSettings);
						error = null;
					}
					catch (Exception e)
					{
						error = new ResponseError() { Message = e.Message, Status = 0 };
						batchResult = null;
					}

					HandleBatchResponse(sendingBatch, batchResult, error);
				}
			}
			else
			{
				// While the request is unfinished, only the batch's own timeout ends it. It is
				// reported with a synthesized 408 status, and the request is dropped rather than
				// disposed.
				if (mSendingBatch.HasTimedOut())
				{
					int status = 408;
					string message = string.Format("Request containing {0} commands timed out at {1} after {2} with {3} commands in pending batch",
							mSendingBatch.CommandCount, DateTime.UtcNow.ToString(), mSendingBatch.TimeSinceSend(), mCurrentBatch != null ? mCurrentBatch.CommandCount : 0);

					if (RequestErrorEvent != null)
					{
						RequestErrorEvent(message, status);
					}

					ResponseError serverError = new ResponseError() { Message = message, Status = status };

					CommandBatchResult batchResult = null;

					CommandBatch sentBatch = mSendingBatch;
					mSendingBatch = null;
					mWWW = null;

					HandleBatchResponse(sentBatch, batchResult, serverError);
				}
			}
		}

		protected void ReportBatchErrorEvent(ResponseError error)
		{
		}

		protected void ReportRequestError(string message, int status)
		{
		}

		/// <summary>
		/// Builds a curl command line equivalent to the request from the same URL, headers and body
		/// that RequestSendEvent supplies.
		/// </summary>
		protected void LogRequestSend(string url, Dictionary<string, string> headers, string body)
		{
			string curl = "curl -v -XPOST";

			foreach (var i in headers)
			{
				curl += string.Format(" -H '{0}: {1}'", i.Key, i.Value);
			}

			curl += string.Format(" -d '{0}'", body);
			curl = curl + " " + url;
			
			curl += "\n";

		}

		protected void LogRequestResponse(string response)
		{
		}

		/// <summary>
		/// Type names without a "System" prefix are resolved against the executing assembly,
		/// whatever assembly the JSON named. Any resolved type whose assembly, element type or
		/// generic arguments fall outside the known set is rejected with an exception.
		/// </summary>
		public class JsonSerializationBinder : SerializationBinder
		{
			private string mAssemblyName;
			private HashSet<string> mKnownAssemblies;

			public JsonSerializationBinder()
			{
				Assembly executing = Assembly.GetExecutingAssembly();
				mAssemblyName = executing.FullName;

				// The known set holds the simple names of the executing assembly and of each
				// assembly it references.
				mKnownAssemblies = new HashSet<string>();
				mKnownAssemblies.Add(executing.GetName().Name);
				foreach (AssemblyName reference in executing.GetReferencedAssemblies())
				{
					mKnownAssemblies.Add(reference.Name);
				}
			}

			private bool IsKnownType(Type type)
			{
				// Arrays and other element-bearing types are judged by their element type. For
				// example, Command[] is checked as Command.
				if (type.HasElementType)
				{
					return IsKnownType(type.GetElementType());
				}

				if (!mKnownAssemblies.Contains(type.Assembly.GetName().Name))
				{
					return false;
				}

				if (type.IsGenericType)
				{
					foreach (Type argument in type.GetGenericArguments())
					{
						if (!IsKnownType(argument))
						{
							return false;
						}
					}
				}

				return true;
			}

			public override Type BindToType(string assemblyName, string typeName)
			{
				// Only Valleza namespaces contain custom types, all bind to executing assemlby.
				if (!typeName.StartsWith("System"))
				{
					assemblyName = mAssemblyName;
				}

				// An unresolvable name returns null without the known-assembly check.
				Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));

				if (type != null && !IsKnownType(type))
				{
					throw new JsonSerializationException(string.Format("Type '{0}, {1}' is not permitted.", typeName, assemblyName));
				}

				return type;
			}

			public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
			{
				// Writes full assembly-qualified names, which BindToType maps back to the
				// executing assembly for non-System types.
				assemblyName = serializedType.Assembly.FullName;
				typeName = serializedType.FullName;
			}
		}

		public class IgnoreDataMemberContractResolver : DefaultContractResolver
		{
			public IgnoreDataMemberContractResolver()
			{
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);

				// Inherited IgnoreDataMember attributes count too, because the inherit flag is
				// true.
				if (member.GetCustomAttributes(typeof(IgnoreDataMemberAttribute), true).Length > 0)
				{
					property.Ignored = true;
				}

				return property;
			}
		}
	}

	/// <summary>
	/// Status is the HTTP status when one could be found, 408 for a client-side timeout, and 0 when
	/// no status is known.
	/// </summary>
	public class ResponseError
	{
		public ResponseError()
		{
		}

		public int    Status { get; set; }
		public string Message { get; set; }
	}
}
