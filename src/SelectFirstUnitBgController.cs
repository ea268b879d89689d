/*
 * Drives one background panel of the starter-unit picker: a tinted background sprite and a clipped
 * character sprite that open and close horizontally about their centre. Show picks the character
 * sprite and colours for an attribute, then either snaps the panel open or starts a timed open.
 * Hide starts a timed close. Update steps both animations, and they share one timer that is reset
 * when each starts and when each ends. The centre panel colours each background corner separately
 * and opens to full width, while side panels use one flat colour and a narrower window.
 */
using UnityEngine;

public class SelectFirstUnitBgController : MonoBehaviour
{
	/** 背景 */
	public GameObject bgObj;
	private tk2dCustomSprite bgSprite;

	/** キャラクター */
	public GameObject unitObj;
	private tk2dClippedSprite unitSprite;

	/** Show States Function */
	private bool isShowAnimation;
	/** Hide States Function */
	private bool isHideAnimation;

	/** アニメーション用変数 */
	private float animationTimer;
	private float animationTime = 0.2f;
	private float unitScale = 1f;

	/** デフォルト属性 */
	public GameUtility.Attr defaultAttr;

	/** 中央フラグ */
	public bool isCenter;

	void Awake() {
		bgSprite = bgObj.GetComponent<tk2dCustomSprite>();
		unitSprite = unitObj.GetComponent<tk2dClippedSprite>();
		// Width fraction of the character clip when fully open, so side panels show only the
		// middle 67% of the sprite.
		unitScale = isCenter ? 1f : 0.67f;
	}
	void Start() {
		Show(defaultAttr, false);
	}
	
	// Update is called once per frame
	void Update() {
		float dt = Time.deltaTime;
		ShowAnimation(dt);
		HideAnimation(dt);
	}

	/**********************************************************
	 * ShowAnimation
	 **********************************************************/
	private void ShowAnimation(float deltaTime)
	{
		if (!isShowAnimation) {
			return;
		}

		animationTimer += deltaTime;
		if (animationTimer < animationTime) {
			// t runs from 0 to 1 over animationTime, and the clip window keeps its width pos
			// centred: with unitScale 0.67 at timer 0.1 of 0.2, t is 0.5, pos is 0.335 and the
			// rect starts at x 0.3325.
			float t = (animationTimer / animationTime);
			float scale = Mathf.Lerp(0f, 1f, t);
			float pos = Mathf.Lerp(0f, unitScale, t);
			bgSprite.scale = new Vector3(scale, 1f, 1f);
			unitSprite.ClipRect = new Rect((1f-pos)/2f, 0f, pos, 1f);
		} else {
			// The last frame snaps to the exact open values, so a long frame cannot leave the
			// panel partly open.
			bgSprite.scale = Vector3.one;
			unitSprite.ClipRect = new Rect((1f-unitScale)/2f, 0f, unitScale, 1f);
			animationTimer = 0f;
			isShowAnimation = false;
		}
	}

	/**********************************************************
	 * HideAnimation
	 **********************************************************/
	private void HideAnimation(float deltaTime)
	{
		if (!isHideAnimation) {
			return;
		}
		
		animationTimer += deltaTime;
		if (animationTimer < animationTime) {
			float t = (animationTimer / animationTime);
			float scale = Mathf.Lerp(1f, 0f, t);
			float pos = Mathf.Lerp(unitScale, 0f, t);
			bgSprite.scale = new Vector3(scale, 1f, 1f);
			unitSprite.ClipRect = new Rect((1f-pos)/2f, 0f, pos, 1f);
		} else {
			// Ends fully collapsed, with zero background width and a zero-width clip window.
			bgSprite.scale = new Vector3(0f, 1f, 1f);
			unitSprite.ClipRect = new Rect(0f, 0f, 0f, 1f);
			animationTimer = 0f;
			isHideAnimation = false;
		}
	}

	/**********************************************************
	 * Public Function
	 **********************************************************/
	public void Show(GameUtility.Attr attr, bool animated)
	{
		string[] spriteNames = new string[]{
			"mselect_chara_l01",
			"mselect_chara_l02",
			"mselect_chara_l03"
		};
		// The attribute's integer value indexes the name table, so it must be 0, 1 or 2.
		string unitSpriteName = spriteNames[(int)attr];
		unitSprite.spriteId = unitSprite.GetSpriteIdByName(unitSpriteName);

		// 色
		if (isCenter) {
			Color[,] bgColors = new Color[,]{
				{
					new Color(255f/255f, 61f/255f, 0f/255f, 255f/255f),
					new Color(255f/255f, 61f/255f, 0f/255f, 255f/255f),
					new Color(255f/255f, 238f/255f, 204f/255f, 255f/255f),
					new Color(255f/255f, 238f/255f, 204f/255f, 255f/255f)
				},
				{
					new Color(0f/255f, 139f/255f, 216f/255f, 255f/255f),
					new Color(0f/255f, 139f/255f, 216f/255f, 255f/255f),
					new Color(245f/255f, 242f/255f, 216f/255f, 255f/255f),
					new Color(245f/255f, 242f/255f, 216f/255f, 255f/255f)
				},
				{
					new Color(41f/255f, 194f/255f, 66f/255f, 255f/255f),
					new Color(41f/255f, 194f/255f, 66f/255f, 255f/255f),
					new Color(247f/255f, 242f/255f, 216f/255f, 255f/255f),
					new Color(247f/255f, 242f/255f, 216f/255f, 255f/255f)
				}
			};

			// Each row holds four vertex colours for one attribute: the first two share one colour
			// and the last two share another. Commit pushes the changed vertex colours to the
			// mesh.
			for (int i = 0; i < 4; ++i) {
				bgSprite.quadVertexColors[i] = bgColors[(int)attr,i];
			}
			bgSprite.Commit();
			
			Color unitColor = new Color(255f/255f, 255f/255f, 255f/255f, 102f/255f);
			unitSprite.color = unitColor;
		} else {
			Color[] colors = new Color[]{
				new Color(204f/255f, 17f/255f, 0f/255f, 255f/255f),
				new Color(13f/255f, 87f/255f, 198f/255f, 255f/255f),
				new Color(0f/255f, 177f/255f, 12f/255f, 255f/255f),
			};

			bgSprite.color = colors[(int)attr];
			
			Color unitColor = new Color(0f/255f, 0f/255f, 0f/255f, 102f/255f);
			unitSprite.color = unitColor;
		}

		// アニメーションならスタート
		isHideAnimation = false;
		// Any close in progress was cancelled just above. An animated show restarts the shared
		// timer, and a plain show sets the open state at once.
		if (animated) {
			animationTimer = 0f;
			isShowAnimation = true;
		} else {
			bgSprite.scale = Vector3.one;
			unitSprite.ClipRect = new Rect((1f-unitScale)/2f, 0f, unitScale, 1f);
		}
	}

	public void Hide()
	{
		// Restarting the timer makes the close always run its full duration.
		animationTimer = 0f;
		isHideAnimation = true;
	}
}
