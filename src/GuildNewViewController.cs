/*
 * Shows the guild menu to a player who is not in a guild, and sends a player who is in one to the
 * guild top view instead. On each Initialize it asks GuildManager for the player's guild state
 * with a request that can be retried. If the player has joined, the root view controller is
 * replaced. Otherwise a pool of buttons, built once, is filled from the menus array and slid in,
 * and a one-time guild intro tutorial may follow. A menu tap creates a guild, cancels a pending
 * join request, or pushes the entry's prefab as a new view, and each network step uses a
 * self-calling attempt delegate that a retry dialog can call again.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// ギルドトップ画面.
/// </summary>
public class GuildNewViewController : UIViewController
{
	// クラス名.
	const string TAG = "GuildNewViewController";

	/// <summary>
	/// Serializable lets Unity save and edit the entries of the public menus array in the
	/// inspector; each entry pairs a menu type with its button title and, for screens that are
	/// pushed, the prefab to instantiate.
	/// </summary>
	[Serializable]
	public class Menu
	{
		public Type type; // メニューの種類.
		public string title; // タイトル.
		public GameObject prefab; // プレハブ..
	}

	// メニューの種類
	public enum Type
	{
		Creation, // ギルド作成.
		Join, // ギルド検索.
		JoinCancel, // ギルド加入申請取りやめ.
		InvitationList, // 招待リスト.
		Ranking, // ギルドランキング.
		Reward, // 全員報酬.
	}

	// ヘッダー.
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	public Menu[] menus; // ギルドメニュー.
	private GameObject[] menuObjs;

	public GameObject buttonRoot;
	/// <summary>
	/// Set when the joined-player path swaps the root view, so that Finish skips hiding the header
	/// and menu, which were never shown.
	/// </summary>
	private bool changeTopView;

	private UISlideAnimController mSlideAnimController;

	/// <summary>
	/// Initialize can run more than once; this flag keeps the header and the button pool from being
	/// built twice.
	/// </summary>
	private bool isInitialized = false;

	/// <summary>
	/// 初期化される前の処理
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.mSlideAnimController = this.GetComponent<UISlideAnimController>();
	}

	// 初期化.
	void Init()
	{
		CreateHeader();
		CreateMenu();
	}

	void OnDestroy()
	{
		// メニュー破棄.
		DestroyMenuObjs();
	}

	// メニュー破棄.
	void DestroyMenuObjs()
	{
		// menuObjs stays null until Init has run, so destroying the view before its first
		// Initialize does nothing here.
		if(menuObjs != null)
		{
			foreach(GameObject obj in menuObjs)
			{
				if(obj != null)
				{
					Destroy(obj);
				}
			}
		}
	}

	// ヘッダー生成.
	void CreateHeader()
	{
		// 生成.
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;

		// 表示内容を設定.
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_gld");
		headerView.SetOffset(-50f, 290f);
	}

	// 初期化される時の処理.
	protected override void Initialize (int arg, bool animated)
	{
		// スーパー.
		base.Initialize (arg, animated);

		if(!isInitialized)
		{
			// 初期化.
			Init();
			isInitialized = true;
		}

		// トップを変えるフラグ
		changeTopView = false;

		// The delegate is declared null first so that the lambda can refer to itself; the retry
		// dialog calls attempt(true) to send the same request again with the retry flag set.
		Action<bool> attempt = null;
		attempt = (bool retry) =>
		{
			// ギルド加入かチェック
			GuildManager guildMan = GuildManager.Instance;
			// The last callback passed here shows the loading dialog, and both the result path and
			// the error path call DialogManager.Hide before showing anything else.
			guildMan.RequestGuildUser((GuildUserResultModel obj) =>
			{
				// ローディングを閉じる
				DialogManager.Instance.Hide(() =>
				{
					// 加入している場合はトップ画面を差し替える
					if(guildMan.HasJoined)
					{
						// A joined player never sees this screen's buttons: showing is marked
						// finished at once, and changeTopView tells Finish that there is nothing
						// to slide out.
						FinishShowAnimation();
						changeTopView = true;
						ChangeTopView();
					}
					// 加入していない場合は表示終了
					else
					{
						SetupMenu();
						headerView.Show(animated);
						mSlideAnimController.Show(0, animated, () =>
						{
							// 通信終了.
							FinishShowAnimation();

							// ギルド 説明確認.
							MenuManager menuMan = MenuManager.Instance;
							// The intro dialog keeps appearing until its flag is set, and the flag
							// is set in the dialog's callback, so it is shown only while the flag
							// is unset.
							if(!menuMan.IsExtTutorialCrear(GameUtility.ExtTutorialFlag.GuildIntro) )
							{
								// ダイアログ表示.
								DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_GUILD_INTRO, GameUtility.TutorialPosition.Middle,
								() =>
								{
									// フラグを更新する.
									menuMan.SetExtTutorialCrear(GameUtility.ExtTutorialFlag.GuildIntro);
								}, false);
							}
						});
					}
				});
			}, (WWW_ERROR_CODE errorCode) =>
			{
				DialogManager.Instance.Hide(() =>
				{
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,() =>
					{
						attempt(true);
					});
				});
			},
			() =>
			{
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
			}, true, retry);
		};
		attempt(false);
	}

	// 終了する時の処理.
	protected override void Finish (bool animated)
	{
		// スーパー.
		base.Finish (animated);

		// With the root already replaced, hiding ends at once, with no header or slide animation.
		if(changeTopView)
		{
			FinishHideAnimation();
		}
		else
		{
			if(headerView != null)
			{
				headerView.Hide(animated);
			}
			mSlideAnimController.Hide(0, animated, () =>
			{
				// 通信終了.
				FinishHideAnimation();
			});
		}
	}

	// メニュー選択時のメッセージ.
	private void ButtonMessage(Menu menu)
	{
		// Taps that arrive during a show or hide animation are ignored.
		if(IsAnimation())
		{
			return;
		}

		switch(menu.type)
		{
		case Type.Creation: // ギルド作成
			TryCreateGuild();
			break;

		case Type.JoinCancel: // 申請を取りやめる
			ShowJoinCancelDialog();
			break;

		// Join, InvitationList, Ranking and Reward all land here: the entry's prefab is
		// instantiated and its UIViewController is pushed onto the navigation stack, so each of
		// those entries needs a prefab.
		default:
			GameObject obj = Instantiate(menu.prefab) as GameObject;
			UIViewController controller = obj.GetComponent<UIViewController>();

			// 遷移する.
			navigation.PushViewController(controller, Vector3.zero, true);
			break;
		}
	}

	// メニューのタブメッセージ.
	public void TabMessage(int index)
	{
	}

	// ギルド作成
	void TryCreateGuild()
	{
		// ギルド名設定
		DialogManager.Instance.ShowGuildNameDialog(
			StringUtility.GUILD_CREATE_TITLE, 
			StringUtility.GUILD_CREATE_EXPLAIN, 
			StringUtility.GUILD_CREATE_SUBMIT,
			StringUtility.BACK,
		(string guildName) =>
		{
			// NGワードを含む場合
			if(GameUtility.IsNgWord(guildName))
			{
				// A name that contains an NG word gets a notice whose callback is TryCreateGuild
				// itself, so the name dialog opens again for another try.
				DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CREATE_INVALID_NAME, StringUtility.YES, TryCreateGuild, true);
			}
			else
			{
				Action<bool> attempt = null;
				attempt = (bool retry) => 
				{
					// 通信中表示
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

					// リクエスト送信
					GuildManager.Instance.RequestGuildCreate(guildName, (GuildCreateResultModel res) =>
					{
						// On success the player now owns a guild, so once the success dialog's
						// callback runs, the root is swapped for the guild top view.
						DialogManager.Instance.Hide(() =>
						{
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CREATE_SUCCESS, StringUtility.YES, () =>
							{
								ChangeTopView();
							}, true);
						});
					}, (WWW_ERROR_CODE errorCode) => 
					{
						DialogManager.Instance.Hide(() =>
						{
							// 失敗しました。
							// [もう一度送信しますか？]
							// OK:再取得　NO:クリア.
							string message = StringUtility.COMMUNICATION_RETRY;
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, message, errorCode,
							() =>
							{
								attempt(true);
							});
						});
					}, retry);
				};
				attempt(false);
			}
		}, true);
	}

	// メニュー生成.
	void CreateMenu()
	{
		MenuFactory menuFactory = MenuFactory.Instance;
		// A fixed pool of five buttons is stacked 120 units apart under buttonRoot, at y = 0,
		// -120, -240, -360 and -480. The pool is registered with the slide controller and hidden
		// at once, so the buttons stay out of view until Initialize slides them in.
		menuObjs = new GameObject[5];
		Vector3 pos = Vector3.zero;
		for(int i = 0; i < menuObjs.Length; ++i)
		{
			// メニューボタン生成.
			GameObject obj = menuFactory.CreateCommonMenuButton();
			menuObjs[i] = obj;
			obj.transform.parent = buttonRoot.transform;
			obj.transform.localPosition = pos;
			pos.y -= 120f;
		}

		// 生成したセルをスライドアニメコントローラに登録
		mSlideAnimController.SetCell(menuObjs);

		// 最初は非表示にしておく.
		mSlideAnimController.Hide(0, false, null);
	}

	// メニューを設定する.
	void SetupMenu()
	{
		GuildManager gm = GuildManager.Instance;
		int index = 0;
		// Entries fill the buttons in menus order, and index counts only the entries that are
		// kept. For example, with six entries, one of each type: without a pending join request
		// JoinCancel is skipped and five buttons are used; with one, Creation and Join are
		// skipped, four buttons are used and the fifth is hidden below.
		for(int i = 0; i < menus.Length; ++i)
		{
			// menu is declared inside the loop, so each button's lambda captures its own entry
			// rather than the last one.
			Menu menu = menus[i];

			// 加入申請中の場合は作成ボタンを出さない
			if((menu.type == Type.Creation) && gm.JoinRequesting)
			{
				continue;
			}
			// 加入申請中の場合は検索ボタンを出さない
			if(menu.type == Type.Join && gm.JoinRequesting)
			{
				continue;
			}
			// 加入申請中でない場合は申請取りやめボタンを出さない
			if(menu.type == Type.JoinCancel && ! gm.JoinRequesting)
			{
				continue;
			}

			GameObject obj = menuObjs[index];
			obj.SetActive(true);

			// 共通メニューボタン設定
			CommonMenuButtonController comMenu = obj.GetComponent<CommonMenuButtonController>();
			comMenu.Setup(menu.title, CommonMenuButtonController.Size.Large, () =>
			{
				ButtonMessage(menu);
			});
			comMenu.SetEnable(true);

			// ギルド招待リストボタンなら通知バッジを登録
			if(menu.type == Type.InvitationList)
			{
				// The invitation list button is the only one that gets a notification badge, and
				// its count comes from GuildManager.GetNotificationCount.
				comMenu.SetNotificationUpdater(GuildManager.Instance.GetNotificationCount);
			}

			++index;
		}

		// 余ったボタンは非表示にする
		for(int i = index; i < menuObjs.Length; ++i)
		{
			menuObjs[i].SetActive(false);
		}
	}

	// トップ画面を加入済み用に差し替える
	private void ChangeTopView()
	{
		GameObject obj = MenuFactory.Instance.CreateGuildTopView();
		UIViewController controller = obj.GetComponent<UIViewController>();
		// ChangeRootViewController replaces this screen as the root instead of pushing a view over
		// it.
		navigation.ChangeRootViewController(controller, Vector3.zero, true);
	}

	/// <summary>
	/// 申請取りやめ確認ダイアログを表示
	/// </summary>
	void ShowJoinCancelDialog()
	{
		GuildManager gm = GuildManager.Instance;

		// データがない場合
		var guildModel = gm.GetJoiningGuild();
		// With no joining-guild data there is nothing to cancel, so the success message is shown
		// without sending any request.
		if(guildModel == null)
		{
			DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CANCEL_SUCCESS, StringUtility.YES, null, true);
			return;
		}

		// 一覧用モデルに変換
		var guildListModel = GameUtility.ToGuildListModel(guildModel);

		//　ギルドへの加入申請を取りやめますか？
		DialogManager.Instance.ShowGuildJoinCancelDialog(guildListModel,
			StringUtility.GUILD_JOIN_CANCEL_TITLE, StringUtility.GUILD_JOIN_CANCEL_EXPLAIN, StringUtility.GUILD_JOIN_CANCEL_EXPLAIN2, StringUtility.GUILD_JOIN_CANCEL_EXPLAIN3, StringUtility.GUILD_JOIN_CANCEL_YES, StringUtility.BACK,
		() =>
		{
			Action<bool> attempt = null;
			attempt = (bool retry) =>
			{
				DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

				// 申請取りやめ通信
				GuildManager.Instance.RequestGuildCancelRequest(WWWManager.Instance.Uid,
					() =>
					{
						DialogManager.Instance.Hide(() =>
						{
							// After a cancel, a fresh instance of this screen replaces the root,
							// so SetupMenu runs again with the new request state and shows
							// Creation and Join instead of JoinCancel.
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CANCEL_SUCCESS, StringUtility.YES, CreateGuildNewView, true);
						});
					},
					(WWW_ERROR_CODE errorCode) =>
					{
						DialogManager.Instance.Hide(() =>
						{
							// すでに加入済みの場合: トップ画面を差し替える
							if(errorCode == WWW_ERROR_CODE.GuildAlreadyJoined)
							{
								// When the server reports that the player has already joined a
								// guild, WWWManager.Clear is called, and the notice's callback
								// switches the root to the guild top view instead of offering a
								// retry.
								WWWManager.Instance.Clear();
								DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_JOINED, StringUtility.YES, ChangeTopView, true);
							}
							// 失敗
							else
							{
								DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
								() =>
								{
									attempt(true);
								});
							}
						});
					},
					retry
				);
			};
			attempt(false);
		});
	}

	// このViewを生成させる
	void CreateGuildNewView()
	{
		GameObject obj = MenuFactory.Instance.CreateGuildNewView();
		GuildNewViewController controller = obj.GetComponent<GuildNewViewController>();
		navigation.ChangeRootViewController(controller, Vector3.zero, true);
	}
}
