/*
 * Plays the cut-in shown when a unit is obtained. SetUp fills the panels from the user's unit and
 * spawns its animated model. Play then slides the top and property panels in and ends with a
 * rarity animation and a jingle chosen by rarity. The background and rarity objects are created on
 * the first SetUp and reused after that, while the unit model is destroyed on every SetUp and on
 * disable. The callback given to Play runs once, through OnNext, after the rarity animation has
 * set isFinish.
 */
using System;
using UnityEngine;

public class UnitGetCutinViewController : MonoBehaviour, IAnimationReceiver, IOverlayView {

	private const string TAG = "UnitGetCutinViewController";

	public GameObject bgPrefab;

	public GameObject bgRoot;

	private GameObject bgObj;

	private UnitGetCutinBackgroundController bg;

	public GameObject unitObj;

	private tk2dSprite unitSprite;

	public GameObject unitPropertyObj;

	private UnitPropertyController unitProperty;

	public GameObject gaugeObj;

	private MenuGaugeController gauge;

	public GameObject unitAnimRoot;

	private GameObject unitAnim;

	public GameObject nameLabelObj;

	private UIShadowTextController nameLabel;

	public GameObject noLabelObj;

	private tk2dTextMesh noLabel;

	public GameObject skillTitleLabelObj;

	private UIShadowTextController skillTitleLabel;

	public GameObject skillExplainLabelObj;

	private tk2dTextMesh skillExplainLabel;

	public GameObject leaderSkillTitleLabelObj;

	private UIShadowTextController leaderSkillTitleLabel;

	public GameObject leaderSkillExplainLabelObj;

	private tk2dTextMesh leaderSkillExplainLabel;

	public GameObject rarityStarObj;

	private RarityStarController rarityStar;

	public GameObject topObj;

	public GameObject rarityPrefab;

	public GameObject rarityRoot;

	private GameObject rarityObj;

	public GameObject typeRoot;

	private tk2dSlicedSprite typeBgSprite;

	public GameObject typeLabelObj;

	private UIShadowTextController typeLabel;

	public GameObject abilityRoot;

	private tk2dSlicedSprite abilityBgSprite;

	public GameObject abilityLabelObj;

	private UIShadowTextController abilityLabel;

	public GameObject abilityIcon01Obj;

	public GameObject abilityIcon02Obj;

	public GameObject abilityIcon03Obj;

	private UnitModel unitModel;

	private int unitDir;

	private int unitId;

	private Action whenEnd;

	private bool isFinish;

	public AudioClip jingleGetRare;

	public AudioClip jingleGetSuperRare;

	public AudioClip jingleGetUltraSuperRare;

	private BoxCollider[] abilityColliders = new BoxCollider[3];

	private GameUtility.Ability[] abilitys = new GameUtility.Ability[3];

	public float lightTime = 1.6f;

	/// <summary>
	/// Read once in Start; SetUp's third argument sets it, which matters only if SetUp runs before
	/// Start.
	/// </summary>
	private bool disactiveOnStart = true;

	/// <summary>
	/// The distance the top and property panels are pushed away before they slide back in.
	/// </summary>
	private float guiOffset = 400f;

	private void OnDisable() {
		// Destroys the spawned unit model whenever the view is disabled.
		RemoveUnitAnim();
	}

	private void Awake() {
		this.unitSprite = this.unitObj.GetComponent<tk2dSprite>();
		this.unitProperty = this.unitPropertyObj.GetComponent<UnitPropertyController>();
		this.gauge = this.gaugeObj.GetComponent<MenuGaugeController>();
		this.nameLabel = this.nameLabelObj.GetComponent<UIShadowTextController>();
		this.noLabel = this.noLabelObj.GetComponent<tk2dTextMesh>();
		this.skillTitleLabel = this.skillTitleLabelObj.GetComponent<UIShadowTextController>();
		this.skillExplainLabel = this.skillExplainLabelObj.GetComponent<tk2dTextMesh>();
		this.leaderSkillTitleLabel = this.leaderSkillTitleLabelObj.GetComponent<UIShadowTextController>();
		this.leaderSkillExplainLabel = this.leaderSkillExplainLabelObj.GetComponent<tk2dTextMesh>();
		this.rarityStar = this.rarityStarObj.GetComponent<RarityStarController>();
		this.typeBgSprite = this.typeRoot.GetComponent<tk2dSlicedSprite>();
		this.typeLabel = this.typeLabelObj.GetComponent<UIShadowTextController>();
		this.abilityBgSprite = this.abilityRoot.GetComponent<tk2dSlicedSprite>();
		this.abilityLabel = this.abilityLabelObj.GetComponent<UIShadowTextController>();
		// The ability box stays hidden until SetUp finds a unit that has abilities.
		this.abilityRoot.SetActive(false);
	}

	private void Start() {
		if(this.disactiveOnStart) {
			base.gameObject.SetActive(false);
		}
		this.unitPropertyObj.SetActive(false);
		this.topObj.SetActive(false);
	}

	public void SetUp(int uid, bool isRare, bool _disactiveOnStart = true) {
		this.disactiveOnStart = _disactiveOnStart;
		this.isFinish = false;
		// Removing the old model before CreateUnitAnim at the end means this view holds at most
		// one model.
		this.RemoveUnitAnim();
		this.unitModel = UserManager.Instance.User.GetUnit(uid);
		this.SetUnitDetail(this.unitModel.Id, this.unitModel.DetailFileName);
		this.unitDir = this.unitModel.Dir;
		this.nameLabel.Text = this.unitModel.AttributedName;
		this.noLabel.text = "No." + this.unitModel.Number;
		this.noLabel.Commit();
		string skillName = this.unitModel.SkillName;
		if(string.IsNullOrEmpty(skillName)) {
			this.skillTitleLabel.Text = StringUtility.NONE;
			this.skillExplainLabel.text = string.Empty;
		}
		else {
			string n = null;
			if(GameUtility.IsSkillMax(this.unitModel)) {
				n = StringUtility.NUMBER_MAX;
			}
			else {
				n = this.unitModel.SLv.ToString();
			}
			// Produces, for example, "<skill> Lv.3 <TURN>5", with NUMBER_MAX in place of the level
			// once the skill is at its maximum.
			this.skillTitleLabel.Text = string.Format("{0} Lv.{1} {2}{3}", new object[] {
				this.unitModel.SkillName,
				n,
				StringUtility.TURN,
				this.unitModel.SkillTurn
			});
			this.skillExplainLabel.text = this.unitModel.SkillComment;
		}
		this.skillExplainLabel.Commit();
		string lSkillName = this.unitModel.LSkillName;
		if(string.IsNullOrEmpty(lSkillName)) {
			this.leaderSkillTitleLabel.Text = StringUtility.NONE;
			this.leaderSkillExplainLabel.text = string.Empty;
		}
		else {
			this.leaderSkillTitleLabel.Text = this.unitModel.LSkillName;
			this.leaderSkillExplainLabel.text = this.unitModel.LSkillComment;
		}
		this.leaderSkillExplainLabel.Commit();
		this.rarityStar.SetRarity(this.unitModel.Rarity);
		// Created only once; later calls only call SetUp on the same background.
		if(this.bg == null) {
			this.bgObj = (UnityEngine.Object.Instantiate(this.bgPrefab) as GameObject);
			this.bgObj.transform.parent = this.bgRoot.transform;
			this.bgObj.transform.localPosition = Vector3.zero;
			GameUtility.ChangeLayersRecursively(this.bgObj, base.gameObject.layer);
			this.bg = this.bgObj.GetComponent<UnitGetCutinBackgroundController>();
		}
		this.bg.SetUp(isRare);
		if(this.rarityObj == null) {
			this.rarityObj = (UnityEngine.Object.Instantiate(this.rarityPrefab) as GameObject);
			this.rarityObj.transform.parent = this.rarityRoot.transform;
			this.rarityObj.transform.localPosition = Vector3.zero;
			this.rarityObj.transform.localScale = Vector3.one;
			this.rarityObj.layer = base.gameObject.layer;
		}
		if(this.unitModel.HasMtype()) {
			this.typeRoot.SetActive(true);
			this.typeLabel.Text = GameUtility.GetUnitTypeString(this.unitModel.Mtype);
		}
		else {
			this.typeRoot.SetActive(false);
		}
		// Cleared on each SetUp so that entries from a previous unit are not kept.
		this.abilitys = new GameUtility.Ability[3];
		if(this.unitModel.HasAbility()) {
			this.abilityRoot.SetActive(true);
			// When the type badge is shown, the ability box sits 30 units above it; otherwise the
			// box takes the badge's place.
			if(this.unitModel.HasMtype()) {
				Vector3 a = this.typeRoot.transform.localPosition;
				a.y += 30f;
				this.abilityRoot.transform.localPosition = a;
			}
			else {
				this.abilityRoot.transform.localPosition = this.typeRoot.transform.localPosition;
			}
			this.abilityLabel.Text = StringUtility.ABILITY;
			this.SetAbilityIcon(this.unitModel.Ability);
		}
		else {
			this.abilityRoot.SetActive(false);
		}
		this.unitProperty.Setup(this.unitModel);
		this.gauge.SetValue(this.unitModel.GetExpRemainderRatio());
		this.CreateUnitAnim(this.unitModel.Id);
	}

	private void SetAbilityIcon(GameUtility.Ability ability) {
		// num counts the slots filled so far, so icons fill from the first slot whichever bits are
		// set.
		int num = 0;
		GameObject[] array = new GameObject[] {
			this.abilityIcon01Obj,
			this.abilityIcon02Obj,
			this.abilityIcon03Obj
		};
		GameObject[] array2 = array;
		for(int i = 0; i < array2.Length; i++) {
			GameObject gameObject = array2[i];
			gameObject.SetActive(false);
		}
		// Only bits 0 and 1 are checked, and bit j picks the sprite mmi_nicon0(j+1). For example,
		// ability 2 shows a single icon, in the first slot, with sprite mmi_nicon02.
		for(int j = 0; j < 2; j++) {
			if(((int)ability & 1 << j) > 0) {
				array[num].SetActive(true);
				tk2dSprite component = array[num].GetComponent<tk2dSprite>();
				component.spriteId = component.GetSpriteIdByName(string.Format("mmi_nicon{0:D2}", j + 1));
				this.abilitys[num] = (GameUtility.Ability)(1 << j);
				num++;
			}
		}
	}

	public void Play(Action finish) {
		if(!base.gameObject.activeSelf) {
			base.gameObject.SetActive(true);
		}
			// The wrapper lets finish be null; OnNext clears whenEnd after calling it once.
			this.whenEnd = delegate {
			if(finish != null) {
				finish();
			}
		};
		// The panels are moved away in opposite directions, and after 0.3 s StartAnimation passes
		// the opposite offsets to their cutouts.
		this.topObj.transform.localPosition += new Vector3(0f, this.guiOffset, 0f);
		this.unitPropertyObj.transform.localPosition += new Vector3(0f, -this.guiOffset, 0f);
		// Invoke finds the method by its name string, so renaming StartAnimation breaks this call.
		base.Invoke("StartAnimation", 0.3f);
	}

	private void StartAnimation() {
		this.PlayBg();
		this.unitPropertyObj.SetActive(true);
		CutinController cutinController = this.unitPropertyObj.GetComponent<CutinController>();
		// The rarity animation is scheduled 0.2 s after this cutout's callback fires.
		cutinController.StartCutout(new Vector3(0f, this.guiOffset, 0f), 0.3f, delegate {
			base.Invoke("CreateRarityAnim", 0.2f);
		});
		this.topObj.SetActive(true);
		cutinController = this.topObj.GetComponent<CutinController>();
		cutinController.StartCutout(new Vector3(0f, -this.guiOffset, 0f), 0.3f, null);
	}

	public void Play(int uid, bool isRare, Action finish) {
		this.SetUp(uid, isRare, true);
		this.Play(finish);
	}

	public void Hided() {
	}

	private void PlayBg() {
		// Only rarity ranks 0 and 1 get the extra background effect.
		if((int)this.unitModel.RarityRank <= 1) {
			this.bg.OnEffect();
		}
	}

	public void ReceiveMessage(AnimationController ctrl, string tag) {
		// Forwards animation event tags to an AnimationEventHandler on the sender's object, when
		// it has one.
		AnimationEventHandler component = ctrl.gameObject.GetComponent<AnimationEventHandler>();
		if(component != null) {
			component.Dispatch(tag);
		}
	}

	private void OnNext() {
		// Does nothing until the rarity animation's callback has set isFinish.
		if(!this.isFinish) {
			return;
		}
		if(this.whenEnd != null) {
			this.whenEnd();
			this.whenEnd = null;
		}
	}

	private void SetUnitDetail(int id, string fName) {
		tk2dSpriteCollectionData unitDetailSprite = UnitFactory.Instance.GetUnitDetailSprite(id);
		// When no sprite collection exists for the id, the previous unit image is left in place.
		if(unitDetailSprite == null) {
			return;
		}
		this.unitSprite.SetSprite(unitDetailSprite, fName);
	}

	private void CreateUnitAnim(int id) {
		this.unitAnim = UnitFactory.Instance.CreateUnitAnim(this.unitModel.Id, true, this.unitAnimRoot, GameUtility.MENU_UNIT_ANIM_SCALE);
		AnimationController component = this.unitAnim.GetComponent<AnimationController>();
		// Any nonzero Dir flips the model.
		component.Flip = (this.unitDir != 0);
	}

	private void RemoveUnitAnim() {
		if(this.unitAnim == null) {
			return;
		}
		UnitFactory.Instance.DestroyUnitAnim(this.unitAnim);
		this.unitAnim = null;
	}

	private void CreateRarityAnim() {
		string stateName;
		// Rarity 1 or 2 uses rarity04. Above that, the digit is 6 minus the rarity with a floor of
		// 1, so 3 gives rarity03, 4 gives rarity02, and 5 or more gives rarity01.
		if(this.unitModel.Rarity <= 2) {
			stateName = "rarity04";
		}
		else {
			stateName = "rarity0" + Math.Max(6 - this.unitModel.Rarity, 1);
		}
		AnimationController component = this.rarityObj.GetComponent<AnimationController>();
		component.PlayToDisable(stateName, delegate {
			this.isFinish = true;
		});
		// Rarity 5 and up plays the ultra jingle, 4 plays the super jingle, and lower rarities
		// play the rare one.
		if(5 <= this.unitModel.Rarity) {
			SoundManager.Instance.PlayOneShot(this.jingleGetUltraSuperRare);
		}
		else if(4 <= this.unitModel.Rarity) {
			SoundManager.Instance.PlayOneShot(this.jingleGetSuperRare);
		}
		else {
			SoundManager.Instance.PlayOneShot(this.jingleGetRare);
		}
	}

	public void SetDefault() {
		this.bg.SetDefault();
	}

	public void SetGacha() {
		this.bg.SetGacha();
	}
}
