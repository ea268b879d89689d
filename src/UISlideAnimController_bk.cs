/*
 * Slides groups of UI objects sideways between shown and hidden positions with staggered starts,
 * then calls a handler. An indexed Show or Hide queues up to animationLineNum Containers. Each
 * frame Update lets only the head of the active queue count down its delay; once the delay passes,
 * it dequeues that Container and starts its slide, so rows begin one after another. All containers
 * then advance. When none is animating and the active queue is empty, ShowCallBack or HideCallBack
 * snaps every container, stops it and runs the stored handler. A Container moves its
 * ContainerUnits together and fades them only when it holds a single unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UISlideAnimController_bk : MonoBehaviour
{
	public float moveLength = 400f;

	public int animationLineNum = 5;

	private float animationTime = 0.1f;
	/// <summary>
	/// Delay each row waits after reaching the head of its queue, so rows start at least this far
	/// apart.
	/// </summary>
	private float delayTime = 0.05f;
	
	public delegate void UISlideAnimHandler();
	private UISlideAnimHandler showed, hided;

	private UISlideAnimHandler showedCallBack, hidedCallBack;

	private bool isShowAnimation, isHideAnimation;

	private ArrayList containers = new ArrayList();

	/// <summary>
	/// One queue per direction; starting one direction clears the other's unstarted rows.
	/// </summary>
	private Queue showAnimationQue = new Queue();
	private Queue hideAnimationQue = new Queue();

	private void Awake()
	{
		if (Mathf.Approximately(moveLength, 0)) {
			moveLength = GameManager.Instance.GetScreen().x;
		}
	}

	private void Update()
	{
		if (!(isShowAnimation || isHideAnimation)) return;
		
		float deltaTime = Time.deltaTime;

		// Only the head counts each frame, so the next row's delay starts only once this one is
		// dequeued.
		if (showAnimationQue.Count > 0) {
			Container container = (Container)showAnimationQue.Peek();
			if (container.StartAnimation(deltaTime)) {
				container = (Container)showAnimationQue.Dequeue();
				container.Show(true);
			}
		}
		
		if (hideAnimationQue.Count > 0) {
			Container container = (Container)hideAnimationQue.Peek();
			if (container.StartAnimation(deltaTime)) {
				container = (Container)hideAnimationQue.Dequeue();
				container.Hide(true);
			}
		}

		// Null entries are skipped here and in the scan below.
		for (int i = 0; i < containers.Count; i++) {
			Container container = (Container)containers[i];
			if (container != null) {
				container.Update(deltaTime);
			}
		}

		bool isAnimation = false;
		for (int i = 0; i < containers.Count; i++) {
			Container container = (Container)containers[i];
			if (container == null) {
				continue;
			}
			if (container.IsAnimation()) {
				isAnimation = true;
				break;
			}
		}

		// Requiring an empty queue stops the callback from firing in the gap between one row
		// finishing and the next being dequeued.
		if (!isAnimation) {
			if (isShowAnimation && showAnimationQue.Count < 1) {
				ShowCallBack();
			} else if (isHideAnimation && hideAnimationQue.Count < 1) {
				HideCallBack();
			}
		}
	}
	
	/// <summary>
	/// Re-entry while showing is ignored, new handler included. A running hide loses its unstarted
	/// rows, and rows already sliding keep going until their own Show(true) stops them.
	/// </summary>
	public void Show(int index, bool animated, UISlideAnimHandler m)
	{
		if (isShowAnimation) {
			return;
		}
		if (isHideAnimation) {
			hideAnimationQue.Clear();
			isHideAnimation = false;
		}

		showedCallBack = m;

		if (animated) {
			isShowAnimation = true;
			// With 7 containers, index 4 and animationLineNum 5, count is 3, so containers 4 to 6
			// are queued.
			int count = (animationLineNum > (containers.Count - index)) ? (containers.Count - index) : animationLineNum;
			for (int i = index; i < index + count; i++) {
				Container container = (Container)containers[i];
				container.SetDelayTime(delayTime);
				showAnimationQue.Enqueue(container);
			}
		} else {
			foreach (Container container in containers) {
				container.SetShow();
			}
			// Every container is already set; ShowCallBack also stops any slide still running and
			// calls the handler.
			ShowCallBack();
		}
	}

	/// <summary>
	/// Mirrors Show; a non-animated call goes straight to HideCallBack, which places every
	/// container.
	/// </summary>
	public void Hide(int index, bool animated, UISlideAnimHandler m)
	{
		if (isHideAnimation) {
			return;
		}
		if (isShowAnimation) {
			showAnimationQue.Clear();
			isShowAnimation = false;
		}

		hidedCallBack = m;
		
		if (animated) {
			isHideAnimation = true;

			int count = (animationLineNum > (containers.Count - index)) ? (containers.Count - index) : animationLineNum;
			for (int i = index; i < index + count; i++) {
				Container container = (Container)containers[i];
				container.SetDelayTime(delayTime);
				hideAnimationQue.Enqueue(container);
			}
		} else {
			HideCallBack();
		}
	}

	/// <summary>
	/// Snaps and stops all containers, not only the queued ones, before the handler.
	/// </summary>
	private void ShowCallBack()
	{
		foreach (Container container in containers) {
			container.SetShow();
			container.Stop();
		}
		isShowAnimation = false;
		if (showedCallBack != null) {
			showedCallBack();
		}
	}

	private void HideCallBack()
	{
		foreach (Container container in containers) {
			container.SetHide();
			container.Stop();
		}
		isHideAnimation = false;
		if (hidedCallBack != null) {
			hidedCallBack();
		}
	}

	public void SetAlpha(float alpha)
	{
		foreach (Container container in containers) {
			container.SetAlpha(alpha);
		}
	}
	
	private class Container
	{
		/// <summary>
		/// Alpha given to hidden units and used as the far end of a single unit's fade.
		/// </summary>
		public static readonly float minAlpha = -1;

		private bool isShowAnimation, isHideAnimation;

		private float animationTimer = 0;
		private float animationTime;
		private float moveLength;
		
		private float delayTime = 0;
		private float delayTimer = 0;

		/// <summary>
		/// All units share one timer and rate, so they move as one row.
		/// </summary>
		private ArrayList objcts = new ArrayList();

		public Container(float len, float time)
		{
			this.animationTime = time;
			this.moveLength = len;
		}

		public void AttachObject(GameObject obj)
		{
			ContainerUnit unit = new ContainerUnit(obj, moveLength);
			objcts.Add(unit);
		}

		public void Update(float deltaTime)
		{
			ShowAnimation(deltaTime);
			HideAnimation(deltaTime);
		}

		private void ShowAnimation(float deltaTime)
		{
			if (!isShowAnimation) { return; }

			animationTimer += deltaTime;
			if (animationTimer < animationTime) {
				// Each unit moves from its startPos by len times the eased rate and reaches its
				// target when the rate hits 1.
				float animationRate = Mathf.Sin(90 * animationTimer / animationTime * Mathf.PI / 180);
				for (int i = 0, ilen = objcts.Count; i < ilen; i++) {
					ContainerUnit unit = (ContainerUnit)objcts[i];
					Vector3 pos = unit.startPos;
					unit.SetPos(new Vector3(pos.x + unit.len * animationRate, pos.y, pos.z));

					// Only a container with a single unit fades; a container with several keeps
					// the alpha set when the slide started.
					if (ilen < 2) {
						unit.SetAlpha(Mathf.Lerp(minAlpha, 1f, animationRate));
					}
				}
			} else {
				SetShow();
				// The timer resets to 0 because Show and Hide also start the next slide from 0.
				animationTimer = 0;
				isShowAnimation = false;
			}
		}
		
		private void HideAnimation(float deltaTime)
		{
			if (!isHideAnimation) { return; }
					
			animationTimer += deltaTime;
			if (animationTimer < animationTime) {
				float animationRate = Mathf.Sin(90 * animationTimer / animationTime * Mathf.PI / 180);
				int ilen = objcts.Count;
				for (int i = 0; i < objcts.Count; i++) {
					ContainerUnit unit = (ContainerUnit)objcts[i];
					Vector3 pos = unit.startPos;
					unit.SetPos(new Vector3(pos.x + unit.len * animationRate, pos.y, pos.z));

					if (ilen < 2) {
						unit.SetAlpha(Mathf.Lerp(1f, minAlpha, animationRate));
					}
				}
			} else {
				SetHide();
				animationTimer = 0;
				isHideAnimation = false;
			}
		}

		public void Show(bool animated)
		{
			// Ignores a repeat show and stops a running hide. Units start from wherever they
			// currently are, so an interrupted hide turns back from its current x.
			if (isShowAnimation) {
				return;
			}
			if (isHideAnimation) {
				Stop();
			}
			if(animated) {
				for(int i =0;i<objcts.Count;i++) {
					ContainerUnit unit = (ContainerUnit)objcts[i];
					unit.StartShowAnimation();
					// StartShowAnimation sets minAlpha; a container with several units is put back
					// to full alpha, since it won't fade.
					if (objcts.Count > 1) {
						unit.SetAlpha(1);
					}
				}
				animationTimer = 0;
				isShowAnimation = true;
			} else {
				SetShow();
			}
		}
		public void Hide(bool animated)
		{
			if (isHideAnimation) {
				return;
			}
			if (isShowAnimation) {
				Stop();
			}
			if (animated) {
				for(int i = 0;i<objcts.Count;i++) {
					ContainerUnit unit = (ContainerUnit)objcts[i];
					unit.StartHideAnimation();
				}
				animationTimer = 0;
				isHideAnimation = true;
			} else {
				SetHide();
			}
		}
		
		public void SetShow()
		{
			foreach (ContainerUnit unit in objcts) {
				unit.Show();
			}
		}

		
		public void SetHide()
		{
			foreach (ContainerUnit unit in objcts) {
				unit.Hide();
			}
		}

		public void SetAlpha(float alpha)
		{
			foreach (ContainerUnit unit in objcts) {
				unit.SetAlpha(alpha);
			}
		}
		
		public void Stop()
		{
			animationTimer = 0;
			isHideAnimation = false;
			isShowAnimation = false;
		}

		public bool IsAnimation()
		{
			if (isShowAnimation || isHideAnimation) return true;
			return false;
		}

		/// <summary>
		/// A container with several units gets no delay; the timer restarts for each queueing.
		/// </summary>
		public void SetDelayTime(float time)
		{
			delayTime = time;
			if (objcts.Count > 1) {
				delayTime = 0;
			}
			delayTimer = 0;
		}
		
		/// <summary>
		/// Returns true once the accumulated time is strictly past the delay; with a delay of 0,
		/// the first call with a positive time returns true.
		/// </summary>
		public bool StartAnimation(float time)
		{
			delayTimer += time;
			if (delayTimer > delayTime) {
				return true;
			}
			return false;
		}
		
		private class ContainerUnit
		{
			public GameObject obj;
			public Vector3 showPos;
			public Vector3 hidePos;
			
			/// <summary>
			/// Position the current slide measures from; Show and Hide reset it to the end pose.
			/// </summary>
			public Vector3 startPos;
			public float len;
			
			private tk2dBaseSprite[] sprites;
			private float[] spritesAlpha;
			private tk2dTextMesh[] texts;
			
			public ContainerUnit(GameObject o, float moveLen)
			{
				obj = o;
				showPos = obj.transform.localPosition;
				hidePos = new Vector3(showPos.x + moveLen,showPos.y,showPos.z);
				
				sprites = o.GetComponentsInChildren<tk2dBaseSprite>();
				UpdateSpritesAlpha();
				texts = o.GetComponentsInChildren<tk2dTextMesh>();
			}
			public void Show()
			{
				SetAlpha(1);
				obj.transform.localPosition = showPos;
				startPos = showPos;
			}
			public void Hide()
			{
				SetAlpha(minAlpha);
				obj.transform.localPosition = hidePos;
				startPos = hidePos;
			}
			public void SetPos(Vector3 pos)
			{
				obj.transform.localPosition = pos;
			}
			/// <summary>
			/// len is the signed distance still to cover: hidden at x 400 with a shown x of 0 gives
			/// len -400, so the unit slides left.
			/// </summary>
			public void StartShowAnimation()
			{
				startPos = obj.transform.localPosition;
				len = showPos.x - startPos.x;
				SetAlpha(minAlpha);
			}
			
			public void StartHideAnimation()
			{
				startPos = obj.transform.localPosition;
				len = hidePos.x - startPos.x;
				SetAlpha(1);
			}

			/// <summary>
			/// Same rule as the row alpha elsewhere: sprites scale their captured alpha, and texts
			/// take the value directly and are committed.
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
}
