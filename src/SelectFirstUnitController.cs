/*
 * Moves one starter unit between the three carousel slots. OnChange records the unit's current
 * local position and looks up the target position, scale, unit alpha and shadow alpha for the
 * requested slot. MoveAnimation then eases toward those targets over 0.3 seconds from Update. When
 * a move ends, the targets become the new start values, and the optional completion callback runs
 * once. Awake takes the starting scale and alphas of the centre slot for the Fire unit and those
 * of a side slot for every other unit.
 */
using UnityEngine;

public class SelectFirstUnitController : MonoBehaviour
{
	/** 表示部分 */
	public GameObject unitObj;
	private tk2dSprite unitSprite;
	public GameObject shadowObj;
	private tk2dSprite shadowSprite;

	/// <summary>
	/// These values double as indexes into the per-slot tables below: Left is 0, Center is 1 and
	/// Right is 2.
	/// </summary>
	public enum Dir
	{
		Left = 0,
		Center,
		Right
	}

	/** 属性 */
	public GameUtility.Attr attr;
	public GameUtility.Attr Attr {
		get { return attr; }
	}

	/** 左右の移動 */
	private Vector3[] endPosition = new Vector3[] {
		new Vector3(-216f, 95f, -1f),
		new Vector3(0f, -40f, -3f),
		new Vector3(216f, 95f, -1f)
,
	};

	/** 状態 */
	private Vector3 startPos;
	private Vector3 endPos;
	private float[] scales = new float[] { 0.7f, 1f, 0.7f, };
	private float startScale;
	private float endScale;
	private float[] alphas = new float[]{ 0f, 1f, 0f, };
	private float startAlpha;
	private float endAlpha;
	/// <summary>
	/// Shadow alpha is the inverse of the unit alpha, so side units show only their shadow and the
	/// centre unit shows only its sprite.
	/// </summary>
	private float[] shadowAlphas = new float[]{ 1f, 0f, 1f, };
	private float startShadowAlpha;
	private float endShadowAlpha;

	/** フラグ */
	private bool isShowAnimation;
	private bool isMoveAniamtion;

	/** アニメーション用変数 */
	private float animationTimer;
	private float moveAnimationTime = 0.3f;
	private float showAnimationTime = 0.2f;
	private System.Action changeEnd;

	// Use this for initialization
	void Awake()
	{
		unitSprite = unitObj.GetComponent<tk2dSprite>();
		shadowSprite = shadowObj.GetComponent<tk2dSprite>();

		if (Attr == GameUtility.Attr.Fire) {
			startScale = 1f;
			startAlpha = 1f;
			startShadowAlpha = 0f;
		} else {
			startScale = 0.7f;
			startAlpha = 0f;
			startShadowAlpha = 1f;
		}
	}
	void Start() {
	}
	
	// Update is called once per frame
	void Update() {
		float dt = Time.deltaTime;
		MoveAnimation(dt);
		ShowAnimation(dt);
	}

	/**********************************************************
	 * MoveAnimation
	 * Private Function
	 **********************************************************/
	private void MoveAnimation(float deltaTime)
	{
		if (!isMoveAniamtion) {
			return;
		}

		animationTimer += deltaTime;
		if (animationTimer < moveAnimationTime) {
			// SmoothStep eases in and out. Halfway through, at 0.15 of 0.3 seconds, t is still
			// 0.5, so position, scale and alphas are at their midpoints.
			float t = Mathf.SmoothStep(0, 1f, (animationTimer / moveAnimationTime));
			Vector3 pos = Vector3.Lerp(startPos, endPos, t);
			float scale = Mathf.Lerp(startScale, endScale, t);
			float alpha = Mathf.Lerp(startAlpha, endAlpha, t);
			float shadowAlpha = Mathf.Lerp(startShadowAlpha, endShadowAlpha, t);

			unitSprite.color = new Color(1f, 1f, 1f, alpha);
			shadowSprite.color = new Color(1f, 1f, 1f, shadowAlpha);
			gameObject.transform.localScale = Vector3.one * scale;
			gameObject.transform.localPosition = pos;
		} else {
			unitSprite.color = new Color(1f, 1f, 1f, endAlpha);
			shadowSprite.color = new Color(1f, 1f, 1f, endShadowAlpha);
			gameObject.transform.localScale = Vector3.one * endScale;
			gameObject.transform.localPosition = endPos;
			// Carrying the end values into the start fields lets the next OnChange interpolate
			// from where this move stopped.
			startScale = endScale;
			startAlpha = endAlpha;
			startShadowAlpha = endShadowAlpha;
			animationTimer = 0f;
			isMoveAniamtion = false;
			if (changeEnd != null) {
				// The callback is cleared after it runs, so a later move without a callback cannot
				// repeat it.
				changeEnd();
				changeEnd = null;
			}
		}
	}

	/**********************************************************
	 * ShowAnimation
	 * Private Function
	 **********************************************************/
	private void ShowAnimation(float deltaTime)
	{
		if (!isShowAnimation) {
			return;
		}
	}

	/**********************************************************
	 * Public Function
	 **********************************************************/
	public void Show()
	{
	}

	public void OnChange(Dir dir, System.Action _whenEnd)
	{
		changeEnd = _whenEnd;

		// The start position is read from the transform, so a move always begins from wherever the
		// unit is now.
		startPos = gameObject.transform.localPosition;
		endPos = endPosition[(int)dir];
		endScale = scales[(int)dir];
		endAlpha = alphas[(int)dir];
		endShadowAlpha = shadowAlphas[(int)dir];
		animationTimer = 0f;
		isMoveAniamtion = true;

	}
}
