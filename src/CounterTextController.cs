/*
 * Animates a counter graphic in and out over animationTime seconds. Show fades every child
 * tk2dCustomSprite in while CircleObj turns from -180 to 0 degrees and Anchor rises moveLength
 * units into place. Hide fades it out while the circle turns on to 180 and Anchor keeps rising.
 * After the hide ends, the object is passed to GameFactory.DestroyGameText. Update steps both
 * animations each frame.
 */
using UnityEngine;

/**
 * カウンター表示用コントローラー
 */
public class CounterTextController : GameTextController
{
	public GameObject Anchor;
	public GameObject CircleObj;
	private tk2dCustomSprite[] sprites;
	
	//	表示／非表示制御用
	private	bool	isShowAnimation;
	private bool	isHideAnimation;
	private float	animationTimer;
	private readonly float animationTime = 0.2f;
    private float moveLength = 50.0f;

	public float AnimationTime { get { return animationTime; } }

	void Awake()
	{
		sprites = gameObject.GetComponentsInChildren<tk2dCustomSprite>();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	void Update()
	{
		float	deltaTime = Time.deltaTime;

		// Both animations share animationTimer, and Show and Hide each reset it. If both flags are
		// set, one frame advances the timer twice.
		ShowAnimation(deltaTime);
		HideAnimation(deltaTime);
	}

	public void ShowAnimation(float deltaTime)
	{
		if(!isShowAnimation)	return;
		
		animationTimer += deltaTime;
		if(animationTimer < animationTime)
		{
			//	表示アニメーション
			float	factor = Mathf.Sin(Mathf.PI * 0.5f * animationTimer / animationTime);
			SetColor(new Color(1f, 1f, 1f, factor));

			CircleObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(-180, 0, factor)));
			// For example, at animationTimer 0.1 the factor is sin(π/4) ≈ 0.71, putting Anchor at
			// y ≈ -14.6.
			Anchor.transform.localPosition = new Vector3(0f, -moveLength + (moveLength * factor), 0);
		}else
		{
			SetColor(new Color(1f, 1f, 1f, 1f));
			CircleObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
			Anchor.transform.localPosition = Vector3.zero;
			isShowAnimation = false;
		}
	}

	public void HideAnimation(float deltaTime)
	{
		if(!isHideAnimation)	return;
		
		animationTimer += deltaTime;
		if(animationTimer < animationTime)
		{
			//	非表示アニメーション
			float	factor = Mathf.Sin(Mathf.PI * 0.5f * animationTimer / animationTime);
			SetColor(new Color(1f, 1f, 1f, Mathf.Lerp(1f, 0f, factor)));
			
			CircleObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(0, 180, factor)));
			Anchor.transform.localPosition = new Vector3(0f, moveLength * factor, 0);
		}else
		{
			SetColor(new Color(1f, 1f, 1f, 0f));
			Anchor.transform.localPosition = new Vector3(0f, moveLength, 0);
			isHideAnimation = false;
			
			GameFactory.Instance.DestroyGameText(gameObject);
		}
	}
	
	public override void Build(int prm)
	{
	}

	private void SetColor(Color color)
	{
		foreach(var obj in sprites)
		{
			obj.color = color;
		}
	}

	public void Show()
	{
		// The circle gets its starting angle at once, before the first ShowAnimation step runs.
		CircleObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -180));
		animationTimer = 0f;
		isShowAnimation = true;
	}

	public void Hide()
	{
		animationTimer = 0f;
		isHideAnimation = true;
	}
}
