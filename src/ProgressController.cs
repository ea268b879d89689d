/*
 * Drives a numeric gauge made of tk2d sprites: a sliced bar whose width follows a value against a
 * maximum, optional "val/max" text, and an optional flashing overlay. Initialize sets the maximum
 * and fills the gauge. After that, SetVal either jumps to a new value or starts a timed animation
 * that Update advances each frame, moving the text linearly and the bar with an ease-out. Blinking
 * is worked out again every frame from the shown value and the threshold, and BlinkAnimation
 * pulses the overlay's alpha while it is on.
 */
using UnityEngine;

public class ProgressController : MonoBehaviour {

	private static string TAG = "ProgressController";

	public GameObject progressBarObject;

	private tk2dSlicedSprite progressBar;

	public GameObject textObject;

	private tk2dTextMesh textMesh;

	public float animationMaxTime = 1f;

	private float animationTimer;

	public bool showMaxVal = true;

	private tk2dBaseSprite[] sprites;

	public GameObject flashBarObject;

	private tk2dSlicedSprite flashBar;

	public float blinkAnimationSpeed = 6f;

	private bool isBlinkAnimation;

	public GameObject frameObject;

	private tk2dSlicedSprite frame;

	public GameObject barObject;

	private tk2dSlicedSprite bar;

	private int maxVal;

	private int val;

	private float showVal;

	private int startVal;

	private Vector2 currentDimensions;

	private bool isAnimation;

	private float maxD;

	private int amount;

	private float blinkRate;

	private bool isBarAnimBlink;

	private void Awake() {
		if(this.progressBarObject != null) {
			this.progressBar = this.progressBarObject.GetComponent<tk2dSlicedSprite>();
			// The scene width of the bar is stored here as its full size, and SetProgressBar
			// scales every later width from it.
			this.currentDimensions = this.progressBar.dimensions;
		}
		// Update divides by this value, which cancels the factor 2 in the text formula so that the
		// text moves linearly.
		this.maxD = 2f;
		if(this.textObject != null) {
			this.textMesh = this.textObject.GetComponent<tk2dTextMesh>();
		}
		if(this.flashBarObject != null) {
			this.flashBar = this.flashBarObject.GetComponent<tk2dSlicedSprite>();
		}
		if(this.frameObject != null) {
			this.frame = this.frameObject.GetComponent<tk2dSlicedSprite>();
		}
		if(this.barObject != null) {
			this.bar = this.barObject.GetComponent<tk2dSlicedSprite>();
		}
		// The sprite list is collected once, so SetAlpha fades only the sprites present at Awake.
		this.sprites = base.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
	}

	private void Start() {
	}

	private void Update() {
		float deltaTime = Time.deltaTime;
		// The blink is cleared every frame and turned back on only while one of the conditions
		// below still holds.
		this.OffBlink();
		// The first branch blinks during an animation started by SetValWithBlink. Otherwise the
		// gauge blinks when the threshold is nonzero and the shown fraction is below it but not
		// empty. For example, with blinkRate 0.25, showing 20 of 100 blinks, while showing 0 of
		// 100 does not.
		if(this.isBarAnimBlink && this.isAnimation) {
			this.OnBlink();
		}
		else if(!Mathf.Approximately(this.blinkRate, 0f) && this.showVal / (float)this.maxVal < this.blinkRate && !Mathf.Approximately(this.showVal, 0f)) {
			this.OnBlink();
		}
		this.BlinkAnimation(deltaTime);
		if(!this.isAnimation) {
			return;
		}
		this.animationTimer += deltaTime;
		if(this.animationTimer < this.animationMaxTime) {
			// The pi terms cancel and maxD is 2, so num2 equals amount * timer / animationMaxTime.
			// For example, going from 100 to 40 over 1 s, the text reads 100 - 60 * 0.5 = 70 at
			// 0.5 s.
			float num = 3.14159274f * this.animationTimer / this.animationMaxTime;
			float num2 = (float)this.amount * (2f * num / 3.14159274f) / this.maxD;
			this.showVal = (float)this.startVal - num2;
			this.SetText((int)this.showVal);
			// The bar eases out along sin(0..90°). In the same example at 0.5 s, t = sin 45° ≈
			// 0.707, so the bar is drawn at 100 - 60 * 0.707 ≈ 57.
			float t = Mathf.Sin(90f * this.animationTimer / this.animationMaxTime * 0.0174532924f);
			float num3 = Mathf.Lerp((float)this.startVal, (float)this.val, t);
			this.SetProgressBar((int)num3);
		}
		else {
			// The last frame inside the timer stops short of the target, so the text and bar snap
			// to the exact value here and the blink-during-animation mode ends.
			this.showVal = (float)this.val;
			this.SetText(this.val);
			this.SetProgressBar(this.val);
			this.isBarAnimBlink = false;
			this.isAnimation = false;
		}
	}

	private void BlinkAnimation(float time) {
		if(!this.isBlinkAnimation || this.flashBar == null) {
			return;
		}
		// Alpha runs between 0 and 1 with a period of pi / blinkAnimationSpeed seconds, about 0.52
		// s at the default 6.
		this.flashBar.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(Time.time * this.blinkAnimationSpeed)));
	}

	public void Initialize(int maxVal) {
		this.maxVal = maxVal;
		this.val = maxVal;
		this.showVal = (float)this.val;
		if(this.progressBar != null) {
			// A width of 0 means the gauge is full; the bar widens as the value falls.
			this.progressBar.dimensions = new Vector2(0f, this.currentDimensions.y);
		}
		this.SetText((int)this.showVal);
		this.SetAlpha(1f);
		this.OffBlink();
	}

	public void Initialize(int max, float blinkRate) {
		this.blinkRate = blinkRate;
		this.Initialize(max);
	}

	public void SetBarColor(Color color) {
		if(this.bar != null) {
			this.bar.color = color;
		}
	}

	public void SetFrameTexure(string name) {
		if(this.frame != null) {
			this.frame.spriteId = this.frame.GetSpriteIdByName(name);
		}
	}

	public void SetValWithBlink(int val) {
		// When the value is unchanged, the method returns before the flag is set, so no blink
		// starts.
		if(this.val == val) {
			return;
		}
		this.isBarAnimBlink = true;
		this.SetVal(val, true);
	}

	public void SetVal(int val, bool animated) {
		if(this.val == val) {
			return;
		}
		if(animated) {
			this.startVal = this.val;
			this.showVal = (float)this.val;
			// amount is the old value minus the new one, so it is positive for a decrease; Update
			// subtracts it over time.
			this.amount = this.val - val;
			this.val = val;
			this.animationTimer = 0f;
			this.isAnimation = true;
		}
		else {
			this.val = val;
			this.showVal = (float)val;
			this.SetProgressBar(val);
			this.SetText(val);
		}
	}

	private void SetProgressBar(int val) {
		if(this.progressBar == null) {
			return;
		}
		// The width is the depleted share of the full width. For example, with width 200, max 100
		// and value 25, the width is 200 - 50 = 150.
		this.progressBar.dimensions = new Vector2(this.currentDimensions.x - this.currentDimensions.x * (float)val / (float)this.maxVal, this.currentDimensions.y);
	}

	private void SetText(int val) {
		if(this.textMesh == null) {
			return;
		}
		string text = (!this.showMaxVal) ? val.ToString() : (string.Empty + val + "/" + this.maxVal);
		this.textMesh.text = text;
		this.textMesh.Commit();
	}

	public void SetAlpha(float alpha) {
		foreach(tk2dBaseSprite tk2dBaseSprite in this.sprites) {
			Color color = tk2dBaseSprite.color;
			tk2dBaseSprite.color = new Color(color.r, color.g, color.b, alpha);
		}
		if(this.textMesh != null) {
			// Unlike the sprites, the text's RGB is reset to white here.
			this.textMesh.color = new Color(1f, 1f, 1f, alpha);
			this.textMesh.Commit();
		}
	}

	private void OnBlink() {
		if(this.flashBarObject == null) {
			return;
		}
		this.isBlinkAnimation = true;
	}

	private void OffBlink() {
		if(this.flashBarObject == null) {
			return;
		}
		if(!Mathf.Approximately(this.flashBar.color.a, 0f)) {
			this.flashBar.color = new Color(1f, 1f, 1f, 0f);
		}
		this.isBlinkAnimation = false;
	}
}
