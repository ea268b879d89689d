/*
 * Shows a header and a set of buttons that slide in on Initialize and out on Finish. Pressing a
 * button stores its index as the selected nurture type in MenuManager and pushes a new view built
 * from guildGrowPrefab.
 */
using UnityEngine;

/**
 * 拠点制圧演習View.
 */
public class GuildGrowSelectViewController : UIViewController
{
	private const string TAG = "GuildGrowSelectViewController";

	/** ヘッダー. */
	[SerializeField]
	public GameObject headerPrefab = null;
	private ContentsHeaderViewController headerView = null;

	[SerializeField]
	public GameObject[] slidePrefabs = null;

	/** 拠点育成. */
	[SerializeField]
	public GameObject guildGrowPrefab = null;

	/** Animation controller. */
	private UISlideAnimController mSlideAnimController = null;

	// [UIViewController] awake.
	protected override void Awake()
	{
		base.Awake();

		mSlideAnimController = GetComponent<UISlideAnimController>();
	}

	protected override void Start()
	{
		// コンテンツヘッダー作成.
		CreateHeader();

		mSlideAnimController.SetCell(slidePrefabs);
		// Snaps every slide cell hidden without animation, so the first Show in Initialize slides
		// them in from the hidden state.
		mSlideAnimController.Hide(0, false, null);

		base.Start();
	}

	/** コンテントヘッダー作成. */
	private void CreateHeader()
	{
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		// 範囲にヘッダハマるのでX軸を-50；ボタンにめり込むのでY軸を+290
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_ggk");
		headerView.SetOffset(-50.0f, 290.0f);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// 表示更新.
 		headerView.Show(animated);

		mSlideAnimController.Show(0, animated, () =>
		                          {
			FinishShowAnimation();
		});
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// ヘッダー情報開放処理.
 		if (headerView != null)
 		{
 			headerView.Hide(animated);
 		}

		mSlideAnimController.Hide(0, animated, () =>
		                          {
			FinishHideAnimation();
		});
	}

	/** ボタンメッセージ通知. */
	private void ButtonMessage(int index)
	{
		// Presses are ignored while the view or its slides animate, which keeps a double tap from
		// pushing two views.
		if (IsAnimation() || mSlideAnimController.Playing)
		{
			return;
		}
		// The button index is cast straight to NurtureType, so each button's index must equal the
		// enum value it stands for.
		MenuManager.Instance.selectedNurtureType = (GameUtility.NurtureType)index;
		CreateGuildGrowView();
	}

	private void CreateGuildGrowView()
	{
		GameObject growObj = Instantiate(guildGrowPrefab) as GameObject;
		UIViewController controller = growObj.GetComponent<UIViewController>();
		navigation.PushViewController(controller, Vector3.zero);
	}
}
