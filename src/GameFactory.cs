/*
 * Creates and recycles the objects of a battle stage: units, HP gauges, status icons, attack,
 * skill and buff effects, texts, drop items, field items, and the field, slate and stage objects.
 * Each kind has a prefab or prefab array set in the inspector and a matching stack of deactivated
 * instances. A Create method pops from its stack, or instantiates the prefab when the stack is
 * empty. The matching Destroy method reparents the object under the pool object, deactivates it
 * and pushes it back. The stacks exist only after the Instance getter has first found the tagged
 * component, and Build must supply the stage data before any field or field object is
 * instantiated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameFactory : AbstractFactory {
	public GameObject		playerUnitPrefab;
	public GameObject		enemyUnitPrefab;
	public GameObject		playerUnitLargePrefab;
	public GameObject		enemyUnitLargePrefab;
	public GameObject		unitStatusIconPrefab;

	/// <summary>
	/// Indexed by GetHpIndex, which returns 0 to 3, so four entries are needed.
	/// </summary>
	public GameObject[]		unitHpGaugePrefab;
	/// <summary>
	/// The attack, background, combo and skill prefab arrays are indexed by (int)GameUtility.Attr.
	/// Their stack arrays are sized from these lengths when Instance first resolves.
	/// </summary>
	public GameObject[]		atkRightEffectPrefab;
	public GameObject[]		atkLeftEffectPrefab;
	public GameObject[]		atkBgEffectPrefab;
	public GameObject[]		atkCombo01EffectPrefab;
	public GameObject[]		skillAtkEffectPrefab;
	/// <summary>
	/// Indexed by GameUtility.GetBuffTypeIndex. An entry may be null, in which case
	/// CreateBuffEffect returns null.
	/// </summary>
	public GameObject[]		buffEffectPrefab;
	public GameObject[]		buffTurnEffectPrefab;
	/// <summary>
	/// Indexed by (int)GameEffect in CreateEffect.
	/// </summary>
	public GameObject[]		effectPrefab;
	public GameObject[]		textPrefab;

	/// <summary>
	/// Indexed by (int)GameUtility.DropItem. The matching stack array is fixed at 6 entries, so
	/// item values must stay below 6.
	/// </summary>
	public GameObject[]		dropItemPrefabs;
	/// <summary>
	/// Indexed by (int)GameUtility.Size in CreateUnitMsg.
	/// </summary>
	public GameObject[]		unitMsgPrefabs;
	public GameObject		strongIconPrefab;
	/// <summary>
	/// Indexed by the aim value of a field item master record. The matching stack array has 6
	/// entries.
	/// </summary>
	public GameObject[]		fieldItemPrefab;
	public GameObject		fieldItem4UnitPrefab;
	public GameObject		fieldObjPrefab;

	public GameObject		slatePrefab;
	public GameObject		fieldPrefab;

	public GameObject		bpFeverPrefab;

	/// <summary>
	/// Each stack holds deactivated instances waiting for reuse. They stay null until Instance
	/// first finds this component, and become null again after Dispose.
	/// </summary>
	private Stack<GameObject>	playerUnitStack;
	private Stack<GameObject>	enemyUnitStack;
	private Stack<GameObject>	playerLargeUnitStack;
	private Stack<GameObject>	enemyLargeUnitStack;

	private Stack<GameObject>	unitStatusIconStack;

	/// <summary>
	/// Each array holds one stack per prefab index, so an object always returns to the slot it was
	/// created for.
	/// </summary>
	private Stack<GameObject>[]	unitHpStackArray;
	private Stack<GameObject>[]	atkRightEffectStackArray;
	private Stack<GameObject>[]	atkLeftEffectStackArray;
	private Stack<GameObject>[]	atkBgEffectStackArray;
	private Stack<GameObject>[]	atkCombo01EffectStackArray;
	private Stack<GameObject>[]	skillAtkEffectStackArray;
	private Stack<GameObject>[]	buffEffectStackArray;
	private Stack<GameObject>[]	buffTurnEffectStackArray;
	private Stack<GameObject>[]	effectStackArray;
	private Stack<GameObject>[]	textStackArray;
	private Stack<GameObject>[]	unitMsgStackArray;
	private Stack<GameObject>[] dropItemArray;
	private Stack<GameObject> 	strongIconStack;
	private Stack<GameObject>[]	fieldItemStackArray;
	private Stack<GameObject>	fieldItem4UnitStack;
	private Stack<GameObject>	fieldObjStack;
	
	private Stack<GameObject>	slateStack;
	private Stack<GameObject>	fieldStack;
	
	/// <summary>
	/// Set by Build. Read only when a field or field object is instantiated fresh; a pooled one
	/// keeps the stage data it was first built with.
	/// </summary>
	private int					stageId;
	private tk2dSpriteCollectionData stageSprite;
	private GameObject			stagePrefab;
	
	/// <summary>
	/// Stored as an int in EffectController.Type so DestroyEffect can choose the stack. No Create
	/// method here assigns AtkCriL or AtkCriR. Normal, and any value the switch does not list, goes
	/// to effectStackArray.
	/// </summary>
	private enum EffectType {
		AtkL = 0,
		AtkR,
		AtkCriL,
		AtkCriR,
		AtkBg,
		AtkCombo,
		SkillAtk,
		Buff,
		BuffTurn,
		Normal,
	}
	
	//エフェクトプール
	public GameObject 			pool;	
	/// <summary>
	/// Cached component. It is cleared by OnApplicationQuit and Dispose, which forces the next
	/// Instance call to search the scene again.
	/// </summary>
	private static GameFactory	instance;
	/// <summary>
	/// Lazily finds the component and allocates every stack on the first access only. The prefab
	/// arrays read here must already be assigned, because their Length sizes the stack arrays.
	/// </summary>
	public static GameFactory Instance {
		get {
			if (instance == null) {
				// If no object carries the tag, the getter returns null and searches again on the
				// next call.
				GameObject obj = GameObject.FindGameObjectWithTag("GameFactory");
				if (obj) {
					instance		= obj.GetComponent<GameFactory>();
					instance.playerUnitStack = new Stack<GameObject>();
					instance.enemyUnitStack = new Stack<GameObject>();
					instance.playerLargeUnitStack = new Stack<GameObject>();
					instance.enemyLargeUnitStack = new Stack<GameObject>();
					instance.unitStatusIconStack = new Stack<GameObject>();
					
					//ユニットHp
					instance.unitHpStackArray = new Stack<GameObject>[4];
					// One stack for each value GetHpIndex can return.
					for (int i = 0; i < 4; i++)
					{
						instance.unitHpStackArray[i] = new Stack<GameObject>();
					}
					
					//攻撃エフェクト
					int	max = 0;
					// Each stack array matches its prefab array length, so any (int)attr valid for
					// the prefab array is also valid for its stacks.
					max = instance.atkRightEffectPrefab.Length;
					instance.atkRightEffectStackArray = new Stack<GameObject>[max];
					for (int i = 0; i < max; i++)
					{
						instance.atkRightEffectStackArray[i] = new Stack<GameObject>();
					}
					max = instance.atkLeftEffectPrefab.Length;
					instance.atkLeftEffectStackArray = new Stack<GameObject>[max];
					for (int i = 0; i < max; i++)
					{
						instance.atkLeftEffectStackArray[i] = new Stack<GameObject>();
					}
					max = instance.atkBgEffectPrefab.Length;
					instance.atkBgEffectStackArray = new Stack<GameObject>[max];
					for (int i = 0; i < max; i++)
					{
						instance.atkBgEffectStackArray[i] = new Stack<GameObject>();
					}
					max = instance.atkCombo01EffectPrefab.Length;
					instance.atkCombo01EffectStackArray = new Stack<GameObject>[max];
					for (int i = 0; i < max; i++)
					{
						instance.atkCombo01EffectStackArray[i] = new Stack<GameObject>();
					}
					
					//スキル攻撃エフェクト
					max = instance.skillAtkEffectPrefab.Length;
					instance.skillAtkEffectStackArray = new Stack<GameObject>[max];
					for (int i = 0; i < max; i++)
					{
						instance.skillAtkEffectStackArray[i] = new Stack<GameObject>();
					}
					
					//状態異常エフェクト
					max = 17;
					// Both buff stack arrays are fixed at 17 entries rather than sized from the
					// prefab arrays. A GetBuffTypeIndex result must therefore be below 17 and also
					// within the prefab array.
					instance.buffEffectStackArray = new Stack<GameObject>[max];
					for (int i = 0; i < max; i++)
					{
						instance.buffEffectStackArray[i] = new Stack<GameObject>();
					}

					//状態異常エフェクト
					max = 17;
					instance.buffTurnEffectStackArray = new Stack<GameObject>[max];
					for (int i = 0; i < max; i++)
					{
						instance.buffTurnEffectStackArray[i] = new Stack<GameObject>();
					}
					
					//フィールドアイテム
					instance.fieldItemStackArray = new Stack<GameObject>[6];
					// Six stacks, indexed by the field item aim.
					for (int i = 0; i < 6; ++i)
					{
						instance.fieldItemStackArray[i] = new Stack<GameObject>();
					}
					
					//エフェクト
					max = instance.effectPrefab.Length;
					instance.effectStackArray = new Stack<GameObject>[max];
					for (int i = 0; i < max; i++)
					{
						instance.effectStackArray[i] = new Stack<GameObject>();
					}
					
					//テキスト
					max = instance.textPrefab.Length;
					instance.textStackArray = new Stack<GameObject>[max];
					for (int i = 0; i < max; i++)
					{
						instance.textStackArray[i] = new Stack<GameObject>();
					}
					
					//アイテム
					instance.dropItemArray = new Stack<GameObject>[6];
					for (int i = 0; i < 6; i++)
					{
						instance.dropItemArray[i] = new Stack<GameObject>();
					}
					
					//ユニットメッセージ
					instance.unitMsgStackArray = new Stack<GameObject>[2];
					// Two stacks, indexed by (int)GameUtility.Size. This matches the two lookups
					// in CreateUnitMsg and DestroyUnitMsg.
					for (int i = 0; i < 2; i++)
					{
						instance.unitMsgStackArray[i] = new Stack<GameObject>();
					}
					
					instance.strongIconStack = new Stack<GameObject>();
					instance.fieldStack = new Stack<GameObject>();
					instance.fieldItem4UnitStack = new Stack<GameObject>();
					instance.fieldObjStack = new Stack<GameObject>();
					instance.slateStack = new Stack<GameObject>();
				}
			}
			return instance;
		}
	}
	
	
	/// <summary>
	/// Drops the static reference, so a later Instance call searches the scene again and allocates
	/// fresh stacks.
	/// </summary>
	public void OnApplicationQuit()
	{
		instance = null;
	}
	
	/// <summary>
	/// Stores the stage id, the stage animation prefab and the sprite collection. CreateStage,
	/// BuiledField and BuiledFieldObject read these, so Build must run before them. If the sprite
	/// prefab has no tk2dSpriteCollectionData, GetComponent leaves stageSprite null.
	/// </summary>
	public void Build(int stageId, GameObject stageSpritePfb, GameObject stageAnimPfb)
	{
		this.stageId = stageId;
		this.stagePrefab = stageAnimPfb;
		this.stageSprite = stageSpritePfb.GetComponent<tk2dSpriteCollectionData>();
	}
	
	/// <summary>
	/// Releases the stack references and the stage data without destroying the pooled objects,
	/// which remain children of the pool object. Any Create or Destroy call made afterwards on this
	/// object finds null stacks. Callers must fetch Instance again, which reallocates the stacks.
	/// </summary>
	public override void Dispose()
	{
		playerUnitStack = null;
		enemyUnitStack = null;
		playerLargeUnitStack = null;
		enemyLargeUnitStack = null;
		unitStatusIconStack = null;
		unitHpStackArray = null;
		atkRightEffectStackArray = null;
		atkLeftEffectStackArray = null;
		atkBgEffectStackArray = null;
		atkCombo01EffectStackArray = null;
		skillAtkEffectStackArray = null;
		buffEffectStackArray = null;
		buffTurnEffectStackArray = null;
		fieldItemStackArray = null;
		effectStackArray = null;
		textStackArray = null;
		unitMsgStackArray = null;
		dropItemArray = null;
		strongIconStack = null;
		fieldObjStack = null;
		slateStack = null;
		fieldItem4UnitStack = null;
		fieldStack = null;
		
		stageSprite = null;
		stagePrefab = null;
		root = null;
		instance = null;
	}
    private static string TAG = "GameFactory";
	/**
	 * ユニット
	 */
	private GameObject GetUnitPrefab(GameUtility.UnitStand stand, GameUtility.Size size) {
		// Normal size picks a regular prefab; any other size picks a large one. Player stand picks
		// the player prefab; any other stand picks the enemy one.
		GameObject prefab = null;
		if (size == GameUtility.Size.Normal) {
            prefab = stand == GameUtility.UnitStand.Player ? playerUnitPrefab : enemyUnitPrefab;
		}else{
            prefab = stand == GameUtility.UnitStand.Player ? playerUnitLargePrefab : enemyUnitLargePrefab;
		}
		return prefab;
	}
	/// <summary>
	/// Uses the same stand and size choice as GetUnitPrefab. This pairing keeps each unit in the
	/// stack of the prefab it was made from.
	/// </summary>
	private Stack<GameObject> GetUnitPool(GameUtility.UnitStand stand, GameUtility.Size size) {
		Stack<GameObject> pool = null;
		if(size == GameUtility.Size.Normal) {
            pool = stand == GameUtility.UnitStand.Player ? playerUnitStack : enemyUnitStack;
		}else{

            pool = stand == GameUtility.UnitStand.Player ? playerLargeUnitStack : enemyLargeUnitStack;
		}
		return pool;
	}
	/// <summary>
	/// Pre-fills the unit stack with num inactive instances under the pool object. A num of zero or
	/// less adds nothing. The pool field must be set, since each new object is reparented to it.
	/// </summary>
	public void CreateUnitBaseCache(GameUtility.UnitStand stand, GameUtility.Size size, int num) {
		for (int i = 0; i < num; i++)
		{
			GameObject obj = Instantiate(GetUnitPrefab(stand, size)) as GameObject;
			obj.transform.parent = pool.transform;
			obj.SetActive(false);
			
			Stack<GameObject> stack = GetUnitPool(stand, size);
			stack.Push(obj);
		}
	}
	/// <summary>
	/// The local pool here is a stack that hides the pool field. A popped object is activated
	/// first; in either case it is moved under root[0] and rebuilt from the model. A reused unit
	/// therefore never keeps data from its previous life.
	/// </summary>
	public GameObject CreateUnit(GameUnitModel model) {
		GameObject obj = null;
		Stack<GameObject> pool = GetUnitPool(model.Stand, model.Size);
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
			obj.SetActive(true);
		}else{ //キャッシュなし
			obj = Instantiate(GetUnitPrefab(model.Stand, model.Size)) as GameObject;
		}

		if (obj != null) {
			obj.transform.parent = root[0].transform;
			BuiledUnit(obj, model);
		}
		return obj;
	}
	
	/**
	 * ユニットをビルド
	 */
	private void BuiledUnit(GameObject baseObj, GameUnitModel model) {
		// The unit prefabs must carry a UnitController, because Build is called on it unchecked.
		UnitController unit			= baseObj.GetComponent<UnitController>();
		unit.Build(model);
	}
	
	/**
	 * ユニット破棄
	 */
	public void DestroyUnit(GameObject obj) {
        // A null object, or a missing pool field, makes this return without touching the unit. The
        // unit stays active and is not stacked.
        if (obj == null) {
            return;
        }

        if (pool == null) {
            return;
        }

		UnitController unit = obj.GetComponent<UnitController>();
		// StackObject guards against pushing the same unit twice. A second push would let two
		// later CreateUnit calls receive one object.
		if (unit.StackObject) { //すでにスタックされている場合何もしない
			return;
		}
		
		obj.transform.parent = pool.transform;
		obj.transform.localPosition = Vector3.zero;
		
		// The flag is set here, before the push. It must be cleared elsewhere before the unit can
		// be pooled again.
		unit.StackObject = true;
		unit.Dispose();
		
		// Uses the unit's own Stand and Size, so the object returns to the same stack GetUnitPool
		// chose when it was made.
		Stack<GameObject> stack = GetUnitPool(unit.Stand, unit.Size);
		stack.Push(obj);
		obj.SetActive(false);
	}

	/**
	 * ユニットHpゲージ作成
	 */
	public GameObject CreateUnitHpGauge(GameUtility.UnitStand stand, GameUtility.Size size) {
		// Unlike units and effects, gauges are not reparented here; the caller places them. Both
		// the reused and the new instance are activated below.
		GameObject obj	= null;
		int	index		= GetHpIndex(stand, size);
		Stack<GameObject> pool = unitHpStackArray[index];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			obj	= Instantiate(unitHpGaugePrefab[index]) as GameObject;
		}
		
		if (obj != null) {
			obj.SetActive(true);
		}
        return obj;
	}

	/**
	 * ユニットHpゲージ破棄
	 */
	public void DestroyUnitHpGauge(GameObject obj, GameUtility.UnitStand stand, GameUtility.Size size) {
		// The gauge does not record its own index, so the caller must pass the same stand and size
		// used at creation. Otherwise it lands in another stack, and a later create for that kind
		// receives the wrong gauge.
		if (obj == null) {
			return;
		}
		if (pool == null) {
			return;
		}
		
		int	index		= GetHpIndex(stand, size);
		obj.transform.parent		= pool.transform;
		obj.SetActive(false);
		
		Stack<GameObject> stack = unitHpStackArray[index];
		stack.Push(obj);
	}

	/**
	 * ユニットステータス
	 */
	public GameObject CreateUnitStatusIcon(BuffType type) {
		// A reused icon is rebuilt with the new BuffType, so one stack serves every buff type.
		GameObject obj = null;
		if (unitStatusIconStack.Count > 0)
		{ //キャッシュあり
			obj = unitStatusIconStack.Pop();
			obj.SetActive(true);
		}else{ //キャッシュなし
			obj = Instantiate(unitStatusIconPrefab) as GameObject;
		}
		
		if (obj != null) {
			UnitStatusIconController comp	= obj.GetComponent<UnitStatusIconController>();
			comp.Build(type);
		}
		return obj;
	}
	
	/**
	 * ユニットステータス破棄
	 */
	public void DestroyUnitStatusIcon(GameObject obj) {
		if (obj == null) {
			return;
		}
		if (pool == null) {
			return;
		}
		
		obj.transform.parent		= pool.transform;
		obj.SetActive(false);
		
		unitStatusIconStack.Push(obj);
	}

	/**
	 * 攻撃エフェクト
	 */
	public GameObject CreateAtkEffect(GameUtility.Attr attr, GameUtility.Dir dir) {
		// Left direction uses the left arrays; any other Dir uses the right arrays. Id and Type
		// are written only on fresh instances. A popped instance still holds the values it was
		// created with, which already match the stack it came from.
		GameObject obj = null;
		Stack<GameObject> pool = dir == GameUtility.Dir.Left ? atkLeftEffectStackArray[(int)attr] : atkRightEffectStackArray[(int)attr];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			GameObject prefab = dir == GameUtility.Dir.Left ? atkLeftEffectPrefab[(int)attr] : atkRightEffectPrefab[(int)attr];
			obj	= Instantiate(prefab) as GameObject;
			EffectController comp = obj.GetComponent<EffectController>();
			comp.Id		= (int)attr;
			comp.Type	= dir == GameUtility.Dir.Left ? (int)EffectType.AtkL : (int)EffectType.AtkR;
		}
		
		if (obj != null) {
			obj.transform.parent		= root[0].transform;
			obj.transform.localPosition	= Vector3.zero;
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * 攻撃エフェクト背景
	 */
	public GameObject CreateAtkBgEffect(GameUtility.Attr attr) {
		GameObject obj = null;
		// Same pattern as CreateAtkEffect, with one stack per attribute and Type AtkBg.
		Stack<GameObject> pool = atkBgEffectStackArray[(int)attr];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			GameObject prefab = atkBgEffectPrefab[(int)attr];
			obj	= Instantiate(prefab) as GameObject;
			EffectController comp	= obj.GetComponent<EffectController>();
			comp.Id		= (int)attr;
			comp.Type	= (int)EffectType.AtkBg;
		}
		
		if (obj != null) {
			obj.transform.parent		= root[0].transform;
			obj.transform.localPosition	= Vector3.zero;
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * 攻撃エフェクトコンボ
	 */
	public GameObject CreateAtkComboEffect(GameUtility.Attr attr, int combo) {
		GameObject obj = null;
		// Returns null when the combo is below the start threshold and no tutorial is running. For
		// example, with ComboEffectStartNum 3, a combo of 2 yields null and a combo of 3 yields an
		// effect. During the tutorial the effect always appears.
		if ((combo >= GameManager.Instance.ComboEffectStartNum)||(GameManager.Instance.IsPlayTutorial))
		{
			Stack<GameObject> pool	= atkCombo01EffectStackArray[(int)attr];
			if (pool.Count > 0)
			{ //キャッシュあり
				obj = pool.Pop();
			}else{ //キャッシュなし
				GameObject prefab = atkCombo01EffectPrefab[(int)attr];
				obj	= Instantiate(prefab) as GameObject;
				EffectController comp	= obj.GetComponent<EffectController>();
				comp.Id		= (int)attr;
				comp.Type	= (int)EffectType.AtkCombo;
			}
		}
		
		if (obj != null) {
			obj.transform.parent		= root[0].transform;
			obj.transform.localPosition	= Vector3.zero;
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * スキル攻撃エフェクト
	 */
	public GameObject CreateSkillAtkEffect(GameUtility.Attr attr) {
		GameObject obj = null;
		Stack<GameObject> pool = skillAtkEffectStackArray[(int)attr];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			obj	= Instantiate(skillAtkEffectPrefab[(int)attr]) as GameObject;
			EffectController comp	= obj.GetComponent<EffectController>();
			comp.Id		= (int)attr;
			comp.Type	= (int)EffectType.SkillAtk;
		}
		
		if (obj != null) {
			obj.transform.parent		= root[0].transform;
			obj.transform.localPosition	= Vector3.zero;
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * バフエフェクト
	 */
	public GameObject CreateBuffEffect(BuffType buff) {
		GameObject obj = null;
		int index	= GameUtility.GetBuffTypeIndex(buff);
		// The same buff index selects the stack, the prefab and the Id, so DestroyEffect returns
		// the effect to this slot.
		Stack<GameObject> pool = buffEffectStackArray[index];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			GameObject prefab = buffEffectPrefab[index];
			// A null prefab entry leaves obj null. The method then returns null and no stack
			// changes.
			if (prefab != null) {
				obj	= Instantiate(prefab) as GameObject;
				EffectController comp	= obj.GetComponent<EffectController>();
				comp.Id		= index;
				comp.Type	= (int)EffectType.Buff;
			}
		}
		
		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * ターンバフエフェクト
	 */
	public GameObject CreateBuffTurnEffect(BuffType buff) {
		GameObject obj = null;
		int index = GameUtility.GetBuffTypeIndex(buff);
		Stack<GameObject> pool = buffTurnEffectStackArray[index];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			GameObject prefab = buffTurnEffectPrefab[index];
			if (prefab != null) {
				obj	= Instantiate(prefab) as GameObject;
				EffectController comp = obj.GetComponent<EffectController>();
				comp.Id		= index;
				comp.Type	= (int)EffectType.BuffTurn;
			}
		}
		
		if (obj != null) {
			obj.transform.parent = root[0].transform;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * エフェクト
	 */
	public GameObject CreateEffect(GameEffect kind) {
		GameObject obj = null;
		int index = (int)kind;
		// The GameEffect value is used directly as the index into both the stack array and the
		// prefab array.
		Stack<GameObject> pool = effectStackArray[index];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			obj = Instantiate(effectPrefab[index]) as GameObject;
			EffectController comp	= obj.GetComponent<EffectController>();
			comp.Id		= index;
			comp.Type	= (int)EffectType.Normal;
		}
		
		if (obj != null) {
			obj.transform.parent		= root[0].transform;
			obj.transform.localPosition	= Vector3.zero;
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * エフェクト破棄
	 */
	public void DestroyEffect(GameObject obj) {
		// Unlike units, effects have no guard against being pushed twice. Disposing the
		// EffectController first resets it before the object is stored.
		if (obj == null) {
			return;
		}
		
		EffectController comp = obj.GetComponent<EffectController>();
		comp.Dispose();
		
		//プール
		Stack<GameObject> stack = null;
		// The Type and Id written at creation select the stack. For example, an effect made by
		// CreateAtkBgEffect with (int)attr 2 has Type AtkBg and Id 2, so it goes to
		// atkBgEffectStackArray[2].
		switch((EffectType)comp.Type) {
		case EffectType.AtkL:
			stack = atkLeftEffectStackArray[(int)comp.Id];
			break;
			
		case EffectType.AtkR:
			stack = atkRightEffectStackArray[(int)comp.Id];
			break;
			
		case EffectType.AtkBg:
			stack = atkBgEffectStackArray[(int)comp.Id];
			break;
			
		case EffectType.AtkCombo:
			stack = atkCombo01EffectStackArray[(int)comp.Id];
			break;

		case EffectType.SkillAtk:
			stack = skillAtkEffectStackArray[(int)comp.Id];
			break;

		case EffectType.Buff:
			stack = buffEffectStackArray[(int)comp.Id];
			break;

		case EffectType.BuffTurn:
			stack = buffTurnEffectStackArray[(int)comp.Id];
			break;
			
		default:
			stack = effectStackArray[(int)comp.Id];
			break;
		}
		if (stack != null) {
			stack.Push(obj);
		}
		
		// The object is pushed before being reparented and deactivated. All of these steps finish
		// in the same call, before any Create can pop it.
		obj.transform.parent		= pool.transform;
		obj.transform.localPosition	= Vector3.zero;
		obj.SetActive(false);
	}
	
	/**
	 * テキスト作成
	 */
	public GameObject CreateGameText(GameText type, int prm = 0) {
		// prm is passed to GameTextController.Build each time, so a reused text shows the new
		// value. It defaults to 0.
		GameObject obj = null;
		Stack<GameObject> pool = textStackArray[(int)type];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			obj = Instantiate(textPrefab[(int)type]) as GameObject;
		}
		
		if (obj != null) {
			obj.transform.parent		= root[0].transform;
			obj.transform.localPosition	= Vector3.zero;
			obj.SetActive(true);

			GameTextController comp		= obj.GetComponent<GameTextController>();
			// The text type is stored on the controller because DestroyGameText reads it to pick
			// the stack.
			comp.Index					= type;
			comp.Build(prm);
		}
        return obj;
	}

	/**
	 * テキスト破棄
	 */
	public void DestroyGameText(GameObject obj) {
		if (obj == null) {
			return;
		}
		
		GameTextController comp		= obj.GetComponent<GameTextController>();
		
		Stack<GameObject> stack = textStackArray[(int)comp.Index];
		stack.Push(obj);

		obj.transform.parent		= pool.transform;
		obj.SetActive(false);
	}
	
	/**
	 * ドロップアイテム作成
	 */
	public GameObject CreateDropItem(GameUtility.DropItem item) {
		GameObject obj		= null;
		// Drop items are not reparented when created. This method never sets the controller's
		// Type, so DestroyDropItem relies on the value the prefab's DropItemController already
		// holds.
		Stack<GameObject> pool = dropItemArray[(int)item];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			obj	= Instantiate(dropItemPrefabs[(int)item]) as GameObject;
		}
		
		if (obj != null) {
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * ドロップアイテム破棄
	 */
	public void DestroyDropItem(GameObject obj) {
		if (obj == null) {
			return;
		}
		
		DropItemController comp = obj.GetComponent<DropItemController>();
		Stack<GameObject> stack = dropItemArray[(int)comp.Type];
		
		obj.transform.parent		= pool.transform;
		obj.SetActive(false);
		stack.Push(obj);
	}
	
	/**
	 * ユニットメッセージ作成
	 */
	public GameObject CreateUnitMsg(GameUtility.Size size) {
		GameObject obj		= null;
		// DestroyUnitMsg reads UnitMsgController.Size to pick the stack. This method does not set
		// that value, so it must come from the prefab.
		Stack<GameObject> pool = unitMsgStackArray[(int)size];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			obj = Instantiate(unitMsgPrefabs[(int)size]) as GameObject;
		}
		
		if (obj != null) {
			obj.SetActive(true);
            obj.transform.parent = root [0].transform;
            obj.transform.localPosition = Vector3.zero;
		}
        return obj;
	}
	
	/**
	 * ユニットメッセージ破棄
	 */
	public void DestroyUnitMsg(GameObject obj) {
		if (obj == null) {
			return;
		}
		
		UnitMsgController comp = obj.GetComponent<UnitMsgController>();
		Stack<GameObject> stack = unitMsgStackArray[(int)comp.Size];
		
		obj.transform.parent		= pool.transform;
		obj.SetActive(false);
		stack.Push(obj);
	}
	
	/**
	 *　強UPアイコン作成
	 */
	public GameObject CreateStrongIcon() {
		GameObject obj		= null;
		// The single prefab and its single stack mean no index is needed. Placement is left to the
		// caller.
		if (strongIconStack.Count > 0)
		{ //キャッシュあり
			obj = strongIconStack.Pop();
		}else{ //キャッシュなし
			obj	= Instantiate(strongIconPrefab) as GameObject;
		}
		
		if (obj != null) {
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 *　強UPアイコン破棄
	 */
	public void DestroyStrongIcon(GameObject obj) {
		if (obj == null) {
			return;
		}
		
		obj.transform.parent		= pool.transform;
		obj.SetActive(false);
		strongIconStack.Push(obj);
	}

	/**
	 * フィールドアイテム作成
	 */
	public GameObject CreateFieldItem(int id) {
		// The master record's aim selects both the stack and the prefab. Build then applies the
		// whole record, so a reused item is reconfigured for the new id.
		FieldItemMasterModel model	= MasterManager.Instance.GetFieldItem(id);
		
		GameObject obj = null;
		Stack<GameObject> pool = fieldItemStackArray[(int)model.aim];
		if (pool.Count > 0)
		{ //キャッシュあり
			obj = pool.Pop();
		}else{ //キャッシュなし
			obj	= Instantiate(fieldItemPrefab[(int)model.aim]) as GameObject;
		}
		
		if (obj != null) {
			obj.SetActive(true);
			FieldItemController comp = obj.GetComponent<FieldItemController>();
			comp.Build(model);
		}
        return obj;
	}
	
	/**
	 * フィールドアイテム破棄
	 */
	public void DestroyFieldItem(GameObject obj) {
		if (obj == null) {
			return;
		}
		obj.transform.parent		= pool.transform;
		FieldItemController comp	= obj.GetComponent<FieldItemController>();
		// The stack is chosen from the controller's Aim. That value must still match the record
		// the item was built from when it is pushed, which happens before Dispose.
		Stack<GameObject> stack		= fieldItemStackArray[(int)comp.Aim];
		stack.Push(obj);
		comp.Dispose();
		
		obj.SetActive(false);
	}

	/**
	 * ユニット乗せフィールドアイテム作成
	 */
	public GameObject CreateFieldItem4Unit(int id) {
		// A single prefab serves every id. Build(id) reconfigures both reused and new instances.
		GameObject obj = null;
		if (fieldItem4UnitStack.Count > 0)
		{ //キャッシュあり
			obj = fieldItem4UnitStack.Pop();
		}else{ //キャッシュなし
			obj	= Instantiate(fieldItem4UnitPrefab) as GameObject;
		}
		
		if (obj != null) {
			obj.SetActive(true);
			FieldItemUnitController comp = obj.GetComponent<FieldItemUnitController>();
			comp.Build(id);
		}
        return obj;
	}
	
	/**
	 * ユニット乗せフィールドアイテム破棄
	 */
	public void DestroyFieldItem4Unit(GameObject obj) {
		if (obj == null) {
			return;
		}
		FieldItemUnitController comp	= obj.GetComponent<FieldItemUnitController>();
        comp.Dispose();
		
		obj.transform.parent		= pool.transform;
		obj.SetActive(false);
		fieldItem4UnitStack.Push(obj);
	}
	
	/**
	 * フィールド登場エフェクト作成
	 */
	public GameObject CreateFieldObj(GameUtility.FieldObject id) {
		// id is used only when the stack is empty and a new object is built. A popped object is
		// returned as it was built earlier, without a rebuild.
		GameObject obj = null;
		if (fieldObjStack.Count > 0)
		{ //キャッシュあり
			obj = fieldObjStack.Pop();
		}else{ //キャッシュなし
			obj = BuiledFieldObject(id);
		}
		
		if (obj != null) {
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * フィールド要素をビルド
	 */
	private GameObject BuiledFieldObject(GameUtility.FieldObject id) {
		// Uses stageId and stageSprite from Build, so the object is drawn for the stage current
		// when it was created.
		GameObject obj		= Instantiate(fieldObjPrefab) as GameObject;
		FieldObjController fieldObj	= obj.GetComponent<FieldObjController>();
		fieldObj.Build(stageId, id, stageSprite);
		
		return obj;
	}
	
	/**
	 * フィールド登場エフェクト破棄
	 */
	public void DestroyFieldObj(GameObject obj) {
		if (obj == null) {
			return;
		}
		obj.transform.parent		= pool.transform;
		obj.transform.localPosition = Vector3.zero;
		
		obj.SetActive(false);
		fieldObjStack.Push(obj);
	}
	
	/// <summary>
	/// Static lookup from [stand, size] to an HP gauge slot, created on first use.
	/// </summary>
	private static int[,] indexs;
	private int GetHpIndex(GameUtility.UnitStand stand, GameUtility.Size size) {
		if (indexs == null) {
			indexs = new int[,]{{0, 2}
								,{1, 3}};
		}
		// With (int)stand 0 and (int)size 1 the result is 2; with (int)stand 1 and (int)size 0 it
		// is 1. Every pair of 0 and 1 maps to a distinct slot from 0 to 3.
		return indexs[(int)stand, (int)size];
	}
	
	/**
	 * ステージ作成
	 */
	public GameObject CreateStage() {
		// The stage is never pooled; each call makes a new instance from the prefab given to
		// Build. Automatic play on the Animation is turned off, and playback is left to the
		// AnimationController added here with its own automatic flag set.
		GameObject obj = Instantiate(stagePrefab) as GameObject;
		Animation anim				= obj.GetComponent<Animation>();
		anim.playAutomatically		= false;
		AnimationController animCon	= obj.AddComponent<AnimationController>();
		animCon.playAutomatically	= true;
		
		return obj;
	}
	
	/**
	 * フィールド作成
	 */
	public GameObject CreateField() {
		GameObject obj = null;
		// A reused field keeps the stage data it was built with. Only a new one is built from the
		// current stageId and stageSprite.
		if (fieldStack.Count > 0)
		{ //キャッシュあり
			obj = fieldStack.Pop();
		}else{ //キャッシュなし
			obj = BuiledField();
		}
		
		if (obj != null) {
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * フィールドをビルド
	 */
	private GameObject BuiledField() {
		// The field prefab must carry a FieldController, because Build is called on it unchecked.
		GameObject obj = Instantiate(fieldPrefab) as GameObject;
		FieldController field	= obj.GetComponent<FieldController>();
		field.Build(stageId, stageSprite);
		
		return obj;
	}
	
	/**
	 * フィールド破棄
	 */
	public void DestroyField(GameObject obj) {
		if (obj == null) {
			return;
		}
		
		obj.transform.parent		= pool.transform;
		obj.SetActive(false);
		fieldStack.Push(obj);
	}
	
	/**
	 * スレートを作成
	 */
	public GameObject CreateSlate() {
		GameObject obj = null;
		// Slates need no setup, so a reused one is returned as it was stored.
		if (slateStack.Count > 0)
		{ //キャッシュあり
			obj = slateStack.Pop();
		}else{ //キャッシュなし
			obj = BuiledSlate();
		}
		
		if (obj != null) {
			obj.SetActive(true);
		}
        return obj;
	}
	
	/**
	 * スレートをビルド
	 */
	private GameObject BuiledSlate() {
		GameObject obj = Instantiate(slatePrefab) as GameObject;
		return obj;
	}
	
	/**
	 * スレートを破棄
	 */
	public void DestroySlate(GameObject obj) {
		if (obj == null) {
			return;
		}
		
		obj.transform.parent		= pool.transform;
		obj.SetActive(false);
		slateStack.Push(obj);
	}

	/**
	 * BPレベルアップエフェクトを作成
	 */
	public GameObject CreateBpFever() {
		// Not pooled; every call instantiates a new object. The caller disposes of it, for example
		// through DestroyObject.
		GameObject obj = Instantiate(bpFeverPrefab) as GameObject;
		return obj;
	}
	
	/**
	 * 汎用：オブジェクトを破棄
	 */
	public void DestroyObject(GameObject obj) {
		// Destroys the object outright instead of pooling it. It never enters any stack, so using
		// it on a pooled kind only shrinks the supply of reusable instances.
		if (obj == null) {
			return;
		}
		Destroy(obj);
	}
}
