/*
 * Drives the evolution screen. Initialize loads the selected base unit, derives the evolved unit
 * from master data, starts loading both units' animation bundles, fills the material slots and
 * decides from level, coins, materials, unit capacity and exploring whether evolution is allowed,
 * showing at most one specific reason when it is not. The screen fades in through SetAlpha, and
 * Finish fades it out and destroys the unit animations. EvolutionMessage confirms with a dialog,
 * sends the request with retry, reloads both bundles and then shows the result overlay, whose
 * close pops this view. The long-press handlers open the unit detail view, and every input handler
 * ignores input while an animation runs or that view is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UnitEvolutionViewController : UIViewController
{
	private const string TAG = "UnitEvolutionViewController";
	private const int INVALID_SLOT = -1;
	private const int LEADER_SLOT = 0;
	
	/// <summary>
	/// Fade durations in seconds used by SpriteAppearProduction and SpriteDisappearProduction.
	/// </summary>
	private const float SpriteAppearProductionTime = 0.1f;
	private const float SpriteDisappearProductionTime = 0.1f;
	
	public GameObject resultPrefab;
	
	/// <summary>
	/// 合成ボタンが無効な原因を表示する用
	/// </summary>
	public GameObject cantEvolutionObj;
	/// <summary>
	/// Reason messages; Initialize hides them all, then shows at most one.
	/// </summary>
	public GameObject lackOfLevelObj;
	public GameObject lackOfCoinObj;
	public GameObject favoriteErrorObj;
	public GameObject deckErrorObj;
	public GameObject exploreErrorObj;
	
	/// <summary>
	/// 合成コストオーバーのエラー用メッセージ
	/// </summary>
	public GameObject costOverErrorObj;

	/// <summary>
	/// Hidden when no slot lacks a material; otherwise left as it is in the scene.
	/// </summary>
	public GameObject LackOfMaterialObj;
	
	public GameObject baseUnitObj;
	private UnitCellController baseUnit;

	public GameObject baseUnitPropertyObj;
	private UnitPropertyController baseUnitProperty;

	public GameObject baseBattleIconObj;
	/// <summary>
	/// Stays null until OnCreateUnitAnim runs for the base unit's bundle, which is why SetAlpha
	/// checks it.
	/// </summary>
	private AnimationController baseBattleIcon;
	
	public GameObject buttonObj;
	private tk2dUIButton button;
	
	// 必要コインと要素セルの取得
	public GameObject costNumObj;
	private UIShadowTextController costNum;
	
	public GameObject[] materialSlotsObj;
	private UnitMaterialSlotController[] materialSlots;

	/// <summary>
	/// 合成後のキャラの情報
	/// </summary>
	public GameObject resultUnitObj;
	private UnitCellController resultUnit;

	public GameObject resultUnitPropertyObj;
	private UnitPropertyController resultUnitProperty;

	public GameObject resultBattleIconObj;
	private AnimationController resultBattleIcon;

	public GameObject resultSkillObj;
	public GameObject resultLSkillObj;

	/// <summary>
	/// 未発見キャラ表示オブジェクト
	/// </summary>
	public GameObject resultUnknownUnit;
	public GameObject resultUnknownIcon;

	/// <summary>
	/// Format string given the material's owned count as its only argument.
	/// </summary>
	public string ownedLabelFormat = string.Empty;

	public string successTitle = string.Empty;
	public string successExplain = string.Empty;

	/// <summary>
	/// キャラクター詳細と最初のスプライトアニメに使用する
	/// </summary>
	public GameObject alphaAnimationRoot;

	private UnitDetailViewDelegate unitDetailView;
	/// <summary>
	/// Filled in Awake from alphaAnimationRoot; SetAlpha fades these sprites and texts.
	/// </summary>
	private tk2dBaseSprite[] alphaAnimationSprites;
	/// <summary>
	/// Each sprite's alpha as read in Awake, so fades scale it instead of forcing every sprite to
	/// full opacity.
	/// </summary>
	private float[] alphaAnimationSpritesOriginal;
	private tk2dTextMesh[] alphaAnimationTexts;

	private UnitModel baseUnitModel;
	private GameObject baseUnitAnim;
	private UnitModel resultUnitModel;
	private UnitMasterModel resultUnitMasterModel;
	private GameObject resultUnitAnim;

	/// <summary>
	/// Sized from the evolution model's materialCount, while the request array in EvolutionMessage
	/// uses materialCount from GetGupNum; that count must be at least this array's length or the
	/// copy loop indexes past the request array.
	/// </summary>
	private UnitModel[] materialUnitModels;
	private int materialCount;

	/// <summary>
	/// Decided in Initialize and reapplied to the button when the detail view closes.
	/// </summary>
	private bool evolutable;

	private AssetBundleHelper assetHelper;

	/// <summary>
	/// Whether the evolved unit is unlocked for the user; when false the result cell stays hidden
	/// and the unknown placeholders remain.
	/// </summary>
	private bool evolutionUnitUnlocked = true;
	
	/// <summary>
	/// Inverse of the button's Disable flag.
	/// </summary>
	public bool ButtonEnable
	{
		get { return !button.Disable; }
		set { button.Disable = !value; }
	}
	
	// ソートメソッドインスタンス用
	private class MaterialSorter : IComparer<UnitModel> 
	{ 
		private UserModel userModel;
		private MenuManager menuMan;
		
		public MaterialSorter(UserModel userModel_)
		{
			this.userModel = userModel_;
			this.menuMan = MenuManager.Instance;
		}
		
		public int Compare(UnitModel x, UnitModel y)
		{ 
			bool xIsDecked = this.userModel.IsDecked(x.Uid) == true || 
				this.menuMan.IsExploring(x.Uid) == true;
			bool yIsDecked = this.userModel.IsDecked(y.Uid) == true ||
				this.menuMan.IsExploring(y.Uid) == true;
			
			if(xIsDecked == true && yIsDecked == true)
			{
				// Both decked or exploring: lower level first.
				return x.Lv - y.Lv;
			}
			else if(xIsDecked == true)
			{
				// デッキに編成されている場合は優先度を落とす
				return 1;
			}
			else if(yIsDecked == true)
			{
				return -1;
			}
			
			return (x as UnitModel).Lv - (y as UnitModel).Lv; 
		} 
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		// The base initialization runs before the components are cached.
		base.Awake();

		// ユニットのアイコン
		baseUnit = baseUnitObj.GetComponent<UnitCellController>();
		
		// ユニットの各パラメータ表示
		baseUnitProperty = baseUnitPropertyObj.GetComponent<UnitPropertyController>();
		
		// ボタンのセットアップ
		button = buttonObj.GetComponent<tk2dUIButton>();

		// 合成コストのセットアップ
		costNum = costNumObj.GetComponent<UIShadowTextController>();

		// マテリアル用スロット上限値分セットアップ
		materialSlots = new UnitMaterialSlotController[materialSlotsObj.Length];
		for(int i = 0; i < materialSlotsObj.Length; ++i)
		{
			materialSlots[i] = materialSlotsObj[i].GetComponent<UnitMaterialSlotController>();
		}

		// 合成後のユニットのアイコン
		resultUnit = resultUnitObj.GetComponent<UnitCellController>();
		
		// 合成後のユニットの各パラメータ表示
		resultUnitProperty = resultUnitPropertyObj.GetComponent<UnitPropertyController>();
		
		// ユニット詳細表示を作成
		unitDetailView = new UnitDetailViewDelegate(this.gameObject.transform);
		
		// GetComponentsInChildren without includeInactive skips inactive children, so sprites and
		// texts inactive at Awake are never faded.
		alphaAnimationSprites = alphaAnimationRoot.GetComponentsInChildren<tk2dBaseSprite>();
		alphaAnimationSpritesOriginal = new float[alphaAnimationSprites.Length];
		for(int i = 0; i < alphaAnimationSprites.Length; ++i)
		{
			alphaAnimationSpritesOriginal[i] = alphaAnimationSprites[i].color.a;
		}

		alphaAnimationTexts = alphaAnimationRoot.GetComponentsInChildren<tk2dTextMesh>();
	}
	
	protected override void Start() 
	{
		// 合成キャラは非表示
		resultUnitObj.SetActive(false);

		// 最初はコストは表示しない
		SetCost(0);
		// Everything starts fully transparent and the button disabled until Initialize decides.
		SetAlpha(0.0f);
		button.Disable = true;
		
		// Created before base.Start, because Initialize uses the helper to load the unit bundles.
		assetHelper = AssetBundleHelper.Create(gameObject);

		base.Start();
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		int selectedUid = MenuManager.Instance.evolutionSelectedUserUnitId;
		
		// -1 means no unit was selected; after logging, uid 0 is used.
		if(selectedUid == -1)
		{
			UnityEngine.Debug.LogError("UserUnitId is not selected");
			selectedUid = 0;
		}
		
		List<int> assetBundleIds = new List<int>();
		
		// 合成のベースになるキャラを設定
		baseUnitModel = UserManager.Instance.User.GetUnit(selectedUid);
		baseUnit.Setup(baseUnitModel);
		baseUnitProperty.Setup(baseUnitModel);
		
		// レベルを取得
		bool lvEqNeedLv = (baseUnitModel.IsMaxLv == false);
		assetBundleIds.Add(baseUnitModel.Id);
		
		// 合成後のキャラを設定
		resultUnitMasterModel = MasterManager.Instance.GetEvolutionUnit(baseUnitModel.Id);
		// The fixed arguments build a display-only model of the evolved unit.
		resultUnitModel = UnitModel.GetUnitModel(resultUnitMasterModel.id, 0, 1, 1, 0, 0, 0);
		
		evolutionUnitUnlocked = UserManager.Instance.User.IsUnitUnlocked(resultUnitMasterModel.id);
		
		if(resultUnitModel != null)
		{
			// The result cell is shown only when the evolved unit is unlocked; its animation
			// bundle is also loaded only then.
			resultUnitObj.SetActive(evolutionUnitUnlocked);
			resultUnit.Setup(resultUnitModel);
			resultUnitProperty.Setup(resultUnitModel);
			
			if(evolutionUnitUnlocked)
			{
				assetBundleIds.Add(resultUnitModel.Id);
				resultUnknownUnit.SetActive(false);
				resultUnknownIcon.SetActive(false);
			}
		}
		else
		{
			// ステータス表示をクリア
			resultUnitProperty.Clear();
			
			// アクションスキル表示はクリア
			resultSkillObj.SetActive(false);
			
			// リーダースキル表示はクリア
			resultLSkillObj.SetActive(false);
			
			resultUnitObj.SetActive(false);
		}
		
		// 進化できるかどうかのコスト計算
		int cost = UnitModel.GetUnitEvolutionCost(resultUnitModel.Rarity);
		// Coins below the cost block evolution; for example a cost of 5000 against 4999 coins sets
		// lackCost.
		bool lackCost = (UserManager.Instance.User.Coin < cost);
		costNum.Text = cost.ToString();
		
		// リソース計算
		bool canReplaceUnit = (UserManager.Instance.CanReplaceUnit(baseUnitModel.Uid, resultUnitModel.Cost) == false);

		// OnCreateUnitAnim is called with each id as its bundle loads.
		this.assetHelper.LoadUnitAssetBundle(assetBundleIds, OnCreateUnitAnim);
		
		// 進化用素材となるキャラを作成
		// 合成の素材になるキャラのスロット情報を取得
		UnitEvolutionModel unitEvolutionModel = MenuUtility.GetUnitEvolutionModel(baseUnitModel.Id);
		bool lackMaterial = false;
		bool containsExploreDecked = false;
		bool containsExplore = false;
		bool containsFavorite = false;
		
		UserModel user = UserManager.Instance.User;
		MenuManager menuMan = MenuManager.Instance;
		
		this.materialCount = this.resultUnitMasterModel.GetGupNum();
		
		this.materialUnitModels = new UnitModel[unitEvolutionModel.materialCount];
		
		// Iterates over every slot object, so the evolution model's materials and
		// materialUnitModels must have at least as many entries as there are slots.
		for(int index = 0; index < materialSlots.Length; ++index)
		{
			UnitEvolutionMaterialModel unitEvolutionMaterialModel = unitEvolutionModel.materials[index];	
			int unitId = unitEvolutionMaterialModel.mid;
			
			// A mid of 0 marks an empty slot, which is cleared.
			if(unitId != 0)
			{
				// A consumable material is the user's own unit; any other sets lackMaterial,
				// records one reason (decked before exploring before favorite) and shows a
				// placeholder model of the required unit.
				if(unitEvolutionMaterialModel.consumable == true)
				{
					this.materialUnitModels[index] = user.GetUnit(unitEvolutionMaterialModel.consumableUid);
				}
				else
				{
					lackMaterial = true;
					
					if(unitEvolutionMaterialModel.containsDeckedUnit)
					{
						containsExploreDecked = true;
					}
					else if(unitEvolutionMaterialModel.containsExploreUnit)
					{
						containsExplore = true;
					}
					else if(unitEvolutionMaterialModel.containsFavoriteUnit)
					{
						containsFavorite = true;
					}
					
					// 進化素材キャラをアセットバンドルから生成しているので直に設定
					this.materialUnitModels[index] = UnitModel.GetUnitModel(unitId, 0, 1, 1, 0, 0, 0);
				}
				
				materialSlots[index].Setup(this.materialUnitModels[index], unitEvolutionMaterialModel.consumable,
					String.Format(ownedLabelFormat, unitEvolutionMaterialModel.ownedCount));
			}
			else
			{
				materialSlots[index].Clear();
			}
		}

		if(lackMaterial == false)
		{
			this.LackOfMaterialObj.SetActive(false);
		}
		
		// 探索中かどうか
		bool isExploring = menuMan.IsExploring(this.baseUnit.unitModel.Uid);
		
		// Evolution needs all five conditions: max level, enough coins, every material consumable,
		// room for the evolved unit and the base not exploring.
		evolutable = (	
			lvEqNeedLv == false 		// 合成ベースのキャラのレベルが足りない
			&& lackCost == false 		// 合成のコイン
			&& lackMaterial == false 	// 合成の素材の準備が出来ているか
			&& canReplaceUnit == false	// 合成後のキャラは所持上限数以上を所持出来ない
			&& isExploring == false		// 探索中
		);
		
		ButtonEnable = evolutable;
		
		// 進化ボタンが使用できない場合
		this.cantEvolutionObj.SetActive(false);
		
		// Every reason is hidden first so only the one chosen below can remain visible.
		this.lackOfLevelObj.SetActive(false);
		this.costOverErrorObj.SetActive(false);
		this.favoriteErrorObj.SetActive(false);
		this.deckErrorObj.SetActive(false);
		this.exploreErrorObj.SetActive(false);
		this.lackOfCoinObj.SetActive(false);
		
		// Only the first matching reason is shown; for example with both level and coins lacking,
		// only the level message appears. If materials are lacking with none of the three reason
		// flags set, no specific message is shown, but cantEvolutionObj still is.
		if(this.ButtonEnable == true)
		{
			// 合成ベース、素材、コストにも問題は無かった
		}
		else if(lvEqNeedLv == true)
		{
			this.lackOfLevelObj.SetActive(true);
		}
		else if(canReplaceUnit == true)
		{
			this.costOverErrorObj.SetActive(true);
		}
		else if(lackCost == true)
		{
			this.lackOfCoinObj.SetActive(true);
		}
		else if(containsFavorite == true)
		{
			// 素材のどれかにお気に入り登録されている
			this.favoriteErrorObj.SetActive(true);
		}
		else if(isExploring == true)
		{
			this.exploreErrorObj.SetActive(true);
		}
		else if(containsExploreDecked == true)
		{
			// 素材のどれかがデッキに編成されている
			this.deckErrorObj.SetActive(true);
		}
		else if(containsExplore == true)
		{
			// 素材のどれかが冒険中
			this.exploreErrorObj.SetActive(true);
		}
		
		if(this.ButtonEnable == false)
		{
			this.cantEvolutionObj.SetActive(true);
		}

		// Starts the fade-in, which ends by calling FinishShowAnimation.
		showedCallback();	
	}
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		
		// ユニット詳細表示を閉じる
		unitDetailView.Close();
		
		// A coroutine cannot start on an inactive GameObject, so the fade is skipped then and the
		// unit animations are destroyed only in the active branch.
		if(this.gameObject.activeInHierarchy)
		{
			this.StartCoroutine(this.SpriteDisappearProduction(() => {
				
				UnitFactory.Instance.DestroyUnitAnim(this.baseUnitAnim);
				UnitFactory.Instance.DestroyUnitAnim(this.resultUnitAnim);
				
				this.FinishHideAnimation();
			}));
		}
		else
		{
			this.FinishHideAnimation();
		}
	}

	/// <summary>
	/// Showeds the callback.
	/// </summary>
	private void showedCallback()
	{
		this.StartCoroutine(this.SpriteAppearProduction(() => {
			FinishShowAnimation();
		}));
	}
	
	/// <summary>
	/// スプライト表示演出.
	/// </summary>
	/// <returns>The appear production.</returns>
	/// <param name="whenEnd">完了時コールバック.</param>
	private IEnumerator SpriteAppearProduction(Action whenEnd)
	{
		float time = 0.0f;
		
		while(time < SpriteAppearProductionTime)
		{
			// Alpha rises linearly; at 0.05 s it is 0.05 / 0.1 = 0.5, and after the loop it is set
			// to exactly 1.
			this.SetAlpha(time / SpriteAppearProductionTime);
			yield return 0;
			time += Time.deltaTime;
		}
		
		this.SetAlpha(1.0f);
		
		if(whenEnd != null)
		{
			whenEnd();
		}
	}
	
	/// <summary>
	/// スプライト非表示演出.
	/// </summary>
	/// <returns>The disappear production.</returns>
	/// <param name="whenEnd">完了時コールバック.</param>
	private IEnumerator SpriteDisappearProduction(Action whenEnd)
	{
		float time = 0.0f;
		
		while(time < UnitEvolutionViewController.SpriteDisappearProductionTime)
		{
			// The mirror of the fade-in: at 0.05 s alpha is 1 - 0.5 = 0.5, and after the loop it
			// is set to exactly 0.
			float alpha = 1.0f - (time / SpriteDisappearProductionTime);
			this.SetAlpha(alpha);
			yield return 0;
			time += Time.deltaTime;
		}
		
		this.SetAlpha(0.0f);
		
		if(whenEnd != null)
		{
			whenEnd();
		}
	}

	/// <summary>
	/// Evolutions the message.
	/// </summary>
	public void EvolutionMessage()
	{
		// 演出中は無効
		if(this.IsAnimation() == true)
		{
			return;
		}
		
		// ダイアログ表示中は無効
		if(unitDetailView.isOpen)
		{
			return;
		}
		
		// 合成不可は無効
		if(this.ButtonEnable == false)
		{
			return;
		}
		
		// リクエストパラメータを作成
		EvolutionRequestParams requestParams = new EvolutionRequestParams();
		
		// 合成ベースのキャラを指定
		requestParams.baseUid = this.baseUnitModel.Uid;
		
		// 合成素材のキャラを指定
		requestParams.materialUids = new int[materialCount];
		// Copies each material uid; the base unit itself is sent separately as baseUid.
		for(int i = 0; i < materialUnitModels.Length; ++i)
		{
			requestParams.materialUids[i] = this.materialUnitModels[i].Uid;
		}
		
		// 合成後のキャラを指定
		requestParams.resultUnitId = this.resultUnitModel.Id;

		string explain = null;

		// お気に入りなら
		if(this.baseUnit.Favorite)
		{
			explain = StringUtility.UNIT_EVOLUTION_DIALOG_FAVORITE_EXPLAIN;
		}
		else
		{
			explain = StringUtility.UNIT_EVOLUTION_DIALOG_EXPLAIN;
		}

		DialogManager.Instance.ShowMenuDialog(StringUtility.UNIT_EVOLUTION_DIALOG_TITLE, 
		                                      explain,
		                                      StringUtility.UNIT_EVOLUTION_DIALOG_YES, StringUtility.BACK,
		() => {
						
			// Declared null first so the lambda can call itself from the retry dialog.
			Action<bool> attempt = null;
			
			attempt = (bool retry) =>
				{
					// The loading dialog stays up through the request and the bundle load;
					// LoadedAssetBundle or the error branch hides it.
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
				
					MenuManager.Instance.RequestEvolution(requestParams, 
					(EvolutionResultModel res) => {
						
						// 進化結果となるユニットのアセットバンドルをロード
						LoadUnitAssetBundle();
					}, 
					(WWW_ERROR_CODE errorCode) => {
						
						DialogManager.Instance.Hide(() => {
							
							// EvolutionFailed clears WWWManager and, after the dialog, returns to
							// the title; any other error offers a retry that resends with retry
							// set to true.
							if(errorCode == WWW_ERROR_CODE.EvolutionFailed)
							{
								WWWManager.Instance.Clear();
								
								DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => {
									
									SceneManager.Instance.GoToTitle(null);
								}, true);
							}
							else
							{
								DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, 
									StringUtility.COMMUNICATION_RETRY, errorCode, 
									() => {
										attempt(true);
									}, true);
							}
						});
					}, retry);
				};
			
			attempt(false);
		}, true);
	}

	private void LoadUnitAssetBundle()
	{
		List<int> assetBundleIds = new List<int>();
		assetBundleIds.Add(this.baseUnitModel.Id);
		assetBundleIds.Add(this.resultUnitModel.Id);

		// Reloads both the base and evolved unit bundles; LoadedAssetBundle receives the resulting
		// error code.
		this.assetHelper.LoadUnitAssetBundleComplite(assetBundleIds, 
			(WWW_ERROR_CODE errorCode) => {

				this.LoadedAssetBundle(errorCode);
			});
	}

	/// <summary>
	/// 進化結果のアセットバンドルのロード完了コールバック
	/// </summary>
	/// <param name="errorCode"></param>
	private void LoadedAssetBundle(WWW_ERROR_CODE errorCode)
	{
		DialogManager.Instance.Hide(() => {
		                            
			// Normal opens the result overlay; any other code offers a retry that reloads only the
			// bundles, without resending the evolution request.
			if(errorCode == WWW_ERROR_CODE.Normal)
			{
				this.CreateResultView();
			}
			else
			{
				DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, 
				                                       StringUtility.COMMUNICATION_RETRY, errorCode, 
				() => {
					this.LoadUnitAssetBundle();
				}, false);
			}
		});
	}

	/// <summary>
	/// 合成ベースのキャラを長押ししたメッセージ
	/// </summary>
	/// <param name="obj">Object.</param>
	public void RecievedCellLongMessage(GameObject obj)
	{
		// 演出中は無効
		if(this.IsAnimation() == true)
		{
			return;
		}
		
		// ダイアログ表示中は無効
		if(unitDetailView.isOpen)
		{
			return;
		}

		UnitCellController unit_cell = obj.GetComponent<UnitCellController>();
		
		if(unit_cell != null)
		{
			// 詳細ダイアログを開く
			unitDetailView.Open(unit_cell.unitModel, () => {
				// The favorite mark is refreshed after the detail view closes, since the view may
				// have changed it.
				unit_cell.Favorite = MenuManager.Instance.FavoriteUnitContains(unit_cell.unitModel.Uid);
				
				// 進化可能かどうかを再設定する
				ButtonEnable = this.evolutable;
				
				this.cantEvolutionObj.SetActive(!ButtonEnable);
			});
		}
	}
	
	/// <summary>
	/// 作成されるキャラを長押ししたメッセージ
	/// </summary>
	/// <param name="obj">Object.</param>
	public void RecievedResultCellLongMessage(GameObject obj)
	{
		// 演出中は無効
		if(this.IsAnimation() == true)
		{
			return;
		}
		
		// ダイアログ表示中は無効
		if(unitDetailView.isOpen)
		{
			return;
		}
		
		// The evolved unit is shown from master data, since the user may not own it.
		unitDetailView.OpenMaster(this.resultUnitMasterModel, null);
	}

	/// <summary>
	/// 合成の素材のキャラを長押ししたメッセージ
	/// </summary>
	/// <param name="obj">Object.</param>
	public void RecievedMaterialCellLongMessage(GameObject obj)
	{
		// 演出中は無効
		if(this.IsAnimation() == true)
		{
			return;
		}
		
		// ダイアログ表示中は無効
		if(unitDetailView.isOpen)
		{
			return;
		}
		
		UnitCellController unit_cell = obj.GetComponent<UnitCellController>();
		// An empty slot has no unit model, so nothing opens.
		if(unit_cell == null || unit_cell.unitModel == null)
		{
			return;
		}

		UnitMasterModel unitMasterModel = MasterManager.Instance.GetUnit(unit_cell.unitModel.Id);
		unitDetailView.OpenMaster(unitMasterModel, null);
	}

	/// <summary>
	/// Backs the message.
	/// </summary>
	/// <param name="goToTop">If set to <c>true</c> go to top.</param>
	public override bool BackMessage(bool goToTop=false)
	{
		// Back is handled only by the detail view; goToTop is ignored.
		return unitDetailView.BackMessage();
	}

	/// <summary>
	/// 合成コストの表示
	/// </summary>
	/// <param name="cost_">Cost_.</param>
	private void SetCost(int cost_)
	{
	}

	private void SetAlpha(float alpha)
	{
		for(int i = 0; i < alphaAnimationSprites.Length; ++i)
		{
			tk2dBaseSprite sprite = alphaAnimationSprites[i];
			float originalAlpha = alphaAnimationSpritesOriginal[i];
			Color c = sprite.color;
			// Scales each sprite's Awake alpha; for example an original alpha of 0.8 at fade 0.5
			// gives 0.4. Texts below get the fade value directly.
			sprite.color = new Color(c.r, c.g, c.b, originalAlpha * alpha);
		}

		foreach(tk2dTextMesh textMesh in alphaAnimationTexts)
		{
			Color c = textMesh.color;
			textMesh.color = new Color(c.r, c.g, c.b, alpha);
			// Commit applies the new color to the text mesh.
			textMesh.Commit();
		}

		// アニメーション用
		if(baseBattleIcon != null)
		{
			baseBattleIcon.SetAlpha(alpha);
		}
		
		if(resultBattleIcon != null)
		{
			resultBattleIcon.SetAlpha(alpha);
		}
	}

	private void ChangeLayer(Transform trans, int layer)
	{		
		foreach(Transform child in trans)
		{
			child.gameObject.layer = layer;
			// Sets the layer on every descendant, though not on trans itself.
			ChangeLayer(child, layer); //再帰
		}
	}
	
	private void OnCreateUnitAnim(int id)
	{
		UnitFactory fact = UnitFactory.Instance;
		
		// If the base and evolved ids were equal, only the base branch would run.
		if(id == this.baseUnitModel.Id)
		{
			this.baseUnitAnim = fact.CreateUnitAnim(this.baseUnitModel.Id, true, this.baseBattleIconObj, GameUtility.MENU_UNIT_ANIM_SCALE); 
			this.baseBattleIcon = this.baseUnitAnim.GetComponent<AnimationController>();
			// Dir 0 is unflipped; any other value flips the animation.
			this.baseBattleIcon.Flip = (this.baseUnitModel.Dir == 0) ? false : true;	
		}
		else if(this.resultUnitModel != null && this.resultUnitModel.Id == id)
		{
			this.resultUnitAnim = fact.CreateUnitAnim(this.resultUnitModel.Id, true, this.resultBattleIconObj, GameUtility.MENU_UNIT_ANIM_SCALE);
			this.resultBattleIcon = this.resultUnitAnim.GetComponent<AnimationController>();
			this.resultBattleIcon.Flip = (this.resultUnitModel.Dir == 0) ? false : true;
		}
	}

	/// <summary>
	/// Creates the result view.
	/// </summary>
	private void CreateResultView()
	{
		// When the result overlay closes, this view is popped from the navigation.
		OverlayManager.Instance.ShowEvolutionResult(() => {
			
			this.navigation.PopViewController(true, 1);
		}, null);
	}
}
