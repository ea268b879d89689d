/*
 * Search screen with two slide buttons. Button 0 pushes a member search result view, and button 1
 * opens a dialog for typing a user ID. A typed ID is parsed and decoded with
 * GameUtility.UserIdDecode. It is rejected if it is not an integer or if it decodes to the
 * player's own uid; otherwise it is looked up with RequestGuildSearchMember. A user who is found
 * is shown in a recruit dialog, and confirming that dialog sends a guild invite. For both
 * requests, the listed guild error codes clear WWWManager and show a specific message, and any
 * other error opens a retry dialog that runs the same request again.
 */
using UnityEngine;

/// <summary>
/// GuildRecruitSearchViewController
/// </summary>
public class GuildRecruitSearchViewController : UIViewController
{
	const string TAG = "GuildRecruitSearchViewController";
	
	public GameObject headerPrefab;
	ContentsHeaderViewController headerView;
	
	public GameObject[] slidePrefabs;
	UISlideAnimController mSlideAnimController;
	
	public GameObject guildSearchMemberResultPrefab;
	public GameObject guildSearchLevelPrefabs;
	
	/// <summary>
	/// Set by Initialize after Init, so the header and the hidden slide state are only set up once.
	/// </summary>
	bool isInitialized = false;
	
	protected override void Awake()
	{
		base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
	}
	
	void Init()
	{
		CreateHeader();
		// The slide cells are the inspector-assigned objects, not scroll cells, and are hidden at
		// once so the first Show animates them in.
		mSlideAnimController.SetCell(slidePrefabs);
		mSlideAnimController.Hide(0, false, null);
	}
	
	void CreateHeader()
	{
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		// Passes null where the list views pass themselves.
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
		
		headerView.SetTilte("mbg_f_mky");
		headerView.SetOffset(-50, 290);
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		if (!isInitialized)
		{
			Init();
			isInitialized = true;
		}
		
		headerView.Show(animated);
		mSlideAnimController.Show(0, animated, ()=>{FinishShowAnimation();});//アニメーションが完了したので呼ぶ
	}
	
	protected override void Finish(bool animated){
		
		base.Finish(animated);
		
		if (null != headerView)
		{
			headerView.Hide(animated);
		}
		
		mSlideAnimController.Hide(0, animated, () => {FinishHideAnimation();});
	}
	
	void ButtonMessage(int index)
	{
		// Presses are ignored while an animation is running.
		if (IsAnimation()){
			return;
		}
		
		switch(index)
		{
			// ユーザ検索
		case 0:
			{
				GameObject obj = Instantiate(guildSearchMemberResultPrefab) as GameObject;
				UIViewController c = obj.GetComponent<UIViewController>();
				
				// Pushes the search result view onto the navigation stack with animation.
				navigation.PushViewController(c, Vector3.zero, true, null);
			}
			break;
			
			// ID指定
		case 1:
			ShowInputIdDialog();
			break;
		}
	}
	/// <summary>
	/// Pushes a view built from guildSearchLevelPrefabs, in the same way as button 0.
	/// </summary>
	void CreateGuildSearchLevel()
	{
		GameObject obj = Instantiate(guildSearchLevelPrefabs) as GameObject;
		UIViewController c = obj.GetComponent<UIViewController>();
		
		navigation.PushViewController(c, Vector3.zero, true, null);
	}
	
	public void TabMessage(int index)
	{
	}
	
	/// <summary>
	/// Replaces the navigation root rather than pushing onto it.
	/// </summary>
	void ChangeNewView(){
		GameObject obj = MenuFactory.Instance.CreateGuildNewView();
		UIViewController c = obj.GetComponent<UIViewController>();
		
		navigation.ChangeRootViewController(c, Vector3.zero, true);
	}
	
	void ShowInputIdDialog()
	{
		DialogManager.Instance.ShowInputIdDialog(StringUtility.GUILD_RECRUIT_SEARCH_TITLE,
			StringUtility.GUILD_RECRUIT_SEARCH_EXPLAIN,
			StringUtility.SEARCH,
			StringUtility.BACK,
			(string str) =>
			{
				// Input that does not parse as an int, such as an empty string or letters, shows
				// an error whose button reopens this dialog.
				int user_id = 0;
				
				if (!int.TryParse(str, out user_id))
				{
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.ERROR_INVALID_USER_ID,
						StringUtility.YES,
						ShowInputIdDialog
					);
					return;
				}
				
				// The own-uid check and the request both use the decoded value, not the number as
				// typed.
				user_id = GameUtility.UserIdDecode(user_id);
				
				// Searching for the player's own ID is rejected with the same invalid-ID message.
				if (user_id == WWWManager.Instance.Uid)
				{
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.ERROR_INVALID_USER_ID,
						StringUtility.YES,
						ShowInputIdDialog
					);
					return;
				}
				
				System.Action<bool> attempt = null;
				attempt = (bool retry) =>
				{
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
					
					GuildManager.Instance.RequestGuildSearchMember(
						1,
						user_id,
						(GuildSearchMemberResultModel res) =>
						{
							DialogManager.Instance.Hide(
								() => {
									// An empty users array counts as not found; otherwise only the
									// first user is offered for recruiting.
									if (0 == res.users.Length)
									{
										DialogManager.Instance.ShowSimpleDialog(
											StringUtility.GUILD_ERROR_USER_NOT_FOUND,
											StringUtility.YES,
											ShowInputIdDialog
										);
									}
									else
									{
										ShowGuildRecruitDialog(res.users[0]);
									}
								}
							);
						},
						(WWW_ERROR_CODE errorCode) =>
						{
							DialogManager.Instance.Hide(
								() => {
									// Each handled code clears WWWManager and shows its message
									// with a button that reopens the ID dialog, so the player can
									// try another ID.
									if (WWW_ERROR_CODE.GuildUserAlreadyRecruited == errorCode)
									{
										WWWManager.Instance.Clear();
										DialogManager.Instance.ShowSimpleDialog(
											StringUtility.GUILD_ERROR_ALREADY_INVITED,
											StringUtility.YES,
											ShowInputIdDialog
										);
									}
									else if (WWW_ERROR_CODE.GuildAlreadyJoined == errorCode)
									{
										WWWManager.Instance.Clear();
										DialogManager.Instance.ShowSimpleDialog(
											StringUtility.GUILD_ERROR_ALREADY_JOINED,
											StringUtility.YES,
											ShowInputIdDialog
										);
									}
									else if (WWW_ERROR_CODE.GuildMemberFull == errorCode)
									{
										WWWManager.Instance.Clear();
										DialogManager.Instance.ShowSimpleDialog(
											StringUtility.GUILD_MEMBER_FULL,
											StringUtility.YES,
											ShowInputIdDialog
										);
									}
									else
									{
										// Unlike the handled codes, cancelling this dialog does
										// not reopen the ID dialog, because its cancel action is
										// null.
										DialogManager.Instance.ShowRetryDialog(
											StringUtility.ERROR_COMMUNICATION_TITLE,
											StringUtility.COMMUNICATION_RETRY,
											errorCode,
											() => { attempt(true); },
											null
										);
									}
								}
							);
						},
						retry
					);
				};
				
				// The first attempt is made with retry false; retries pass true.
				attempt(false);
			},
			null
		);
	}
	
	void ShowGuildRecruitDialog(GuildSimpleMemberListModel member)
	{
		// The confirm callback sends the invite for member.id, with the same retry pattern as the
		// search.
		DialogManager.Instance.ShowGuildRecruitDialog(
			member,
			() => {
				System.Action<bool> attempt = null;
				attempt = (bool retry) =>
				{
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
					
					GuildManager.Instance.RequestGuildInviteMember(
						member.id,
						() => {
							DialogManager.Instance.Hide(
								() => {
									// On success only a message is shown; this view does not
									// change.
									DialogManager.Instance.ShowSimpleDialog(
										StringUtility.GUILD_INVITE_SUCCESS,
										StringUtility.YES,
										null
									);
								}
							);
						},
						(WWW_ERROR_CODE errorCode) =>
						{
							DialogManager.Instance.Hide(
								() => {
									// This checks GuildUserAlreadyRequested where the search
									// checked GuildUserAlreadyRecruited, and these dialogs close
									// with null instead of reopening the ID dialog.
									if (WWW_ERROR_CODE.GuildUserAlreadyRequested == errorCode)
									{
										WWWManager.Instance.Clear();
										DialogManager.Instance.ShowSimpleDialog(
											StringUtility.GUILD_USER_ALREADY_REQUESTED,
											StringUtility.YES,
											null
										);
									}
									else if (WWW_ERROR_CODE.GuildAlreadyJoined == errorCode)
									{
										WWWManager.Instance.Clear();
										DialogManager.Instance.ShowSimpleDialog(
											StringUtility.GUILD_ERROR_ALREADY_JOINED,
											StringUtility.YES,
											null
										);
									}
									else if (WWW_ERROR_CODE.GuildMemberFull == errorCode)
									{
										WWWManager.Instance.Clear();
										DialogManager.Instance.ShowSimpleDialog(
											StringUtility.GUILD_MEMBER_FULL,
											StringUtility.YES,
											null
										);
									}
									else
									{
										DialogManager.Instance.ShowRetryDialog(
											StringUtility.ERROR_COMMUNICATION_TITLE,
											StringUtility.COMMUNICATION_RETRY,
											errorCode,
											() => { attempt(true); },
											null
										);
									}
								}
							);
						},
						retry
					);
				};
				
				attempt(false);
			},
			true
		);
	}
}
