/*
 * Shows one guild member's profile: name, attribute icon, guild master mark, rank, total and daily
 * BP, and up to four units with their stats and animations. Setup must be called with the member
 * before Initialize, because Initialize reads that model to fill every field. Once the slide-in
 * finishes, asset bundles for the shown unit ids are loaded, and each load callback creates
 * animations for any unit whose asset is now cached. Finish closes the unit detail view and
 * destroys those animations once the slide-out ends.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 個人詳細の画面制御.
/// </summary>
public class GuildPlayerDetailViewController : UIViewController
{
	// クラス名.
	const string TAG = "GuildPlayerDetailViewController";

	// ヘッダー.
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	// 基本情報
	public GameObject nameObj;
	private UIShadowTextController name;
	public GameObject attrObj;
	private tk2dSprite attr;
	public GameObject masterMarkObj;
	public GameObject rankLabelObj;
	private UIShadowTextController rankLabel;
	public GameObject totalBpLabelObj;
	private UIShadowTextController totalBpLabel;
	public GameObject todayBpLabelObj;
	private UIShadowTextController todayBpLabel;

	// ユニットステータス
	public GameObject[] unitPropertiesObj;
	private UnitPropertyController[] unitProperties;

	// ユニット
	private UnitModel[] unitModels = new UnitModel[4];
	// ユニットアニメーション.
	private GameObject[] unitAnims = new GameObject[DeckModel.DECK_SLOT_NUM_MAX];
	// ユニットオブジェクト.
	public GameObject[] unitObjs;
	// ユニットアニメーションを貼り付けるためのオブジェクト.
	public GameObject[] unitBattleIconsObj;

	/// <summary>
	/// These objects slide in and out together; Start registers them with the slide controller.
	/// </summary>
	public GameObject[] slideObjects;

	// スライドアニメーションコントローラー
	private UISlideAnimController mSlideAnimController;

	// ユニット詳細画面.
	private UnitDetailViewDelegate unitDetailView;

	// ギルドメンバー情報.
	private GuildMemberModel guildMemberModel;

	// ヘッダーオブジェクト.
	private GameObject headerObject;

	/// <summary>
	/// アセットバンドルヘルパー
	/// </summary>
	private AssetBundleHelper assetHelper;

	/// <summary>
	/// 初期化される前の処理
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.mSlideAnimController = this.GetComponent<UISlideAnimController>();
		// The unit detail view is owned here and attached under this view's transform; a long
		// press opens it, and both BackMessage and Finish go through it.
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);

		// ユニットステータス
		unitProperties = new UnitPropertyController[unitPropertiesObj.Length];
		for(int i = 0; i < unitPropertiesObj.Length; ++i)
		{
			unitProperties[i] = unitPropertiesObj[i].GetComponent<UnitPropertyController>();
		}

		// 基本情報
		name = nameObj.GetComponent<UIShadowTextController>();
		attr = attrObj.GetComponent<tk2dSprite>();
		rankLabel = rankLabelObj.GetComponent<UIShadowTextController>();
		totalBpLabel = totalBpLabelObj.GetComponent<UIShadowTextController>();
		todayBpLabel = todayBpLabelObj.GetComponent<UIShadowTextController>();

		// アセットバンドルヘルパーを作成する
		this.assetHelper = AssetBundleHelper.Create(this.gameObject);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		// The cells are registered and hidden before base.Start, so that the first Initialize
		// slides them in from a hidden state.
		this.mSlideAnimController.SetCell(this.slideObjects);

		// 最初は非表示にしておく.
		this.mSlideAnimController.Hide(0, false, null);

		base.Start();
	}

	// 表示するメンバーを設定.
	public void Setup(GuildMemberModel _guildMemberModel)
	{
		guildMemberModel = _guildMemberModel;
	}

	// ヘッダー生成.
	void CreateHeader()
	{
		// The header is built only once, even if Initialize runs again.
		if(headerObject != null)
		{
			return;
		}

		// 生成.
		headerObject = Instantiate(headerPrefab) as GameObject;
		headerObject.transform.parent = gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;

		// 表示内容を設定.
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_pss");
		headerView.SetOffset(-50f, 290f);
	}

	// 初期化される時の処理.
	protected override void Initialize (int arg, bool animated)
	{
		// スーパー.
		base.Initialize(arg, animated);

		// ヘッダー生成.
		CreateHeader();
		headerView.Show(animated);

		// ユニット性能
		List<int> ids = new List<int>();
		GuildMemberModel data = guildMemberModel;
		// The leader slot is always filled. Each sub slot is filled only when its id is non-zero;
		// otherwise its model is set to null, its stats are cleared and its object is hidden, so
		// no unit from an earlier member stays on screen.
		unitModels[0] = UnitModel.GetUnitModel(data.lMid, 0, data.lMonLv, data.lMonSlv, 0, 0, 0);
		unitProperties[0].Setup(unitModels[0]);
		// ids collects only the ids of the units shown, in slot order, for the asset bundle load
		// that starts after the slide-in.
		ids.Add(data.lMid);
		if(data.sub1Mid != 0)
		{
			unitObjs[1].SetActive(true);
			unitModels[1] = UnitModel.GetUnitModel(data.sub1Mid, 0, data.sub1Lv, data.sub1Slv, 0, 0, 0);
			unitProperties[1].Setup(unitModels[1]);
			ids.Add(data.sub1Mid);
		}
		else
		{
			unitModels[1] = null;
			unitProperties[1].Clear();
			unitObjs[1].SetActive(false);
		}
		if(data.sub2Mid != 0)
		{
			unitObjs[2].SetActive(true);
			unitModels[2] = UnitModel.GetUnitModel(data.sub2Mid, 0, data.sub2Lv, data.sub2Slv, 0, 0, 0);
			unitProperties[2].Setup(unitModels[2]);
			ids.Add(data.sub2Mid);
		}
		else
		{
			unitModels[2] = null;
			unitProperties[2].Clear();
			unitObjs[2].SetActive(false);
		}
		if(data.sub3Mid != 0)
		{
			unitObjs[3].SetActive(true);
			unitModels[3] = UnitModel.GetUnitModel(data.sub3Mid, 0, data.sub3Lv, data.sub3Slv, 0, 0, 0);
			unitProperties[3].Setup(unitModels[3]);
			ids.Add(data.sub3Mid);
		}
		else
		{
			unitModels[3] = null;
			unitProperties[3].Clear();
			unitObjs[3].SetActive(false);
		}

		// ギルド情報
		name.Text = data.name;
		attr.spriteId = attr.GetSpriteIdByName(GameUtility.AttrFileName(data.attr));
		masterMarkObj.SetActive(data.IsMaster); // ギルマス
		rankLabel.Text = data.lv.ToString();
		// "#,##0" groups thousands and always shows at least one digit: 1234567 becomes
		// "1,234,567" in a culture that uses commas, and 0 becomes "0".
		totalBpLabel.Text = string.Format("{0:#,##0}", data.rgeBPoint);
		todayBpLabel.Text = string.Format("{0:#,##0}", data.dailyBPoint);

		// 終了.
		mSlideAnimController.Show(0, animated,
		() =>
		{
			// 通信終了.
			FinishShowAnimation();

			// ローカルにユニットをキャッシュします
			this.assetHelper.LoadUnitAssetBundle(
				ids,
				this.OnCreateUnitAnim);
		});
	}

	// 終了する時の処理.
	protected override void Finish (bool animated)
	{
		base.Finish(animated);
		if(headerView != null)
		{
			headerView.Hide(animated);
		}

		// The unit detail view is closed before the slide-out starts.
		unitDetailView.Close();

		// 終了.
		mSlideAnimController.Hide(0, animated,
		() =>
		{
			// ユニットアニメーション削除
			for(int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i)
			{
				// The animations are destroyed only in the hide callback, after the slide-out has
				// finished.
				DestroyUnitAnim(i);
			}

			// 通信終了.
			FinishHideAnimation();
		});
	}

	/*!
	 * メニューリストセル長押しメッセージ
	 */
	public void RecievedCellLongMessage(GameObject obj)
	{
		if(IsAnimation())
		{
			return;
		}

		UnitCellController cell = obj.GetComponent<UnitCellController>();
		if(cell != null)
		{
			unitDetailView.Open(cell.unitModel, null);
		}
	}

	/*!
	 * 戻るメッセージ
	 */
	public override bool BackMessage(bool goToTop = false)
	{
		// The result comes entirely from the unit detail view, and goToTop is not used.
		return unitDetailView.BackMessage();
	}

	/// <summary>
	/// ユニットアニメ生成のためのリスナー
	/// </summary>
	private void OnCreateUnitAnim(int id)
	{
		// The id that the load reports is not used: each callback scans every slot again, and
		// lock(this) keeps two callbacks from running that scan at the same time.
		lock(this)
		{
			this.CreateUnitAnim();
		}
	}

	/*!
	 * ユニットアニメ生成.
	 */
	private void CreateUnitAnim()
	{
		UnitFactory fc = UnitFactory.Instance;
		for(int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; ++i)
		{
			UnitModel unit = unitModels[i];
			// A slot is skipped if it is empty, already has an animation, or its asset is not
			// cached yet, so repeated callbacks create each animation once, as the assets arrive.
			if(unit == null || unitAnims[i] != null || ! fc.CachedKey(unit.Id))
			{
				continue;
			}
			else
			{
				unitAnims[i] = fc.CreateUnitAnim(unit.Id, true, unitBattleIconsObj[i], GameUtility.MENU_UNIT_ANIM_SCALE);
				AnimationController anim = unitAnims[i].GetComponent<AnimationController>();
				// The animation is flipped for any unit whose Dir is not zero.
				anim.Flip = (unit.Dir == 0)? false: true;
			}
		}
	}

	/*!
	 * ユニットアニメ削除.
	 */
	private void DestroyUnitAnim(int slot)
	{
		if(unitAnims[slot] != null)
		{
			UnitFactory.Instance.DestroyUnitAnim(unitAnims[slot]);
			unitAnims[slot] = null;
		}
	}
}
