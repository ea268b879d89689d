/*
 * Slides UI rows, or a single box, sideways between a shown position and a point moveLength to the
 * right, fading row sprites and texts as they move, then calls the caller's handler. Show and Hide
 * set one of two flags. Each frame Update polls the box or the queued rows and advances them. Once
 * nothing is playing, ShowCallBack or HideCallBack snaps everything to its end pose, clears the
 * flag and the queue, and invokes the stored handler. The index overloads stagger up to
 * animationLineNum rows from SetCell; the plain overloads move only the box built in Awake.
 * Starting the opposite direction mid-animation reverses what is already moving instead of
 * restarting it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UISlideAnimController : MonoBehaviour
{
	/// <summary>
	/// Horizontal offset from a row's shown position to its hidden one. Zero means Awake replaces
	/// it with the x of GameManager.Instance.GetScreen().
	/// </summary>
	public float moveLength = 0;

	/// <summary>
	/// Most rows one indexed Show or Hide will animate; rows outside that range are only snapped by
	/// ShowCallBack or HideCallBack.
	/// </summary>
	public int animationLineNum = 5;
	
	/// <summary>
	/// Total spread of start delays, divided evenly among the rows animated by one call.
	/// </summary>
	private float delayTime = 0.1f;

	public delegate void UISlideAnimHandler();
	private UISlideAnimHandler showedCallBack, hidedCallBack;

	/// <summary>
	/// After any public call at most one of these is true, because each entry point clears the
	/// other before continuing.
	/// </summary>
	private bool isShowAnimation, isHideAnimation;

	/// <summary>
	/// containers holds every row from SetCell in order; animationQue holds only the rows started
	/// by the current indexed call, and Update checks and advances just those.
	/// </summary>
	private ArrayList containers = new ArrayList();
	private Queue<Container> animationQue = new Queue<Container>();

	public GameObject boxObject;
	/// <summary>
	/// Null when boxObject is unset; Update then works from animationQue instead.
	/// </summary>
	private Box box;

	private static readonly string TAG = "UISlideAnimController";

	public bool Playing
	{
		get {
			return isShowAnimation || isHideAnimation;
		}
	}

	/// <summary>
	/// moveLength must be settled here, before Box or any Container is built, since each computes
	/// its hidden position from it at construction.
	/// </summary>
	private void Awake()
	{
		if (Mathf.Approximately(moveLength, 0)) {
			moveLength = GameManager.Instance.GetScreen().x;
		}

		if (boxObject != null) {
			box = new Box(boxObject, moveLength);
		}
	}

	private void Update()
	{
		if (!(isShowAnimation || isHideAnimation)) return;
		
		float deltaTime = Time.deltaTime;

		// Completion is checked before advancing, so the callback fires on the frame after the
		// last step, not the same one.
		bool finish = true;
		if (box != null) {
			if (box.Playing) {
				finish = false;
			}
		} else {
			foreach (Container container in animationQue) {
				if (container.Playing) {
					finish = false;
				}
			}
		}
		// Both flags false was handled above, so finishing means exactly one direction is active.
		if (finish) {
			if (isShowAnimation) {
				ShowCallBack();
			} else {
				HideCallBack();
			}
			return;
		}
		
		if (boxObject != null) {
			box.Update(deltaTime);
		} else {
			foreach (Container container in animationQue) {
				container.Update(deltaTime);
			}
		}
	}
	
	/// <summary>
	/// Re-entry while showing only swaps the handler; if that call is non-animated, ShowCallBack
	/// finishes at once. A hide in progress is reversed from its current point.
	/// </summary>
	public void Show(bool animated, UISlideAnimHandler m)
	{
		// Set before any early return, so the most recent caller's handler is the one invoked.
		showedCallBack = m;
		if (isShowAnimation) {
			if (animated == false) {
				ShowCallBack();
			}
			return;
		} else {
			isShowAnimation = true;
		}

		if (isHideAnimation) {
			isHideAnimation = false;
			if (box != null) {
				box.Show(animated);
			}
			if (animated == false) {
				ShowCallBack();
			}
		} else {
			if (animated == true) {
				if (box != null) {
					box.Show(true);
				}
			} else {
				ShowCallBack();
			}
		}
	}

	/// <summary>
	/// Same flow as Show(bool), but it works on the rows in animationQue and leaves the box alone.
	/// </summary>
	public void Show(int index, bool animated, UISlideAnimHandler m)
	{
		showedCallBack = m;
		if (isShowAnimation) {
			if (animated == false) {
				ShowCallBack();
			}
			return;
		} else {
			isShowAnimation = true;
		}
		
		if (isHideAnimation) {
			isHideAnimation = false;
			foreach (Container container in animationQue) {
				container.Show(animated);
			}
			if (animated == false) {
				ShowCallBack();
			}
		} else {
			// count is the smaller of animationLineNum and the rows from index onward: 12 rows,
			// index 10 and animationLineNum 5 give count 2, so rows 10 and 11 animate.
			int count = (animationLineNum > (containers.Count - index)) ? (containers.Count - index) : animationLineNum;
			int k = 0;
			for (int i = index; i < index + count; ++i, ++k) {
				Container container = (Container)containers[i];
				animationQue.Enqueue(container);
				if (animated) {
					// Staggered start: with count 5 and delayTime 0.1, row k waits k*0.02 s, so
					// the last row starts 0.08 s after the first.
					container.WaitTime = k * (delayTime / count);
					container.Show(true);
				} else {
					container.Show(false);
				}
			}
			// Rows are already placed by Show(false); ShowCallBack also snaps the rows outside the
			// range and empties the queue.
			if (animated == false) {
				ShowCallBack();
			}
		}
	}

	/// <summary>
	/// Mirrors Show(bool); the defaults make Hide() an immediate hide with no handler.
	/// </summary>
	public void Hide(bool animated = false, UISlideAnimHandler m = null)
	{
		hidedCallBack = m;
		if (isHideAnimation) {
			if (animated == false) {
				HideCallBack();
			}
			return;
		} else {
			isHideAnimation = true;
		}

		if (isShowAnimation) {
			isShowAnimation = false;
			if (box != null) {
				box.Hide(animated);
			}
			if (animated == false) {
				HideCallBack();
			}
		} else {
			if (animated == true) {
				if (box != null) {
					box.Hide(true);
				}
			} else {
				HideCallBack();
			}
		}
	}

	/// <summary>
	/// Mirrors Show(int, ...) in the hide direction, with the same count and stagger.
	/// </summary>
	public void Hide(int index, bool animated = false, UISlideAnimHandler m = null)
	{
		hidedCallBack = m;
		if (isHideAnimation) {
			if (animated == false) {
				HideCallBack();
			}
			return;
		} else {
			isHideAnimation = true;
		}
		
		if (isShowAnimation) {
			isShowAnimation = false;
			foreach (Container container in animationQue) {
				container.Hide(animated);
			}
			if (animated == false) {
				HideCallBack();
			}
		} else {
			int count = (animationLineNum > (containers.Count - index)) ? (containers.Count - index) : animationLineNum;
			int k = 0;
			for (int i = index; i < index + count; ++i, ++k) {
				Container container = (Container)containers[i];
				animationQue.Enqueue(container);
				if (animated) {
					container.WaitTime = k * (delayTime / count);
					container.Hide(true);
				} else {
					container.Hide(false);
				}
			}
			if (animated == false) {
				HideCallBack();
			}
		}
	}

	/// <summary>
	/// Shared end step for every show path. It snaps the box and every row, not only the animated
	/// ones, to full alpha at the shown pose. The flag is cleared before the handler runs, so a
	/// Show or Hide issued from the handler is not treated as re-entry.
	/// </summary>
	private void ShowCallBack()
	{
		animationQue.Clear();
		if (box != null) {
			box.Show(false);
		}
		foreach (Container container in containers) {
			container.Show(false);
		}
		isShowAnimation = false;
		if (showedCallBack != null) {
			showedCallBack();
		}
	}

	/// <summary>
	/// Hide counterpart of ShowCallBack: it leaves every row at alpha 0 in the hidden pose.
	/// </summary>
	private void HideCallBack()
	{
		animationQue.Clear();
		if (box != null) {
			box.Hide(false);
		}
		foreach (Container container in containers) {
			container.Hide(false);
		}
		isHideAnimation = false;
		if (hidedCallBack != null) {
			hidedCallBack();
		}
	}

	/// <summary>
	/// Scales each row's sprites relative to their captured alpha; texts get the value directly.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		foreach (Container container in containers) {
			container.SetAlpha(alpha);
		}
	}

	/// <summary>
	/// Sets the rows, each taken at the position it shows at; the row Show and Hide index them.
	/// </summary>
	public void SetCell<T>(T cells) where T : IEnumerable
	{
		// Each new Container records its object's current sprite alphas as the full-alpha
		// baseline. Any item that is not a GameObject fails the cast in this foreach.
		containers.Clear();
		foreach (GameObject obj in cells) {
			containers.Add(new Container(obj, moveLength));
		}
	}
	
	/// <summary>
	/// Slides one object between its captured position and a point moveLength to its right over
	/// animationTime, without fading.
	/// </summary>
	private class Box
	{
		private GameObject obj;
		private Vector3 showPos, hidePos;
		private float length;
		
		private float animationTimer = 0;
		/// <summary>
		/// 0 idle, 1 showing, 2 hiding; Update runs only the step that matches.
		/// </summary>
		private int isAnimation = 0;
		private float animationTime = 0.3f;

		public Box(GameObject obj, float moveLength)
		{
			this.obj = obj;

			this.showPos = obj.transform.localPosition;
			this.hidePos =  new Vector3(this.showPos.x + moveLength, this.showPos.y, this.showPos.z);

			// A full timer makes the first animated Show or Hide start at zero elapsed, because
			// both set the timer to animationTime minus timer.
			this.animationTimer = this.animationTime;
		}

		public bool Playing
		{
			get {
				return isAnimation > 0;
			}
		}
		
		public void Update(float deltaTime)
		{
			ShowAnimation(deltaTime);
			HideAnimation(deltaTime);
		}

		private void ShowAnimation(float deltaTime)
		{
			if (isAnimation != 1) { return; }
			
			animationTimer += deltaTime;
			if (animationTimer < animationTime) {
				// Sine ease-out: 90*t/T degrees, converted to radians, climbs from 0 to 1 and
				// slows near the end; at t = 0.15 of 0.3 the rate is sin(45°) ≈ 0.707.
				float animationRate = Mathf.Sin(90 * animationTimer / animationTime * Mathf.PI / 180);
				obj.transform.localPosition = Vector3.Lerp(hidePos, showPos, animationRate);
			} else {
				obj.transform.localPosition = showPos;
				// Leaving the timer full makes a later reversal start at zero elapsed.
				animationTimer = animationTime;
				isAnimation = 0;
			}
		}
		
		private void HideAnimation(float deltaTime)
		{
			if (isAnimation != 2) { return; }

			animationTimer += deltaTime;
			if (animationTimer < animationTime) {
				float animationRate = Mathf.Sin(90 * animationTimer / animationTime * Mathf.PI / 180);
				obj.transform.localPosition = Vector3.Lerp(showPos, hidePos, animationRate);
			} else {
				obj.transform.localPosition = hidePos;
				animationTimer = animationTime;
				isAnimation = 0;
			}
		}
		
		public void Show(bool animated)
		{
			if (animated) {
				// A reversal mirrors the elapsed time: a hide interrupted at 0.1 of 0.3 s starts
				// the show at 0.2.
				animationTimer = animationTime - animationTimer;
				isAnimation = 1;
			} else {
				obj.transform.localPosition = showPos;
				isAnimation = 0;
			}
		}

		public void Hide(bool animated)
		{
			if (animated) {
				animationTimer = animationTime - animationTimer;
				isAnimation = 2;
			} else {
				obj.transform.localPosition = hidePos;
				isAnimation = 0;
			}
		}
	}
	
	/// <summary>
	/// Like Box, but it also fades its child sprites and texts and can wait before moving.
	/// </summary>
	private class Container
	{
		private GameObject obj;
		private Vector3 showPos, hidePos;
		private float length;
		private tk2dBaseSprite[] sprites;
		/// <summary>
		/// Each sprite's alpha at construction; SetAlpha multiplies by these, so partly transparent
		/// sprites keep their relative opacity.
		/// </summary>
		private float[] spritesAlpha;
		private tk2dTextMesh[] texts;
		
		private float animationTimer = 0;
		private int isAnimation = 0;
		private float waitTime = 0;
		private float animationTime = 0.3f;
		private readonly float maxAlpha = 1f;
		
		public Container(GameObject obj, float moveLength)
		{
			this.obj = obj;
			
			this.showPos = obj.transform.localPosition;
			this.hidePos =  new Vector3(this.showPos.x + moveLength, this.showPos.y, this.showPos.z);
			
			sprites = obj.GetComponentsInChildren<tk2dBaseSprite>();
			UpdateSpritesAlpha();
			texts = obj.GetComponentsInChildren<tk2dTextMesh>();
			
			this.animationTimer = this.animationTime;
		}

		public bool Playing
		{
			get {
				// Waiting counts as playing, so Update does not finish the run during a stagger.
				return isAnimation > 0 || waitTime > 0;
			}
		}

		public float WaitTime
		{
			get {
				return waitTime;
			}
			set {
				waitTime = value;
				// Clamped so the per-frame subtraction settles at 0 and the waitTime > 0 tests
				// stop blocking.
				if (waitTime < 0) {
					waitTime = 0;
				}
			}
		}
		
		public void Update(float deltaTime)
		{
			// The wait counts down first, so on the frame it reaches zero the motion step already
			// runs with the full deltaTime.
			WaitTime -= deltaTime;
			ShowAnimation(deltaTime);
			HideAnimation(deltaTime);
		}
		
		private void ShowAnimation(float deltaTime)
		{
			if (isAnimation != 1 || waitTime > 0) { return; }
			
			animationTimer += deltaTime;
			if (animationTimer < animationTime) {
				float animationRate = Mathf.Sin(90 * animationTimer / animationTime * Mathf.PI / 180);
				obj.transform.localPosition = Vector3.Lerp(hidePos, showPos, animationRate);
				// Alpha follows the eased rate through SmoothStep, which is gentler at both ends
				// than the position.
				SetAlpha(Mathf.SmoothStep(0, maxAlpha, animationRate));
			} else {
				obj.transform.localPosition = showPos;
				SetAlpha(1);
				animationTimer = animationTime;
				isAnimation = 0;
			}
		}
		
		private void HideAnimation(float deltaTime)
		{
			if (isAnimation != 2 || waitTime > 0) { return; }
			
			animationTimer += deltaTime;
			if (animationTimer < animationTime) {
				float animationRate = Mathf.Sin(90 * animationTimer / animationTime * Mathf.PI / 180);
				obj.transform.localPosition = Vector3.Lerp(showPos, hidePos, animationRate);
				SetAlpha(Mathf.SmoothStep(maxAlpha, 0, animationRate));
			} else {
				obj.transform.localPosition = hidePos;
				SetAlpha(0);
				animationTimer = animationTime;
				isAnimation = 0;
			}
		}
		
		public void Show(bool animated)
		{
			if (animated) {
				animationTimer = animationTime - animationTimer;
				isAnimation = 1;
			} else {
				SetAlpha(1);
				obj.transform.localPosition = showPos;
				isAnimation = 0;
			}
		}
		
		public void Hide(bool animated)
		{
			if (animated) {
				animationTimer = animationTime - animationTimer;
				isAnimation = 2;
			} else {
				SetAlpha(0);
				obj.transform.localPosition = hidePos;
				isAnimation = 0;
			}
		}

		/// <summary>
		/// Sprites keep their baseline ratios; texts are set absolutely and then committed so the
		/// colour change is applied.
		/// </summary>
		public void SetAlpha(float alpha)
		{
			for (int i = 0; i < sprites.Length; i++) {
				tk2dBaseSprite sprite = sprites[i];
				float a = spritesAlpha[i];
				Color color = sprite.color;
				sprite.color = new Color(color.r, color.g, color.b, a * alpha);
			}

			foreach (tk2dTextMesh text in texts) {
				Color color = text.color;
				text.color = new Color(color.r, color.g, color.b, alpha);
				text.Commit();
			}
		}
		
		private void UpdateSpritesAlpha()
		{
			spritesAlpha = new float[sprites.Length];
			for (int i = 0; i < sprites.Length; i++) {
				spritesAlpha[i] = sprites[i].color.a;
			}
		}
	}
}
