/*
 * Lists guilds returned by a search, with the search type and parameter set through Setup, and
 * lets the user send a join request to one of them. Fetching, paging and animation follow the same
 * path as the member list: RefreshList, FillGuilds, RefreshGuilds, CreateList, then the slide-in.
 * Guilds keep their shuffled order, and there is no empty-list notice. A failed fetch still calls
 * whenEnd, so the view finishes showing instead of closing. A successful join request replaces the
 * navigation root with a new view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildSearchResultListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildSearchResultListViewController";

	/// <summary>
	/// Page size for RefreshGuilds: a pool of 40 guilds yields pages of 25 and 15.
	/// </summary>
	private const int GUILD_LIMIT_PER_VIEW = 25;

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	public GameObject refreshButtonObj;

	private AlphaAnimationController alphaAnimation;

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;

	/// <summary>
	/// Passed unchanged to RequestGuildSearch. If Setup is not called before the view is
	/// initialized with animation, the search uses the defaults 0 and null.
	/// </summary>
	int type;
	string prm;
	
	/// <summary>
	/// guilds is the page currently shown, and guildsPool holds shuffled results not yet paged in.
	/// An empty pool makes RefreshMessage fetch from the server again.
	/// </summary>
	List<GuildListModel> guilds = new List<GuildListModel>();
	List<GuildListModel> guildsPool = new List<GuildListModel>();
	
	protected override void Awake()
	{
		base.Awake();
		
		this.mScrollController = this.GetComponentInChildren<UIScrollViewController>();
		this.mSlideAnimController = this.GetComponent<UISlideAnimController>();
		this.alphaAnimation = this.GetComponent<AlphaAnimationController>();
	}
	
	protected override void Start()
	{
		CreateHeader();
		
		this.alphaAnimation.SetAlpha(0.0f);
		
		base.Start();
	}

	public void Setup(int _type, string _prm)
	{
		type = _type;
		prm = _prm;
	}
	
	private void CreateHeader()
	{
		GameObject headerObj = Instantiate(this.headerPrefab) as GameObject;
		headerObj.transform.parent = this.gameObject.transform;
		headerObj.transform.localPosition = Vector3.zero;
		
		this.headerView = headerObj.GetComponent<ContentsHeaderViewController>();
		this.headerView.Build(this, ContentsHeaderViewController.ChangeType.None);
		this.headerView.SetTilte("mbg_f_gkk");
		this.headerView.SetOffset(-50.0f, +290.0f);
	}
	
	/// <summary>
	/// Rebuilds the cells from guilds in their current order, reinitializing the scroll controller
	/// first, and hands the new cell array to the slide controller.
	/// </summary>
	private void CreateList()
	{
		this.mScrollController.Initialize();
		
		MenuFactory factory = MenuFactory.Instance;
		foreach ( GuildListModel model in guilds)
		{
			GameObject itemObj = factory.CreateGuildListItem();
			GuildListItemController ctrl = itemObj.GetComponent<GuildListItemController>();
			ctrl.Setup(model);
			UIScrollCellController cell = itemObj.GetComponent<UIScrollCellController>();
			this.AddList(cell);
		}
		this.mSlideAnimController.SetCell(this.mScrollController.CellArray);
	}
	
	private void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = this.gameObject.transform;
		cell.targetObject = this.gameObject;
		this.mScrollController.AddCell(cell);
	}
	
	/// <summary>
	/// In the animated case the guilds are fetched and then slid in. In the non-animated case the
	/// existing cells are shown again. Both paths end in showedCallback, which unlocks scrolling.
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		// 表示されるまでスクロールさせない
		this.mScrollController.OnLock();
		
		if (animated)
		{
			this.RefreshList(
			whenEnd: () =>
				{
					this.showedCallback();
				});
		}
		else
		{
			this.mSlideAnimController.Show(this.mScrollController.GetShowTopIndex(), animated, () =>
			{
				this.showedCallback();
			});
		}
		this.headerView.Show(animated);
		this.alphaAnimation.StartAppear();
	}
	
	/// <summary>
	/// Locks scrolling during the slide-out. hidedCallBack releases the lock and reports that
	/// hiding has ended.
	/// </summary>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		
		this.mScrollController.Stop();
		this.mScrollController.OnLock();
		
		if (this.headerView != null)
		{
			this.headerView.Hide(animated);
		}

		this.alphaAnimation.StartDisappear();

		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), animated, this.hidedCallBack);
	}

	void showedCallback()
	{
		this.mScrollController.OffLock();
		
		this.FinishShowAnimation();
	}

	void hidedCallBack()
	{
		this.mScrollController.OffLock();

		this.FinishHideAnimation();
	}
	
	/// <summary>
	/// Taps are ignored during animations. After the join dialog is confirmed, a request is sent
	/// with the guild's gid. The retry dialog re-runs attempt with retry set to true.
	/// </summary>
	public void RecievedCellMessage(GameObject obj)
	{
		if (this.IsAnimation())
		{
			return;
		}

		MenuManager.Instance.PlaySeDecide();
		
		GuildListItemController ctrl = obj.GetComponent<GuildListItemController>();
		DialogManager.Instance.ShowGuildJoinDialog(
			ctrl.Model,
			() => {
				Action<bool> attempt = null;
				attempt = (bool retry) => {
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
					GuildManager.Instance.RequestGuildRequest(
						ctrl.Model.gid,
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
								// These three known errors clear WWWManager's error state and only
								// show a message. Any other code offers a retry.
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
	
	public void RecievedCellLongMessage(GameObject obj)
	{
		if (this.IsAnimation())
		{
			return;
		}
	}
	
	public void ChangeMessage()
	{
		
	}
	
	public void TopMessage()
	{
		if (this.IsAnimation())
		{
			return;
		}
		
		this.mScrollController.Top(true);
	}

	/// <summary>
	/// Swaps the navigation root for the view built by CreateGuildNewView instead of pushing it.
	/// </summary>
	void ChangeNewView()
	{
		GameObject prefab = MenuFactory.Instance.CreateGuildNewView();
		UIViewController viewController = prefab.GetComponent<UIViewController>();
		this.navigation.ChangeRootViewController(viewController, Vector3.zero, true);
	}
	
	/// <summary>
	/// Every error goes to the retry dialog. Cancelling it still calls whenEnd, so scrolling is
	/// unlocked and the show finishes with whatever cells already exist, which is none on a first
	/// load.
	/// </summary>
	private void RefreshList( Action whenEnd )
	{	
		Action<bool> attempt = null;
		attempt = (bool retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
			GuildManager.Instance.RequestGuildSearch(
				type, prm,
				(GuildSearchResultModel res)=>{
				
				DialogManager.Instance.Hide(() =>{
					FillGuilds( res.guilds );
					RefreshGuilds();
					CreateList();
					
					// Puts the new cells into their hidden state instantly so the following Show
					// animates them in from index 0.
					this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), false, null);
					this.mSlideAnimController.Show(0, true, () => {
						if( whenEnd != null ) {
							whenEnd();
						}
					});
				});	
			},
			( WWW_ERROR_CODE errorCode ) => {
				DialogManager.Instance.Hide(() => {
					string message = StringUtility.COMMUNICATION_RETRY;

					DialogManager.Instance.ShowRetryDialog(
						StringUtility.ERROR_COMMUNICATION_TITLE,
						message,
						errorCode,
						() => { attempt(true); },
						() => {
							if( whenEnd != null ) {
								whenEnd();
							}
						}
					);
				});
			},
			retry
			);
		};
		attempt(false);
	}
	
	/// <summary>
	/// The old cells slide out before the new ones are built, reset to hidden, and slid in. The
	/// lock is released only when that last Show completes.
	/// </summary>
	void UpdateList()
	{
		this.mScrollController.Stop();
		this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), true, () => {
			this.CreateList();
			this.mSlideAnimController.Hide(0, false, null);
			this.mSlideAnimController.Show(0, true, () => {
				this.mScrollController.OffLock();
			});
		});
		this.mScrollController.OnLock();
	}
	
	/// <summary>
	/// An empty pool triggers a new server search with the stored type and prm. Otherwise the next
	/// page comes straight from the pool.
	/// </summary>
	private void RefreshMessage(int index)
	{
		if ( this.guildsPool.Count == 0 ) {
			this.mScrollController.OnLock();
			this.RefreshList(
			whenEnd: () => {
				this.mScrollController.OffLock();
			});
		} else {
			this.RefreshGuilds();
			this.UpdateList();
		}
	}
	
	/// <summary>
	/// Shuffles the received array in place and replaces the pool's contents with it.
	/// </summary>
	void FillGuilds(GuildListModel[] guildList)
	{
		MenuUtility.Shuffle<GuildListModel>(guildList);
		this.guildsPool.Clear();
		foreach( GuildListModel guild in guildList )
		{
			guildsPool.Add(guild);
		}
	}
	
	/// <summary>
	/// Moves up to 25 guilds from the front of the pool into guilds: a pool of 30 gives 25 now and
	/// 5 on the next call.
	/// </summary>
	void RefreshGuilds()
	{
		guilds.Clear();
		for( int i = 0; i < GUILD_LIMIT_PER_VIEW; ++i )
		{
			if ( guildsPool.Count == 0 ) {
				break;
			}
			guilds.Add(guildsPool[0]);
			guildsPool.RemoveAt(0);
		}
	}
}
