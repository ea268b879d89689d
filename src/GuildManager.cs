/*
 * Client-side state and request layer for guild features. It holds the current guild, the player's
 * guild status, the member list, join requests and a persisted notification counter, and it turns
 * each guild action into a network operation run through WWWManager. Every Request method first
 * stores a success closure and a failure closure in the two shared callback fields. It then either
 * retries through WWWManager or builds a new operation and starts it, and WWWSuccess or Complete
 * later hands the outcome to whichever closures are stored at that moment. Several results are
 * cached for one minute of server time, and mutating requests clear those caches so the next read
 * goes to the network.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildManager : MonoBehaviour, WWWManagerDelegate, WWWOperationDelegate {
	
	const string TAG = "GuildManager";
	
	/* event */
#region[event]
	System.Action<WWWOperation> whenSuccess;
	/// <summary>
	/// Only one pair of handlers exists, so issuing any request overwrites handlers still waiting
	/// from an earlier one. WWWSuccess and Complete null both fields before running a handler, so a
	/// handler that starts a follow-up request keeps the new pair it installs.
	/// </summary>
	System.Action<WWW_ERROR_CODE> whenFailed;
#endregion

	/* cache */
#region[cache]
	GuildUserModel user;
	/// <summary>
	/// Guild and user are only assigned by a successful RequestGuildUser, so that call must succeed
	/// before anything reads them through GuildId, HasJoined, IsMaster or the requests that pass
	/// Guild.id.
	/// </summary>
	GuildModel guild;
	/// <summary>
	/// Last join-request list fetched by RequestGuildGetRequests, kept here for the Requests
	/// property as well as in its cache record.
	/// </summary>
	GuildGetRequestsResultModel requests;
	/// <summary>
	/// In-memory copy of the persisted badge count. The property setter writes through to
	/// SaveManager, while OnInitialize assigns the field directly, so loading does not trigger a
	/// save.
	/// </summary>
	int notificationCount;
	/// <summary>
	/// Holds a user id when the player is master (head of the join-request list) and a guild id
	/// when not in a guild (head of the invitation list); 0 means nothing recorded.
	/// </summary>
	long lastNotificationId;

	/// <summary>
	/// Accumulates pages fetched by RequestGuildGetMembers; RequestGuildGetMembersAll empties it
	/// first.
	/// </summary>
	GuildMemberListModel members = new GuildMemberListModel();

	/// <summary>
	/// Each record holds one result with an expiry one minute after WWWManager.Now at store time.
	/// Ranking is keyed by page, so each page expires on its own.
	/// </summary>
	WWWCacheRecord cacheRequestGuildUser = new WWWCacheRecord();
	WWWCacheHolder<int> cacheRequestGuildGetRanking = new WWWCacheHolder<int>();
	WWWCacheRecord cacheRequestGuildGetRequests = new WWWCacheRecord();
	WWWCacheRecord cacheRequestGuildGetInvitations = new WWWCacheRecord();

	#endregion

	/* instance */
#region[instance]

	private static GuildManager instance = null;
	/// <summary>
	/// Lazily resolves the singleton. It looks for a root object named ManagerCollection, then
	/// tries to instantiate the Resources prefab of that name, then falls back to an empty
	/// GameObject. It reuses a GuildManager already attached or adds one, and stores the result so
	/// later reads skip the scene search.
	/// </summary>
	public static GuildManager Instance {
		get {
			// uninitialized
			if (instance == null) {
				GameObject managerCollectionObject = GameObject.Find("/ManagerCollection");
				if (managerCollectionObject == null) {
					UnityEngine.Object res = Resources.Load("ManagerCollection");
					if(res){
						managerCollectionObject = Instantiate(res) as GameObject;
					}
					
					if (managerCollectionObject == null) {
						managerCollectionObject = new GameObject("ManagerCollection");
					}
				}
				
				if(managerCollectionObject){
					if(managerCollectionObject.GetComponent<GuildManager>()){
						instance = managerCollectionObject.GetComponent<GuildManager>();
					}else{
						instance = managerCollectionObject.AddComponent<GuildManager>();
					}
				}
				// save instance in order not to find same instance twice
			}
			return instance;
		}
	}
	
	#endregion

	/* property */
#region[property]

	// 0 if not joining
	public long GuildId {
		// RequestGuildCreate and RequestGuildDissolve also set guild.id locally, so this value
		// follows those actions before the next user fetch.
		get {
			return guild.id;
		}
	}

	public GuildMemberListModel Members {
		get {
			return members;
		}
	}

	public GuildUserModel User {
		get {
			return user;
		}
	}

	public GuildModel Guild {
		get {
			return guild;
		}
	}

	public GuildGetRequestsResultModel Requests {
		get {
			return requests;
		}
	}

	public int NotificationCount {
		get {
			return notificationCount;
		}
		set {
			// Persists only when the value actually changes, so repeated sets of the same number
			// cost no save.
			if (notificationCount != value) {
				notificationCount = value;
				SaveManager.Instance.SaveNotificationCount(notificationCount);
			}
		}
	}

	public long LastNotificationId {
		get {
			return lastNotificationId;
		}
		set {
			if (lastNotificationId != value) {
				lastNotificationId = value;
				SaveManager.Instance.SaveLastNotificationId(lastNotificationId);
			}
		}
	}

	#endregion

	/* utility */
#region[utility]

	public bool HasJoined {
		get {
			// A pending join request leaves a guild id in the model, so it is checked first. For
			// example, joining bit set with guild id 42 gives false, while the bit clear with id
			// 42 gives true.
			if (JoinRequesting) {
				return false;
			}

			return GuildId != 0;
		}
	}

	public bool JoinRequesting {
		get {
			// Tests only the joining flag bit of the user's guild status; other bits are ignored.
			return (User.guildSt & GameUtility.GuildStatusJoining) != 0;
		}
	}

	public GuildModel GetJoiningGuild () {
		// While a join request is pending, the same Guild model is returned as the requested
		// guild; otherwise null.
		if (!JoinRequesting) {
			return null;
		}
		return Guild;
	}

	public bool IsMaster {
		get {
			if (!HasJoined) {
				return false;
			}

			// Master means the logged-in uid equals the guild's master uid; a non-member or
			// join-requester is never master.
			return WWWManager.Instance.Uid == guild.mUid;
		}
	}

	public int GetBuff (GameUtility.NurtureType type) {
		// No buff applies while a join request is pending, even though the Guild model is
		// populated.
		if (JoinRequesting) {
			return 0;
		}
		return Guild.GetBuff(type);
	}

	#endregion

	public void OnInitialize () {
		// Only the guild-user cache is cleared here; ranking, requests and invitations caches keep
		// any unexpired entries. The counters are assigned to the fields directly, bypassing the
		// setters' save.
		ClearCache();
		notificationCount = SaveManager.Instance.LoadNotificationCount();
		lastNotificationId = SaveManager.Instance.LoadLastNotificationId();
	}

	private void ClearCache () {
		this.cacheRequestGuildUser.Clear();
	}

	// result caches
	public void RequestGuildUser (
		System.Action<GuildUserResultModel> _whenSuccess,
		System.Action<WWW_ERROR_CODE> _whenFailed,
		System.Action whenStartOperation,
		bool startImmedeately,
		bool retry) {

		// use cache
		if (cacheRequestGuildUser.IsValid) {
			// A fresh cached result is delivered synchronously and no request is made, so
			// whenStartOperation never fires on this path.
			if (_whenSuccess != null) {
				GuildUserResultModel result = cacheRequestGuildUser.cache as GuildUserResultModel;
				_whenSuccess(result);
			}
			return;
		}

		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			GuildUserResultModel result = (GuildUserResultModel)op.GetVals();
			// Caches for one minute of server time, then replaces user and guild with the server's
			// view.
			this.cacheRequestGuildUser.Set(result, WWWManager.Instance.Now.AddMinutes(1));

			user = result.user;
			guild = result.guild;
			// A plain member is neither master nor outside a guild, so a stored last id is reset
			// to 0. Any later non-empty list, whose head id differs from 0, then sets the badge
			// again.
			if (HasJoined && !IsMaster && lastNotificationId != 0) {
				LastNotificationId = 0;
			}

			if (_whenSuccess != null) {
				_whenSuccess(result);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			// No new operation is built on retry: WWWManager.Retry is given only this delegate,
			// and the handlers just set receive the outcome.
			wwwManager.Retry(this);
		} else {
			// While another operation is loading, the new one is queued with AddOperation rather
			// than set. startImmedeately only matters when nothing is loading, and false leaves
			// the operation set but not started.
			if (wwwManager.IsLoading) {
				wwwManager.AddOperation(WWWManager.GetOperation<WWWGuildUserOperation>(this));
			} else {
				wwwManager.SetOperation(WWWManager.GetOperation<WWWGuildUserOperation>(this));
				if (startImmedeately) {
					// Invoked just before starting, so callers can show UI only when a network
					// call really happens.
					if (whenStartOperation != null) {
						whenStartOperation();
					}
					wwwManager.StartOperations(this);
				}
			}
		}
	}

	// clear cache
	public void RequestGuildCreate (string name, System.Action<GuildCreateResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;

		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			GuildCreateResultModel result = (GuildCreateResultModel)op.GetVals();
			// Updates the local guild in place, so GuildId is nonzero at once; the user cache is
			// dropped so the next fetch brings the full server state.
			guild.id = result.gid;
			guild.name = name;
			this.cacheRequestGuildUser.Clear();
			if (_whenSuccess != null) {
				_whenSuccess(result);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildCreateOperation op = WWWManager.GetOperation<WWWGuildCreateOperation>(this);
			GuildCreateRequestParams param = new GuildCreateRequestParams();
			param.name = name;
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildGetMembers (int start, int count, System.Action<GuildGetMembersResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;

		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			GuildGetMembersResultModel result = (GuildGetMembersResultModel)op.GetVals();
			// Appends rather than replaces, so successive calls with increasing start values build
			// the list page by page.
			members.Add(result.users);
			if (_whenSuccess != null) {
				_whenSuccess(result);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (errorCode == WWW_ERROR_CODE.GuildHasGone) {
				// The guild is gone server-side, so the cached user is dropped and the next
				// RequestGuildUser refetches the real status.
				this.cacheRequestGuildUser.Clear();
			}

			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildGetMembersOperation op = WWWManager.GetOperation<WWWGuildGetMembersOperation>(this);
			GuildGetMembersRequestParams param = new GuildGetMembersRequestParams();
			param.start = start;
			param.count = count;
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	public void RequestGuildGetMembersAll (System.Action<GuildGetMembersResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
		
		// Clears, then requests Guild.mCnt members from index 0; for example, mCnt 12 sends start
		// 0 and count 12. This depends on mCnt being current, which accept and dismiss adjust
		// locally.
		members.Clear();
		RequestGuildGetMembers(0, Guild.mCnt, _whenSuccess, _whenFailed, retry);
	}

	// cache result
	public void RequestGuildGetRanking (int page, System.Action<GuildGetRankingResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		// use cache
		if (cacheRequestGuildGetRanking.CacheValid(page)) {
			// Each page carries its own expiry, so page 2 may go to the network while page 1 is
			// still served from cache.
			if (_whenSuccess != null) {
				object cache = cacheRequestGuildGetRanking.GetCache(page);
				GuildGetRankingResultModel result = cache as GuildGetRankingResultModel;
				_whenSuccess(result);
			}
			return;
		}
		
		WWWManager wwwManager = WWWManager.Instance;

		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			GuildGetRankingResultModel result = (GuildGetRankingResultModel)op.GetVals();

			cacheRequestGuildGetRanking.SetCache(page, result, WWWManager.Instance.Now.AddMinutes(1));

			if (_whenSuccess != null) {
				_whenSuccess(result);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildGetRankingOperation op = WWWManager.GetOperation<WWWGuildGetRankingOperation>(this);
			GuildGetRankingRequestParams param = new GuildGetRankingRequestParams();
			param.guildId = Guild.id;
			param.page = page;
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildDissolve (System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
		
		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			// Marks the player as out of a guild immediately, so HasJoined is false before the
			// user is refetched.
			Guild.id = 0;
			this.cacheRequestGuildUser.Clear();
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			// On this error the cached status is treated as stale and cleared, so the next user
			// fetch reloads it.
			if (errorCode == WWW_ERROR_CODE.GuildMasterDissolveFailed) {
				this.cacheRequestGuildUser.Clear();
			}

			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			GuildDissolveRequestParams param = new GuildDissolveRequestParams();
			param.gid = Guild.id;

			WWWGuildDissolveOperation op = WWWManager.GetOperation<WWWGuildDissolveOperation>(this);
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	public void RequestGuildSearch (int type, string prm, System.Action<GuildSearchResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
		
		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			if (_whenSuccess != null) {
				GuildSearchResultModel result = (GuildSearchResultModel)op.GetVals();
				_whenSuccess(result);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			GuildSearchRequestParams param = new GuildSearchRequestParams();
			param.type = type;
			param.prm = prm;
			
			WWWGuildSearchOperation op = WWWManager.GetOperation<WWWGuildSearchOperation>(this);
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// join-requesting, clear cache
	public void RequestGuildRequest (long guildId, System.Action<GuildRequestResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
		
		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			// Sending a join request changes the user's guild status, so the cached user is
			// discarded; JoinRequesting reflects the change only after the next RequestGuildUser.
			this.cacheRequestGuildUser.Clear();
			if (_whenSuccess != null) {
				GuildRequestResultModel result = (GuildRequestResultModel)op.GetVals();
				_whenSuccess(result);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			GuildRequestRequestParams param = new GuildRequestRequestParams();
			param.gid = guildId;

			WWWGuildRequestOperation op = WWWManager.GetOperation<WWWGuildRequestOperation>(this);
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildCancelRequest (long userId, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;

		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			this.cacheRequestGuildUser.Clear();
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			// Already joined means the cached status no longer matches the server, so it is
			// dropped.
			if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined) {
				this.cacheRequestGuildUser.Clear();
			}
			
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			GuildCancelRequestRequestParams param = new GuildCancelRequestRequestParams();
			param.ruid = userId;

			WWWGuildCancelRequestOperation op = WWWManager.GetOperation<WWWGuildCancelRequestOperation>(this);
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildAccept (GuildRequestMemberModel model, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;

		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			// The count is raised locally so RequestGuildGetMembersAll asks for the new member
			// too. The requests cache is dropped because the accepted entry no longer belongs in
			// it.
			Guild.mCnt++;
			this.cacheRequestGuildUser.Clear();
			this.cacheRequestGuildGetRequests.Clear();
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			// Acceptance failed, so the join-request list is refetched next time instead of served
			// from cache.
			if (errorCode == WWW_ERROR_CODE.GuildAcceptFailed) {
				this.cacheRequestGuildGetRequests.Clear();
			}
			
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			GuildAcceptRequestParams param = new GuildAcceptRequestParams();
			// The model supplies the applicant's uid and the mail id tied to that request; the
			// guild is the current one.
			param.gid = Instance.GuildId;
			param.ruid = model.uid;
			param.mailId = model.mailId;

			WWWGuildAcceptOperation op = WWWManager.GetOperation<WWWGuildAcceptOperation>(this);
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	public void RequestGuildGetRequests (
		System.Action<GuildGetRequestsResultModel> _whenSuccess,
		System.Action<WWW_ERROR_CODE> _whenFailed,
		System.Action whenStartOperation,
		bool retry,
		float timeout = 0.0f) {

		// use cache
		if (cacheRequestGuildGetRequests.IsValid) {
			if (_whenSuccess != null) {
				GuildGetRequestsResultModel result = cacheRequestGuildGetRequests.cache as GuildGetRequestsResultModel;
				_whenSuccess(result);
			}
			return;
		}

		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			this.requests = (GuildGetRequestsResultModel)op.GetVals();
			this.cacheRequestGuildGetRequests.Set(this.requests, WWWManager.Instance.Now.AddMinutes(1));

			int count = this.requests.users.Length;
			// Badge logic: no requests clears the count; otherwise the count changes only when the
			// head entry differs from the last one seen. For example, lastNotificationId 77 and
			// three users headed by uid 90 give NotificationCount 3 and LastNotificationId 90. A
			// refetch still headed by 90 leaves the count alone, so a badge hidden with
			// HideNotification stays hidden.
			if (count == 0) {
				NotificationCount = 0;
			} else if(this.requests.users[0].uid != this.lastNotificationId){
				NotificationCount = count;
				LastNotificationId = this.requests.users[0].uid;
			}
			
			if (_whenSuccess != null) {
				_whenSuccess(this.requests);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			GuildGetRequestsRequestParams param = new GuildGetRequestsRequestParams();
			param.gid = Instance.GuildId;

			WWWGuildGetRequestsOperation op = WWWManager.GetOperation<WWWGuildGetRequestsOperation>(this);
			op.SetParams(param);
			// A timeout of 0 or less keeps the operation's own default.
			if (0.0f < timeout) {
				op.Timeout = timeout;
			}
			wwwManager.SetOperation(op);
			// Unlike RequestGuildUser, this path always sets and starts at once and never queues
			// behind a loading operation.
			if (whenStartOperation != null) {
				whenStartOperation();
			}
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildLeave (System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			this.cacheRequestGuildUser.Clear();
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (errorCode == WWW_ERROR_CODE.GuildHasGone) {
				this.cacheRequestGuildUser.Clear();
			} else if (errorCode == WWW_ERROR_CODE.GuildUserLeaveFailed) {
				this.cacheRequestGuildUser.Clear();
			}

			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildLeaveOperation op = WWWManager.GetOperation<WWWGuildLeaveOperation>(this);
			// Leaving needs only the current guild id.
			op.SetParams(Instance.GuildId);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildNurture (GuildNurtureRequestParams param, System.Action<GuildNurtureResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;

		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			// The cached user is dropped so the next fetch reloads it, while the nurture result is
			// applied straight to the in-memory guild and user below.
			this.cacheRequestGuildUser.Clear();

			GuildNurtureResultModel result = (GuildNurtureResultModel)op.GetVals();
			
			// param.type selects which nurture stat set is updated; the guild-wide level comes
			// from nLv and the user's available points from avblBPoint.
			GameUtility.NurtureType type = (GameUtility.NurtureType)param.type;
			GuildModel guild = GuildManager.Instance.Guild;
			guild.SetExp(type, result.exp);
			guild.SetLv(type, result.lv);
			guild.SetExpOfLv(type, result.nowExp);
			guild.SetExpOfNextLv(type, result.nextExp);
			guild.lv = result.nLv;
			guild.SetBuff(type, result.buff);
			GuildManager.Instance.User.avblBPoint = result.avblBPoint;

			if (_whenSuccess != null) {
				_whenSuccess(result);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (errorCode == WWW_ERROR_CODE.GuildHasGone) {
				this.cacheRequestGuildUser.Clear();
			}
			
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildNurtureOperation op = WWWManager.GetOperation<WWWGuildNurtureOperation>(this);
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildDismissMember (long userId, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;

		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			// Removes the member locally and lowers the count, keeping mCnt in line for the next
			// RequestGuildGetMembersAll.
			Guild.mCnt--;
			Members.Remove(userId);
			this.cacheRequestGuildUser.Clear();
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			// This error gets the same local handling as success: the member is dropped, the count
			// lowered and the user cache cleared.
			if (errorCode == WWW_ERROR_CODE.GuildMasterKickFailed) {
				Guild.mCnt--;
				Members.Remove(userId);
				this.cacheRequestGuildUser.Clear();
			}
			
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildDismissMemberOperation op = WWWManager.GetOperation<WWWGuildDismissMemberOperation>(this);
			op.SetParams(GuildId, userId);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildChangeMaster (long userId, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
		
		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			// IsMaster compares against guild.mUid, which only changes once the cleared user cache
			// is refetched.
			this.cacheRequestGuildUser.Clear();
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			// On this error the target is removed from the local members and the count lowered,
			// the same as a dismissal.
			if (errorCode == WWW_ERROR_CODE.GuildChangeMasterFailed) {
				Guild.mCnt--;
				Members.Remove(userId);
				this.cacheRequestGuildUser.Clear();
			}
			
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildChangeMasterOperation op = WWWManager.GetOperation<WWWGuildChangeMasterOperation>(this);
			op.SetParams(Guild.id, userId);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildChangeName (string guildName, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		// A null or empty name fails synchronously with EmptyNameErr. The stored handlers and any
		// running operation are left untouched.
		if (string.IsNullOrEmpty(guildName)) {
			if (_whenFailed != null) {
				_whenFailed(WWW_ERROR_CODE.EmptyNameErr);
			}
			return;
		}
		
		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			this.cacheRequestGuildUser.Clear();
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildChangeNameOperation op = WWWManager.GetOperation<WWWGuildChangeNameOperation>(this);
			op.SetParams(Guild.id, guildName);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	public void RequestGuildSearchMember (int type, int prm, System.Action<GuildSearchMemberResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
		
		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			if (_whenSuccess != null) {
				GuildSearchMemberResultModel result = (GuildSearchMemberResultModel)op.GetVals();
				_whenSuccess(result);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			// A full guild suggests the cached guild counts are out of date, so the user cache is
			// dropped.
			if (errorCode == WWW_ERROR_CODE.GuildMemberFull) {
				this.cacheRequestGuildUser.Clear();
			}

			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildSearchMemberOperation op = WWWManager.GetOperation<WWWGuildSearchMemberOperation>(this);
			GuildSearchMemberRequestParams param = new GuildSearchMemberRequestParams();
			param.gid = Guild.id;
			param.type = type;
			param.prm = prm;
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	public void RequestGuildInviteMember (long userId, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildInviteMemberOperation op = WWWManager.GetOperation<WWWGuildInviteMemberOperation>(this);
			op.SetParams(Guild.id, userId);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	public void RequestGuildGetRecruits (System.Action<GuildGetRecruitsResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;

		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			if (_whenSuccess != null) {
				GuildGetRecruitsResultModel result = (GuildGetRecruitsResultModel)op.GetVals();
				_whenSuccess(result);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildGetRecruitsOperation op = WWWManager.GetOperation<WWWGuildGetRecruitsOperation>(this);
			op.SetParams(Guild.id);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	public void RequestGuildGetInvitations (
		System.Action<GuildGetInvitationsResultModel> _whenSuccess,
		System.Action<WWW_ERROR_CODE> _whenFailed,
		System.Action whenStartOperation,
		bool ignoreCache,
		bool retry,
		float timeout = 0.0f) {

		// use cache
		if (!ignoreCache && cacheRequestGuildGetInvitations.IsValid) {
			// With ignoreCache false and a valid entry, the cached list is returned at once
			// without a request.
			if (_whenSuccess != null) {
				GuildGetInvitationsResultModel result = cacheRequestGuildGetInvitations.cache as GuildGetInvitationsResultModel;
				_whenSuccess(result);
			}
			return;
		}

		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			GuildGetInvitationsResultModel result = (GuildGetInvitationsResultModel)op.GetVals();

			this.cacheRequestGuildGetInvitations.Set(result, WWWManager.Instance.Now.AddMinutes(1));

			// Same badge logic as for join requests, keyed on the head invitation's guild id, so
			// the shared lastNotificationId holds a guild id on this path.
			int count = result.guilds.Length;
			if (count == 0) {
				NotificationCount = 0;
			} else if (result.guilds[0].gid != this.lastNotificationId) {
				NotificationCount = count;
				LastNotificationId = result.guilds[0].gid;
			}
			
			if (_whenSuccess != null) {
				_whenSuccess(result);
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildGetInvitationsOperation op = WWWManager.GetOperation<WWWGuildGetInvitationsOperation>(this);
			if (0.0f < timeout) {
				op.Timeout = timeout;
			}
			wwwManager.SetOperation(op);
			if (whenStartOperation != null) {
				whenStartOperation();
			}
			wwwManager.StartOperations(this);
		}
	}

	public void RequestGuildCancelInvite (long guildId, long userId, long mailId, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
		
		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			// Takes explicit ids rather than reading the current guild, so any guild's pending
			// invite can be cancelled.
			WWWGuildCancelInviteOperation op = WWWManager.GetOperation<WWWGuildCancelInviteOperation>(this);
			GuildCancelInviteRequestParams param = new GuildCancelInviteRequestParams();
			param.gid = guildId;
			param.ruid = userId;
			param.mailId = mailId;
			op.SetParams(param);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildAcceptInvitation (long guildId, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;
		
		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			this.cacheRequestGuildUser.Clear();
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			// If the invited guild no longer exists and it is the one recorded for the badge, the
			// record is reset to 0. The next invitations fetch with any head then counts as new.
			if (errorCode == WWW_ERROR_CODE.GuildNotFound) {
				if (lastNotificationId == guildId) {
					LastNotificationId = 0;
				}
			} else if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined) {
				this.cacheRequestGuildUser.Clear();
			}

			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildAcceptInvitationOperation op = WWWManager.GetOperation<WWWGuildAcceptInvitationOperation>(this);
			op.SetParams(guildId);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	// clear cache
	public void RequestGuildAutoRequest (bool isAuto, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

		WWWManager wwwManager = WWWManager.Instance;

		/* callback */
		#region[callback]
		this.whenSuccess = (WWWOperation op) => {
			// Stores the flag as 1 or 0 on the local guild; no cache is cleared on success.
			GuildManager.Instance.Guild.auto = isAuto ? 1 : 0;
			if (_whenSuccess != null) {
				_whenSuccess();
			}
		};
		
		this.whenFailed = (WWW_ERROR_CODE errorCode) => {
			// On this failure the join-requests cache is cleared, so the list is refetched next
			// time.
			if (errorCode == WWW_ERROR_CODE.GuildAutoRequestFailed) {
				this.cacheRequestGuildGetRequests.Clear();
			}
			
			if (_whenFailed != null) {
				_whenFailed(errorCode);
			}
		};
		#endregion
		
		/* request */
		if (retry) {
			wwwManager.Retry(this);
		} else {
			WWWGuildAutoRequestOperation op = WWWManager.GetOperation<WWWGuildAutoRequestOperation>(this);
			op.SetParams(isAuto);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}

	public void CheckNotification (System.Action whenEnd, bool needLoadingDialog) {
		
		// Declared before assignment so the lambda can name itself; here it runs exactly once,
		// synchronously.
		System.Action WaitWWW = null;
		WaitWWW = new System.Action(() => {
			
			// Another operation is in flight, so the check is skipped rather than overwriting its
			// handlers, and completion is still reported.
			if (WWWManager.Instance.IsLoading) {
				if (whenEnd != null) {
					whenEnd();
				}
				return;
			}
			
			// Masters poll join requests and non-members poll invitations. Users with a pending
			// join request count as non-members because HasJoined is false for them, and plain
			// members only get whenEnd.
			if (IsMaster) {
				GuildManager.Instance.RequestGuildGetRequests(
				(GuildGetRequestsResultModel res) => {
					if (whenEnd != null) {
						whenEnd();
					}
				},
				(WWW_ERROR_CODE errorCode) => {
					// On failure the WWWManager state is cleared, and whenEnd still runs so the
					// caller always gets control back.
					WWWManager.Instance.Clear();
					if (whenEnd != null) {
						whenEnd();
					}
				},
				() => {
					// The loading dialog appears only when a request actually starts, never on a
					// cache hit.
					if (needLoadingDialog) {
						DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
					}
				},
				false,
				GameUtility.CHECK_UPDATE_TIMEOUT);
			} else if (!HasJoined) { // ギルドに入っていないとき
				GuildManager.Instance.RequestGuildGetInvitations(
				(GuildGetInvitationsResultModel res) => {
					if (whenEnd != null) {
						whenEnd();
					}
				},
				(WWW_ERROR_CODE errorCode) => {
					WWWManager.Instance.Clear();
					if (whenEnd != null) {
						whenEnd();
					}
				},
				() => {
					if (needLoadingDialog) {
						DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
					}
				},
				false,
				false,
				GameUtility.CHECK_UPDATE_TIMEOUT);
			} else {
				if (whenEnd != null) {
					whenEnd();
				}
			}

		});
		
		WaitWWW();
	}
	
	#region WWWManagerDelegate
	
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) {
		// Only failures are dispatched here; success arrives through WWWSuccess. The handler is
		// copied and both fields cleared before the call, so a request started inside the handler
		// keeps its own handlers.
		if (rCode != WWW_RESULT.Success) {
			if (whenFailed != null) {
				System.Action<WWW_ERROR_CODE> handler = whenFailed;
				ClearCallback();
				handler(errorCode);
			}
		}
	}

	#endregion

	#region WWWOperationDelegate
	
	public void WWWSuccess(WWWOperation op) {
		if (whenSuccess != null) {
			// Same copy-then-clear order as in Complete, so a success handler may chain another
			// request.
			System.Action<WWWOperation> handler = whenSuccess;
			ClearCallback();
			handler(op);
		}
	}
	
	/// <summary>
	/// Operation-level failures and cancels are ignored; failure handling runs from Complete
	/// instead.
	/// </summary>
	public void WWWFailed(WWWOperation op) {}

	public void WWWCancel(WWWOperation op) {}
	
	#endregion

	private void ClearCallback () {
		whenSuccess = null;
		whenFailed = null;
	}

	public int GetNotificationCount () {
		// The badge counts only for masters and non-members; plain members always get 0 whatever
		// count is stored.
		if (this.IsMaster) {
			return this.notificationCount;
		} else if (!this.HasJoined) {
			return this.notificationCount;
		} else {
			return 0;
		}
	}

	public void HideNotification () {
		// Goes through the setter, so the zero is persisted. lastNotificationId is kept, so the
		// badge returns only when a different head entry appears.
		this.NotificationCount = 0;
	}
}
