/*
 * Shows a detail panel for one unit, built either from an owned unit model or from a master
 * record, and fades the whole panel in and out. The public Setup and SetupMaster only store the
 * model and the hide callback, and the next Update fills the labels from it. Filling ends with an
 * asset bundle request, and its callback spawns the animated unit and the large detail sprite.
 * While the ability panel is shown, Update hit-tests the held mouse against three icon colliders
 * and shows a popup for the icon hit. UnitDetailViewDelegate keeps at most one such view under a
 * parent, creates it through MenuFactory, and destroys it after the hide animation.
 */
using System;
using UnityEngine;

public class UnitDetailViewController : UIViewController
{
    static readonly string TAG = "UnitDetailViewController";
    /// <summary>
    /// Length in seconds of both fades; elapsed time is mapped through sin of 0..90 degrees, so
    /// alpha moves fast at first and then eases, e.g. at 0.05s sin(45°)≈0.707.
    /// </summary>
    static readonly float AnimationTime = 0.1f;

    /// <summary>
    /// Turns the mouse position into a ray for the ability hit test; it is resolved in OnEnable.
    /// </summary>
    private Camera viewCamera;

	public GameObject anchor = null;
	public GameObject unitNameObj = null;
	private string detailFileName;
	private UIShadowTextController unitName = null;
	public GameObject unitNumberObj = null;
    private tk2dTextMesh unitNumber = null;
	public GameObject unitLargeObj = null;
    private tk2dSprite unitLarge = null;
    public GameObject RarityStarObj = null;
    private RarityStarController RarityStar = null;
	public GameObject unitPropertyObj;
	private UnitPropertyController unitProperty;
	public GameObject unitObj;
	private UnitCellController unit;

	public GameObject skillTitleLabelObj;
	private UIShadowTextController skillTitleLabel;
	public GameObject skillExplainLabelObj;
	private tk2dTextMesh skillExplainLabel;

	public GameObject leaderSkillTitleLabelObj;
    private UIShadowTextController leaderSkillTitleLabel;
	public GameObject leaderSkillExplainLabelObj;
	private tk2dTextMesh leaderSkillExplainLabel;

    public GameObject favoriteButtonObj = null;
    private tk2dSprite favoriteButton;
    /// <summary>
    /// The setter swaps the sprite and then shifts it left by half its untrimmed width so it stays
    /// centred, e.g. width 80 gives x = -40; the getter only reads isFavorite and never touches the
    /// sprite.
    /// </summary>
    private bool FavoriteButton {
        get { return isFavorite; }
        set {
            if (value) {
                favoriteButton.spriteId = favoriteButton.GetSpriteIdByName("mms_b_fav_a");
            } else {
                favoriteButton.spriteId = favoriteButton.GetSpriteIdByName("mms_b_fav_b");
            }
            Bounds bounds = favoriteButton.GetUntrimmedBounds();
            favoriteButton.transform.localPosition = new Vector3(-bounds.size.x / 2.0f, 0.0f, 0.0f);
            isFavorite = value;
        }
    }
    private bool isFavorite = false;

    public GameObject expAnchor = null;
	public GameObject unitAnimRoot = null;

	public GameObject typeRoot = null;
    private tk2dSlicedSprite typeBgSprite = null;
	public GameObject typeLabelObj = null;
	private UIShadowTextController typeLabel;
	public GameObject abilityRoot = null;
    private tk2dSlicedSprite abilityBgSprite = null;
    public GameObject abilityLabelObj = null;
    private UIShadowTextController abilityLabel = null;
    public GameObject abilityIcon01Obj;
    public GameObject abilityIcon02Obj;
    public GameObject abilityIcon03Obj;
    /// <summary>
    /// Index-aligned with abilitys, so a hit on collider i shows the message for abilitys[i].
    /// </summary>
    private BoxCollider[] abilityColliders = new BoxCollider[3];
	public GameObject abilityMsgObj;
	public GameObject abilityMsgTitleObj;
	public GameObject abilityMsgExplainObj;
	/// <summary>
	/// Ability flag per visible icon slot, filled by SetAbilityIcon; a slot with no icon keeps the
	/// default value.
	/// </summary>
	private GameUtility.Ability[] abilitys = new GameUtility.Ability[3];

	/// <summary>
	/// Hides everything and drops the pending models and the hide callback, so a later Update
	/// applies nothing.
	/// </summary>
	public void Dispose()
	{
        SetAlpha(0.0f);
        setUpMasterModel = null;
        setUpUnitModel = null;
        hideMessage = null;
	}

	protected override void Awake()
	{
		base.Awake();

		unitName = unitNameObj.GetComponent<UIShadowTextController>();
		unitNumber = unitNumberObj.GetComponent<tk2dTextMesh>();
		unitLarge = unitLargeObj.GetComponent<tk2dSprite>();
		RarityStar = RarityStarObj.GetComponent<RarityStarController>();

		unitProperty = unitPropertyObj.GetComponent<UnitPropertyController>();
		unit = unitObj.GetComponent<UnitCellController>();

		skillTitleLabel = skillTitleLabelObj.GetComponent<UIShadowTextController>();
		skillExplainLabel = skillExplainLabelObj.GetComponent<tk2dTextMesh>();
		
		leaderSkillTitleLabel = leaderSkillTitleLabelObj.GetComponent<UIShadowTextController>();
		leaderSkillExplainLabel = leaderSkillExplainLabelObj.GetComponent<tk2dTextMesh>();

        favoriteButton = favoriteButtonObj.GetComponent<tk2dSprite>();

        typeBgSprite = typeRoot.GetComponent<tk2dSlicedSprite>();
		typeLabel = typeLabelObj.GetComponent<UIShadowTextController>();

        abilityBgSprite = abilityRoot.GetComponent<tk2dSlicedSprite>();
		abilityLabel = abilityLabelObj.GetComponent<UIShadowTextController>();
        abilityColliders[0] = abilityIcon01Obj.GetComponent<BoxCollider>();
        abilityColliders[1] = abilityIcon02Obj.GetComponent<BoxCollider>();
        abilityColliders[2] = abilityIcon03Obj.GetComponent<BoxCollider>();

		// Collected once, inactive children included; SetAlpha skips the ones inactive at call
		// time. The unit animation is spawned later and is not in these arrays, which is why
		// SetAlpha fades it through battleIconCtrl.
		sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>(true);
		texts = gameObject.GetComponentsInChildren<tk2dTextMesh>(true);

		assetHelper = AssetBundleHelper.Create(gameObject);

		unitFactory = UnitFactory.Instance;
	}

	protected override void Start()
	{
		base.Start();
        // Starts fully transparent so the show animation fades in from zero.
        SetAlpha(0.0f);
	}

	protected override void Update()
	{
		base.Update();

		// Pending models are applied here and cleared after one use, so each runs once; if both
		// are pending, the master model is applied second and overwrites the shared labels.
		if (setUpUnitModel != null) {
			Setup(setUpUnitModel);
			setUpUnitModel = null;
		}
		if (setUpMasterModel != null) {
			SetupMaster(setUpMasterModel);
			setUpMasterModel = null;
		}

		// The popup is hidden every frame and shown again only while the button stays held over an
		// icon, so releasing the button closes it.
		abilityMsgObj.SetActive(false);
		if (abilityRoot.activeSelf && Input.GetMouseButton(0)) {
			// Think about layer and viewCamera
			if ((1 << gameObject.layer & viewCamera.cullingMask) == 0) {
				return;
			}
			// Cast a ray
			Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
			// Counts colliders in step with abilitys; the break makes the first hit collider win.
			int abilityIndex = 0;
            foreach (var collider in abilityColliders) {
                RaycastHit hit;
				if (collider.Raycast(ray, out hit, 1e+08f)) {
					// messages[0] is used as the title and messages[1] as the explanation.
					string[] messages = GameUtility.GetAbilityMsg(abilitys[abilityIndex]);
					ShowAbilityMsg(messages[0], messages[1]);
					break;
				}
				abilityIndex++;
			}
		}
	}

	private void ShowAbilityMsg(string _title, string _explain)
	{
		GameObject message = abilityMsgObj;
		message.SetActive(true);
		// The popup is set to opaque white regardless of the current fade alpha.
		tk2dBaseSprite base_sprite = (tk2dBaseSprite)message.GetComponent<tk2dBaseSprite>() as tk2dBaseSprite;
		base_sprite.color = Color.white;
		tk2dTextMesh title = (tk2dTextMesh)abilityMsgTitleObj.GetComponent<tk2dTextMesh>();
		title.text = _title;
		title.color = Color.white;
		// tk2dTextMesh rebuilds its mesh only on Commit, so text and colour changes need it.
		title.Commit();
		tk2dTextMesh explain = (tk2dTextMesh)abilityMsgExplainObj.GetComponent<tk2dTextMesh>();
		explain.text = _explain;
		explain.color = Color.white;
		explain.Commit();
	}

	private void OnEnable()
	{
		gameManager = GameManager.Instance;
		// Set here and released through UnLockLayer in OnDisable, so the two stay paired across
		// enable cycles.
		gameManager.LockLayer = 0;

		// Walks up the ancestors to the nearest one with a camera; the fallbacks are then tried in
		// order: tk2dCamera, tk2dCustomCamera, Camera.main.
		Transform parent = transform;
		while (parent && parent.camera == null) {
			parent = parent.parent;
		}
		if (parent && parent.camera != null) {
			viewCamera = parent.camera;
		}
		if (viewCamera == null && tk2dCamera.inst) {
			viewCamera = tk2dCamera.inst.mainCamera;
		}
		if (viewCamera == null && tk2dCustomCamera.inst) {
			viewCamera = tk2dCustomCamera.inst.mainCamera;
		}
		if (viewCamera == null) {
			viewCamera = Camera.main;
		}
	}

	private void OnDisable()
	{
		if (gameManager != null) {
			gameManager.UnLockLayer();
		}
		// Resetting skillAnimPlaying matters because the completion callback of a destroyed
		// animation may never run, and the flag would otherwise block OnAnimMessage.
		if (battleIconCtrl != null) {
			if (unitFactory != null) {
				unitFactory.DestroyUnitAnim(battleIconCtrl.gameObject);
			}
            skillAnimPlaying = false;
			battleIconCtrl = null;
		}
		if (unitLargeObj.activeSelf) {
			unitLargeObj.SetActive(false);
		}
	}

    /// <summary>
    /// arg and animated are ignored; only the decide sound is played.
    /// </summary>
    protected override void Initialize(int arg, bool animated)
	{
		MenuManager.Instance.PlaySeDecide();
	}

    protected override void ShowAnimation(float deltaTime)
	{
        // After AnimationTime the alpha is forced to the end value before finishing, so the last
        // frame lands exactly on 1.
        animationTimer += deltaTime;
        if (animationTimer < AnimationTime) {
            float p = Mathf.Sin(90.0f * animationTimer / AnimationTime * Mathf.Deg2Rad);
            float alpha = Mathf.Lerp(0.0f, 1.0f, p);
            SetAlpha(alpha);
        } else {
            SetAlpha(1.0f);
            FinishShowAnimation();
        }
	}

    protected override void HideAnimation(float deltaTime)
	{
        animationTimer += deltaTime;
        if (animationTimer < AnimationTime) {
            float p = Mathf.Sin(90.0f * animationTimer / AnimationTime * Mathf.Deg2Rad);
            // Same curve as the show fade, reversed; at 0.05s alpha is 1 - 0.707 ≈ 0.293.
            float alpha = Mathf.Lerp(1.0f, 0.0f, p);
            SetAlpha(alpha);
        } else {
            SetAlpha(0.0f);
            FinishHideAnimation();
        }
	}

	/// <summary>
	/// Only alpha changes and RGB is kept. The two panel backgrounds are written after the general
	/// loop, so if they are also in sprites, their capped value of 65% of alpha wins.
	/// </summary>
	private void SetAlpha(float alpha)
	{
		foreach (tk2dBaseSprite sprite in sprites) {
			if (!sprite.gameObject.activeSelf) continue;
			Color base_color = sprite.color;
			sprite.color = new Color(base_color.r, base_color.g, base_color.b, alpha);
		}
		foreach (tk2dTextMesh textMesh in texts) {
			if (!textMesh.gameObject.activeSelf) continue;
			Color text_color = textMesh.color;
			textMesh.color = new Color(text_color.r, text_color.g, text_color.b, alpha);
			textMesh.Commit();
		}
		if (battleIconCtrl != null) {
			battleIconCtrl.SetAlpha(alpha);
		}
        if (typeBgSprite != null) {
            Color mainColor = typeBgSprite.color;
            typeBgSprite.color = new Color(mainColor.r, mainColor.g, mainColor.b, alpha * 0.65f);
        }
        if (abilityBgSprite != null) {
            Color mainColor = abilityBgSprite.color;
            abilityBgSprite.color = new Color(mainColor.r, mainColor.g, mainColor.b, alpha * 0.65f);
        }
	}

    private void SetRarity(int rarity)
    {
        if (RarityStar != null) {
            RarityStar.SetRarity(rarity);
        }
    }

    private UIViewController.HideDelegate hideMessage;

	/// <summary>
	/// Only stores the model; the panel is filled on the next Update.
	/// </summary>
	public void Setup(UnitModel model, UIViewController.HideDelegate m)
	{
        hideMessage = m;
        setUpUnitModel = model;
	}

    private void Setup(UnitModel model)
	{
		if (model == null) return;

		unitModel = model;

		// The master record supplies seq and dir, which the owned model is not read for here.
		UnitMasterModel unitMasterModel = MasterManager.Instance.GetUnit(model.Id);

		unitId = model.Id;
		detailFileName = model.DetailFileName;
		unitDir = unitMasterModel.dir;
		unitName.Text = model.AttributedName;
		// D3 pads to three digits, e.g. seq 7 gives "No.007", while 1234 stays "No.1234".
		unitNumber.text = string.Format("No.{0:D3}", unitMasterModel.seq);
		unitNumber.Commit();
        SetRarity(model.Rarity);

		unit.Setup(model);
		
		expAnchor.SetActive(true);
		unitProperty.Setup(model);

		string skill = model.SkillName;
		if (string.IsNullOrEmpty(skill)) {
            skillTitleLabel.Text = StringUtility.NONE;
			skillExplainLabel.text = string.Empty;
			skillExplainLabel.Commit();
		} else {
			string slv = null;
			// Shows NUMBER_MAX when the skill is maxed, else SLv, e.g. "Name Lv.3 " followed by
			// the TURN text and SkillTurn.
			if (GameUtility.IsSkillMax(model)) {
				slv = StringUtility.NUMBER_MAX;
			} else {
				slv = model.SLv.ToString();
			}
			skillTitleLabel.Text = string.Format("{0} Lv.{1} {2}{3}", model.SkillName, slv, StringUtility.TURN, model.SkillTurn);
			skillExplainLabel.text = model.SkillComment;
			skillExplainLabel.Commit();
		}

		string lskill = model.LSkillName;
		if (string.IsNullOrEmpty(lskill)) {
            leaderSkillTitleLabel.Text = StringUtility.NONE;
			leaderSkillExplainLabel.text = string.Empty;
			leaderSkillExplainLabel.Commit();
		} else {
			leaderSkillTitleLabel.Text = model.LSkillName;
			leaderSkillExplainLabel.text = model.LSkillComment;
			leaderSkillExplainLabel.Commit();
		}

		if(unitModel.HasMtype()) {
			typeRoot.SetActive(true);
			typeLabel.Text = GameUtility.GetUnitTypeString(unitModel.Mtype);
		} else {
			typeRoot.SetActive(false);
		}

		// Reset before SetAbilityIcon so slots from a previously shown unit do not linger.
		abilitys = new GameUtility.Ability[3];
		if (model.HasAbility()) {
			abilityRoot.SetActive(true);
			// The ability panel sits 30 units above the type panel when a type is shown, otherwise
			// it takes the type panel's place.
			if(unitModel.HasMtype()) {
				Vector3 pos = typeRoot.transform.localPosition;
				pos.y += 30.0f;
				abilityRoot.transform.localPosition = pos;
			} else {
				abilityRoot.transform.localPosition = typeRoot.transform.localPosition;
			}
			abilityLabel.Text = StringUtility.ABILITY;
			SetAbilityIcon(unitModel.Ability);
		} else {
			abilityRoot.SetActive(false);
		}

        favoriteButtonObj.SetActive(true);
        // The favorite state comes from MenuManager by Uid, and NewUnitRemove is called for this
        // Uid each time the detail is filled.
        FavoriteButton = MenuManager.Instance.FavoriteUnitContains(model.Uid);
		MenuManager.Instance.NewUnitRemove(model.Uid);

        idleAnimName = model.IdleAnimName;
        skillAnimName = model.SkillAnimName;

		// The animation and large sprite are set in SetAssetBundleUnitData once this call invokes
		// it.
		assetHelper.LoadUnitAssetBundle(model.Id, SetAssetBundleUnitData);
	}

    public void SetupMaster(UnitMasterModel model, UIViewController.HideDelegate m)
	{
        hideMessage = m;
        setUpMasterModel = model;
	}

    /// <summary>
    /// The master variant has no owned instance, so skills show no level and the exp and favorite
    /// parts are hidden; unitModel is not assigned here.
    /// </summary>
    private void SetupMaster(UnitMasterModel model)
	{
		if (model == null) return;

		unitId = model.id;
        detailFileName = model.DetailFileName;
		unitDir = model.dir;
		unitName.Text = model.name;
		unitNumber.text = string.Format("No.{0:D3}", model.seq);
		unitNumber.Commit();
        SetRarity(model.rarity);

		unit.SetupMaster(model);
		unitProperty.SetupMaster(model);
		expAnchor.SetActive(false);

		SkillMasterModel skillModel = MasterManager.Instance.GetSkill(model.skill);
		if (skillModel == null || string.IsNullOrEmpty(skillModel.name)) {
            skillTitleLabel.Text = StringUtility.NONE;
			skillExplainLabel.text = string.Empty;
			skillExplainLabel.Commit();
		} else {
			skillTitleLabel.Text = skillModel.name;
			skillExplainLabel.text = skillModel.comment;
			skillExplainLabel.Commit();
		}

		LeaderSkillMasterModel lskillModel = MasterManager.Instance.GetLeaderSkill(model.lSkill);
		if (lskillModel == null || string.IsNullOrEmpty(lskillModel.name)) {
            leaderSkillTitleLabel.Text = StringUtility.NONE;
			leaderSkillExplainLabel.text = string.Empty;
			leaderSkillExplainLabel.Commit();
		} else {
			leaderSkillTitleLabel.Text = lskillModel.name;
			leaderSkillExplainLabel.text = lskillModel.comment;
			leaderSkillExplainLabel.Commit();
		}

		// An mtype of 0 hides the type panel, while the ability placement below asks HasMtype.
		if (model.mtype == 0) {
			typeRoot.SetActive(false);
		} else {
			typeRoot.SetActive(true);
			typeLabel.Text = GameUtility.GetUnitTypeString(model.mtype);
		}

		abilitys = new GameUtility.Ability[3];
		if (model.HasAbility()) {
			abilityRoot.SetActive(true);
			if (model.HasMtype()) {
				Vector3 pos = typeRoot.transform.localPosition;
				pos.y += 30.0f;
				abilityRoot.transform.localPosition = pos;
			} else {
				abilityRoot.transform.localPosition = typeRoot.transform.localPosition;
			}
			abilityLabel.Text = StringUtility.ABILITY;
			SetAbilityIcon(model.ability);
		} else {
			abilityRoot.SetActive(false);
		}

        idleAnimName = model.IdleAnimName;
        skillAnimName = model.SkillAnimName;

		assetHelper.LoadUnitAssetBundle(unitId, SetAssetBundleUnitData);

        favoriteButtonObj.SetActive(false);
	}

	/// <summary>
	/// The id argument is not read; unitId holds the latest setup's value when the callback runs.
	/// </summary>
	private void SetAssetBundleUnitData(int id)
	{
		GameObject goAnim = unitFactory.CreateUnitAnim(unitId, true, unitAnimRoot, GameUtility.MENU_UNIT_ANIM_SCALE);
		// The old animation is destroyed only when a new one was created, so a failed create keeps
		// the previous one.
		if (goAnim != null) {
			if (battleIconCtrl != null) {
				unitFactory.DestroyUnitAnim(battleIconCtrl.gameObject);
			}
			battleIconCtrl = goAnim.GetComponent<AnimationController>();
			// A non-zero dir from the master data mirrors the animation.
			battleIconCtrl.Flip = (unitDir != 0);
		}

		tk2dSpriteCollectionData sprites = unitFactory.GetUnitDetailSprite(unitId);
		if (sprites != null) {
			if(!unitLargeObj.activeSelf) {
				unitLargeObj.SetActive(true);
			}
			unitLarge.SetSprite(sprites, detailFileName);
			unitLarge.color = Color.white;
		}
	}

	/// <summary>
	/// Only bits 0 and 1 are tested, and icons are packed from slot 0; e.g. ability 3 fills slot 0
	/// with flag 1 and slot 1 with flag 2, while ability 2 puts flag 2 in slot 0, leaving the third
	/// icon hidden.
	/// </summary>
	private void SetAbilityIcon(GameUtility.Ability ability)
	{
		int index = 0;
		GameObject[] abilityIcons = {abilityIcon01Obj, abilityIcon02Obj, abilityIcon03Obj};

		foreach (GameObject icon in abilityIcons) {
			icon.SetActive(false);
		}
		for (int i = 0; i < 2; i++) {
			if (((int)ability & ((int)1 << i)) > 0) {
				abilityIcons[index].SetActive(true);
				tk2dSprite sprite = (tk2dSprite)abilityIcons[index].GetComponent<tk2dSprite>();
				sprite.spriteId = sprite.GetSpriteIdByName(string.Format("mmi_nicon{0:D2}", i + 1));
				abilitys[index] = (GameUtility.Ability)((int)1 << i);
				index++;
			}
		}

	}

    /// <summary>
    /// Toggles the sprite, the cell's Favorite flag and MenuManager's list for unitModel.Uid
    /// together, based on the state before the toggle.
    /// </summary>
    private void OnFavoriteButton()
    {
        bool b = FavoriteButton;
        FavoriteButton = !b;
        unit.Favorite = !b;
        if (b) {
            MenuManager.Instance.FavoriteUnitRemove(unitModel.Uid);
        } else {
            MenuManager.Instance.FavoriteUnitAdd(unitModel.Uid);
        }
    }

    /// <summary>
    /// target is not used; the button is looked up by tag only when no button is cached or the
    /// cached one is inactive.
    /// </summary>
    public void HideMessage(GameObject target)
	{
        // BackボタンのReceivedMessageを強制的に呼び出す
        if (backBtn == null || !backBtn.gameObject.activeSelf) {
            GameObject obj = GameObject.FindGameObjectWithTag("MenuBackBtn");
            backBtn = obj.GetComponent<UITabBackButtonController>();
        }
        backBtn.ReceivedMessage();
	}

    /// <summary>
    /// index is ignored; the skill animation plays, and its completion callback clears the flag and
    /// returns to idle.
    /// </summary>
    public void OnAnimMessage(int index)
    {
        if (battleIconCtrl == null) return;

        // One more request is ignored while playing an animation
        if (skillAnimPlaying) return;

        skillAnimPlaying = true;
        battleIconCtrl.Play(skillAnimName, () => {
            skillAnimPlaying = false;
            battleIconCtrl.Play(idleAnimName, null);
        });
    }

    private UnitModel unitModel;
    private int unitId;
    private int unitDir;

    private AnimationController battleIconCtrl = null;

    private AssetBundleHelper assetHelper;
	private GameManager gameManager;
	private UnitFactory unitFactory;

    private string idleAnimName;
    private string skillAnimName;

    private tk2dBaseSprite[] sprites;
    private tk2dTextMesh[] texts;

    /// <summary>
    /// Pending setup requests, consumed by the next Update.
    /// </summary>
    private UnitMasterModel setUpMasterModel = null;
    private UnitModel setUpUnitModel = null;

    private UITabBackButtonController backBtn = null;
    private bool skillAnimPlaying = false;
}

/// <summary>
/// Keeps at most one unit detail view under a parent transform; it opens the view, routes the
/// view's hide callback into BackMessage, and on Close destroys it and runs the caller's callback.
/// </summary>
public class UnitDetailViewDelegate
{
	static readonly string TAG = "UnitDetailViewDelegate";

	public UnitDetailViewDelegate(Transform parent_)
	{
		SetParent(parent_);
	}

	/// <summary>
	/// Stays true from Open until Close, including during the hide animation.
	/// </summary>
	public bool isOpen {
		get { return unitDetailView != null; }
	}

	public void SetParent(Transform parent_)
	{
		parent = parent_;
	}

	/// <summary>
	/// Does nothing while a view exists; lock(this) serialises it with Close and HideMessage.
	/// </summary>
	public void Open(UnitModel model, Action _whenClosed = null)
	{
		lock (this) {
            if (unitDetailView != null) return;
			GameObject detailView = MenuFactory.Instance.CreateUnitDetailView();
			detailView.transform.parent = parent;
			unitDetailView = detailView.GetComponent<UnitDetailViewController>();
            unitDetailView.Setup(model, HideMessage);
            unitDetailView.Show(0, true, ShowDetailViewCallBack);
            this.whenClosed = _whenClosed;
		}
	}

	public void OpenMaster(UnitMasterModel model, Action _whenClosed = null)
	{
		lock (this) {
			if (unitDetailView != null) return;
			GameObject detailView = MenuFactory.Instance.CreateUnitDetailView();
			detailView.transform.parent = parent;
			unitDetailView = detailView.GetComponent<UnitDetailViewController>();
			unitDetailView.SetupMaster(model, HideMessage);
			unitDetailView.Show(0, true, ShowDetailViewCallBack);
			this.whenClosed = _whenClosed;
		}
	}

	/// <summary>
	/// Runs whenClosed before clearing the view; whenClosed itself stays assigned until the next
	/// Open replaces it.
	/// </summary>
	public void Close()
	{
		lock (this) {
			if (unitDetailView == null) return;
			MenuFactory.Instance.DestroyUnitDetailView(unitDetailView.gameObject);
			if (whenClosed != null)
				whenClosed();
			unitDetailView = null;
		}
	}

	private void ShowDetailViewCallBack()
	{
	}

	/// <summary>
	/// Returns false while a view exists, so the tab view skips its own back handling. Hide is
	/// requested only when no animation is running, so repeated presses do not stack hides.
	/// </summary>
	public bool BackMessage()
	{
		// Close if open
        if (unitDetailView != null) {
            if (!unitDetailView.IsAnimation()) {
                unitDetailView.Hide(true, Close);
            }
			// Not processing the back button of the tabView
			return false;
		} else {
			// Process the back button of the tabView if you do not
			return true;
		}
	}

	/// <summary>
	/// Passed to the controller as its hide delegate in Open and OpenMaster.
	/// </summary>
	private void HideMessage()
	{
		lock (this) {
			BackMessage();
		}
	}

	private Transform parent;
	private UnitDetailViewController unitDetailView;
	private System.Action whenClosed;
}
