/*
 * Shows a guild search menu whose three slide-in buttons open a recommended guild list, an id
 * lookup dialog, or a level search view. The header is created once, on the first Initialize. The
 * id lookup parses the typed number and decodes it with GameUtility.UserIdDecode. It rejects the
 * user's own id, searches, and offers to join the first guild returned. A successful join request
 * replaces the navigation root, and each network step offers a retry on unknown errors.
 */
using UnityEngine;
using System;

public class GuildSearchViewController : UIViewController
{
	private const string TAG = "GuildSearchViewController";

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	public GameObject[] slidePrefabs;
	private UISlideAnimController mSlideAnimController;

	public GameObject guildSearchLevelPrefabs;

	GameObject headerObject;
	protected override void Awake()
	{
		base.Awake();

		this.mSlideAnimController = this.GetComponent<UISlideAnimController>();
	}

	/// <summary>
	/// slidePrefabs are registered as the animated cells and hidden instantly, so the Show in
	/// Initialize animates them in.
	/// </summary>
	protected override void Start()
	{
		this.mSlideAnimController.SetCell(this.slidePrefabs);
		this.mSlideAnimController.Hide(0, false, null);

		base.Start();
	}

	/// <summary>
	/// The null check keeps repeated Initialize calls from creating a second header. Build receives
	/// null where the list views pass themselves.
	/// </summary>
	private void CreateHeader()
	{
		if ( this.headerObject != null ) {
			return;
		}
		this.headerObject = Instantiate(this.headerPrefab) as GameObject;
		this.headerObject.transform.parent = this.gameObject.transform;
		this.headerObject.transform.localPosition = Vector3.zero;
		
		this.headerView = this.headerObject.GetComponent<ContentsHeaderViewController>();
		this.headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
		this.headerView.SetTilte("mbg_f_gkn");
		this.headerView.SetOffset(-50.0f, +290.0f);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		this.CreateHeader();

		this.headerView.Show(animated);
		this.mSlideAnimController.Show(0, animated, () =>
		{

			this.FinishShowAnimation();
		});
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		if (this.headerView != null)
		{
			this.headerView.Hide(animated);
		}

		this.mSlideAnimController.Hide(0, animated, () =>
		{

			this.FinishHideAnimation();
		});
	}

	/// <summary>
	/// Index 0 opens the recommended list, 1 opens the id dialog, and 2 opens the level search
	/// view. Other indices and taps during animations do nothing.
	/// </summary>
	private void ButtonMessage(int index)
	{
		if (this.IsAnimation())
		{
			return;
		}
		
		switch (index) {
		case 0:
			CreateGuildSearchRecommend();
			break;
		case 1:
			ShowInputIdDialog();
			break;
		case 2:
			CreateGuildSearchLevel();
			break;
		default:
			break;
		}
	}

	void CreateGuildSearchRecommend()
	{
		GameObject viewConstObj = MenuFactory.Instance.CreateGuildSearchResultView(3,string.Empty);
		UIViewController viewControllerObj = viewConstObj.GetComponent<UIViewController>();
		
		this.navigation.PushViewController(viewControllerObj, Vector3.zero);
	}

	void CreateGuildSearchLevel()
	{
		// The level search view comes from the prefab assigned in the inspector and is pushed onto
		// the navigation stack.
		GameObject itemObj = Instantiate(this.guildSearchLevelPrefabs) as GameObject;	
		UIViewController viewController = itemObj.GetComponent<UIViewController>();
		this.navigation.PushViewController(viewController, Vector3.zero);
	}

	public void TabMessage(int index)
	{
	}

	void ChangeTopView()
	{
		GameObject prefab = MenuFactory.Instance.CreateGuildTopView();
		GuildViewController viewController = prefab.GetComponent<GuildViewController>();
		if ( viewController == null ) {
			Debug.LogError("GuildViewController not found");
		}
		this.navigation.ChangeRootViewController(viewController, Vector3.zero, true);
	}

	void ChangeNewView()
	{
		GameObject prefab = MenuFactory.Instance.CreateGuildNewView();
		UIViewController viewController = prefab.GetComponent<UIViewController>();
		this.navigation.ChangeRootViewController(viewController, Vector3.zero, true);
	}

	/// <summary>
	/// Invalid input reopens this same dialog after the error, so the user stays in the loop until
	/// a valid id is entered or the dialog is closed with Back. For example, "abc" fails TryParse.
	/// </summary>
	void ShowInputIdDialog()
	{
		DialogManager.Instance.ShowInputIdDialog(
		StringUtility.GUILD_JOIN_SEARCH_TITLE,
		StringUtility.GUILD_JOIN_SEARCH_EXPLAIN,
		StringUtility.SEARCH,
		StringUtility.BACK,
		(string str) => {
			int user_id = 0;
			if ( !Int32.TryParse(str, out user_id) ) {
				DialogManager.Instance.ShowSimpleDialog(
					StringUtility.ERROR_INVALID_USER_ID,
					StringUtility.YES,
					this.ShowInputIdDialog
				);
				return;
			} else {
				// The typed number is decoded before it is compared with WWWManager.Instance.Uid,
				// and the decoded value is the one sent in the search.
				user_id = GameUtility.UserIdDecode(user_id);
				if ( user_id == WWWManager.Instance.Uid ) {
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.ERROR_INVALID_USER_ID,
						StringUtility.YES,
						this.ShowInputIdDialog
					);
					return;
				}
			}
			Action<bool> attempt = null;
			attempt = (bool retry) => {
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
				GuildManager.Instance.RequestGuildSearch(
					2, user_id.ToString(),
					(GuildSearchResultModel res) => {
						DialogManager.Instance.Hide(() => {
							// An empty result sends the user back to the input dialog. Otherwise
							// only the first guild in the result is offered.
							if ( res.guilds.Length == 0 ) {
								DialogManager.Instance.ShowSimpleDialog(
									StringUtility.GUILD_NOT_FOUND,
									StringUtility.YES,
									this.ShowInputIdDialog
								);
							} else {
								this.ShowGuildJoinDialog(res.guilds[0]);
							}
						});
					},
					( WWW_ERROR_CODE errorCode ) => {
						DialogManager.Instance.Hide(() => {
							if ( errorCode == WWW_ERROR_CODE.GuildNotFound ) {
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(
									StringUtility.GUILD_NOT_FOUND,
									StringUtility.YES,
									this.ShowInputIdDialog
								);
							} else {
								string message = StringUtility.COMMUNICATION_RETRY;
								DialogManager.Instance.ShowRetryDialog(
									StringUtility.ERROR_COMMUNICATION_TITLE,
									message,
									errorCode,
									() => { attempt(true); }
								);
							}
						});
					},
					retry
				);
			};
			attempt(false);
		});
	}

	/// <summary>
	/// After the join dialog is confirmed, a request is sent with the guild's gid, and success
	/// changes the root view. Unlike the not-found case in the lookup, a GuildNotFound error here
	/// only shows a message and does not reopen the input dialog.
	/// </summary>
	void ShowGuildJoinDialog( GuildListModel guild )
	{
		DialogManager.Instance.ShowGuildJoinDialog(
			guild,
			() => {
				Action<bool> attempt = null;
				attempt = (bool retry) => {
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
					GuildManager.Instance.RequestGuildRequest(
						guild.gid,
						(GuildRequestResultModel res) => {
							DialogManager.Instance.Hide(() => {
								DialogManager.Instance.ShowSimpleDialog(
								StringUtility.GUILD_JOIN_REQUESTED,
								StringUtility.YES,
								() => {
									this.ChangeNewView();
								});
							});
						},
						( WWW_ERROR_CODE errorCode ) => {
							DialogManager.Instance.Hide(() => {
								if ( errorCode == WWW_ERROR_CODE.GuildNotFound ) {
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(
										StringUtility.GUILD_NOT_FOUND
									);
								}
								else if ( errorCode == WWW_ERROR_CODE.GuildAlreadyJoined ) {
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(
										StringUtility.GUILD_ALREADY_JOINED
									);
								}
								else if ( errorCode == WWW_ERROR_CODE.GuildMemberFull ) {
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(
										StringUtility.GUILD_MEMBER_FULL
									);
								} else {
									string message = StringUtility.COMMUNICATION_RETRY;
									DialogManager.Instance.ShowRetryDialog(
										StringUtility.ERROR_COMMUNICATION_TITLE,
										message,
										errorCode,
										() => { attempt(true); }
									);
								}
							});
						},
						retry
					);
				};
				attempt(false);
			});
	}
}
