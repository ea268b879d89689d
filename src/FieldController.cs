/*
 * Drives the visuals of one grid cell. It scales the cell's base sprite, toggles the move-range
 * and skill-range masks, and shows a blinking or solid current frame plus a static frame. It also
 * parents one field object and one slate under their own root objects. Awake caches components
 * from inspector-assigned objects, Start hides every overlay, and Update runs the blink only while
 * the animated current frame is on.
 */
using UnityEngine;

//
// マス目コントローラ
//

/// <summary>
/// Field controller.
/// </summary>
public class FieldController : MonoBehaviour 
{
	private static string TAG = "FieldController";

	// filed base.
	public GameObject filedBase;
	private tk2dSprite fieldSprite;

	// skill range
	public GameObject skillRangeMask;
	private SkillRangeController skillRange;

	// move range
	public GameObject moveRangeMask;
	private MoveRangeController moveRange;
	
	// current
	public GameObject currentObject;
	private tk2dSlicedSprite currentFrame;

	// static current.
	public GameObject staticCurrentObject;
	private tk2dSlicedSprite staticCurrentFrame;

	// current animation data.
	private bool isCurrentAnimation = false;
	private float currentAnimationTimer = 0;

	// field root object.
	public GameObject fieldObjRoot;
	public GameObject slateRoot;

	// root object.
	private FieldRootController fieldRoot;
	public FieldRootController FieldRoot
	{
		get{ return fieldRoot;}
	}

	// field object.
	private FieldObjController fieldObj;
	private SlateController slate;

	void Awake()
	{
		fieldSprite = filedBase.GetComponent<tk2dSprite>();
		currentFrame = currentObject.GetComponent<tk2dSlicedSprite>();
		staticCurrentFrame = staticCurrentObject.GetComponent<tk2dSlicedSprite>();

		// move range.
		moveRange = moveRangeMask.GetComponent<MoveRangeController>();

		// skill range.
		skillRange = skillRangeMask.GetComponent<SkillRangeController>();
	}

	void Start() 
	{
		if( fieldRoot == null)
		{
			Transform parent = this.transform;
			// Walks up the hierarchy to the nearest ancestor with a FieldRootController; if none
			// exists, the loop ends on a null parent and fieldRoot stays null.
			while( parent && parent.GetComponent<FieldRootController>() == null)
			{
				parent = parent.parent;
			}

			if( parent && parent.GetComponent<FieldRootController>() != null)
			{
				fieldRoot = parent.GetComponent<FieldRootController>();
			}	
		}

		// 移動範囲を非表示
		moveRange.Hide();

		skillRange.Hide();

		OffCurrent();

		OffStaticCurrent();
	}

	void Update () 
	{
		CurrentAnimation();
	}

	// current animation
	private void CurrentAnimation() 
	{
		if (!isCurrentAnimation) 
		{
			return;
		}

		float speed = 1.5f;
		// Alpha swings between 0.2 and 1.0 with a period of 1/1.5, about 0.67 s; at timer 0, cos
		// is 1, so alpha starts at 1.0.
		float result = Mathf.Cos(currentAnimationTimer*Mathf.PI*2*speed) * 0.4f + 0.6f;
		currentFrame.color = new Color(1f,1f,1f,result);
		currentAnimationTimer += Time.deltaTime;

	}

	public void OnDestroy()
	{
		
	}

	// build field.
	public void Build(int sid, tk2dSpriteCollectionData data)
	{
		// スプライト変更
		fieldSprite.SetSprite(data, string.Format("st{0:D3}_p",sid));

		// サイズ調整
		Bounds bounds = fieldSprite.GetUntrimmedBounds();
		// Scales the untrimmed bounds to FIELD_SIZE on each axis, so a sprite twice as wide as it
		// is tall gets half the x scale of y; sid 7 selects "st007_p".
		fieldSprite.scale = new Vector3(GameUtility.FIELD_SIZE/bounds.size.x,GameUtility.FIELD_SIZE/bounds.size.y,1f);
	}

	// 射程範囲
	public void OnSkillRange()
	{
		skillRange.Show();
	}

	public void OffSkillRange()
	{
		skillRange.Hide();
	}

	// 移動範囲
	public void OnMoveRange(GameUtility.UnitStand stand, bool canMove)
	{
		moveRange.Show(stand, canMove);
	}

	public void OffMoveRange()
	{
		moveRange.Hide();
	}

	// カレント
	public void OnCurrent(bool animated)
	{
		currentObject.SetActive(true);

		if( animated)
		{
			isCurrentAnimation = true;
			// Resetting the timer makes each animated start begin at full alpha.
			currentAnimationTimer = 0;
		}
		else
		{
			currentFrame.color = new Color(1f,1f,1f,1f);
		}
	}
	
	public void OffCurrent()
	{
		// Clearing the flag stops Update from changing the alpha of the hidden frame.
		isCurrentAnimation = false;
		currentObject.SetActive(false);
	}

	// 固定カレント
	public void OnStaticCurrent()
	{
		staticCurrentObject.SetActive(true);
	}
	
	public void OffStaticCurrent()
	{
		staticCurrentObject.SetActive(false);
	}

	// field object.
	public FieldObjController FieldObj
	{
		get{return fieldObj;}
	}


	// フィールドオブジェクトをセットする.
	public void SetFieldObject(GameObject obj)
	{
		if( fieldObj != null)
		{
			// The previous object is hidden without animation before the new one replaces the
			// reference.
			fieldObj.Hide(false);
		}
		
		obj.transform.parent = fieldObjRoot.transform;
		obj.transform.localPosition = Vector3.zero;
		fieldObj = obj.GetComponent<FieldObjController>();
		// The new object stays inactive until ShowFieldObject calls Show.
		fieldObj.gameObject.SetActive(false);
	}

	public void ShowFieldObject(bool animated)
	{
		if( fieldObj == null)
		{
			return;
		}

		fieldObj.Show(animated);
	}

	public void RemoveFieldObj(bool animated)
	{
		if( fieldObj == null)
		{
			return;
		}

		fieldObj.Hide(animated);
		// With the reference cleared, ShowFieldObject and RemoveFieldObj do nothing until
		// SetFieldObject is called again.
		fieldObj = null;
	}

	// slate.
	public SlateController Slate
	{
		get{return slate;}
	}

	// set slate.
	public void SetSlate(bool showed)
	{
		// Each call makes a new slate from the factory and makes it the current one, placed at
		// slateRoot's origin.
		GameObject slateObj = GameFactory.Instance.CreateSlate();
		slateObj.transform.parent     = slateRoot.transform;
		slateObj.transform.localPosition = Vector3.zero;

		slate = slateObj.GetComponent<SlateController>();
		slate.SetUp(showed);
	}

	public void ShowSlate()
	{
		if( slate != null)
		{
			slate.Show();
		}
	}

	// get bonus.
	public void GetSlate(GameUtility.UnitStand stand)
	{
		// GetSlate and RemoveSlate, unlike ShowSlate, do not check for null, so SetSlate must have
		// been called first.
		slate.Get(stand);
	}

	// remove slate.
	public void RemoveSlate(bool animated)
	{
		slate.Remove(animated);
		slate = null;
	}

	public void AttachTutorialArrow()
	{
		GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Top, this.gameObject.transform, new Vector3(0, 0, -1f), false);
	}
}
