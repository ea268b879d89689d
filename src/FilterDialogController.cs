/*
 * Lets the user toggle filter buttons whose states are stored as bits in
 * MenuManager.Instance.FilterFlag, with bit i matching filterButtonObjs[i]. Setup paints each
 * button from the flag, and the clear and toggle paths change the flag and the tint together.
 * Index 0 clears, and index 1 closes and runs the end callback after hiding.
 */
using System;
using UnityEngine;

public class FilterDialogController : UIDialogViewController
{
		private const string TAG = "FilterDialogController";
		public GameObject titleLabelObj;
		private UIShadowTextController titleLabel;
		public GameObject[] filterButtonObjs;
		public GameObject[] buttonObjs;
		private tk2dTextMesh[] buttonLabels;
		private Action whenEnd;

		public FilterDialogController()
		{
		}

		private void Awake()
		{
				this.titleLabel = this.titleLabelObj.GetComponent<UIShadowTextController>();
				this.buttonLabels = new tk2dTextMesh[this.buttonObjs.Length];
				for (int i = 0; i < this.buttonLabels.Length; i++) {
						// Each button's label is the first tk2dTextMesh found beneath it, and
						// Setup writes the Clear and Decision texts into slots 0 and 1.
						this.buttonLabels[i] = this.buttonObjs[i].GetComponentInChildren<tk2dTextMesh>();
				}
		}

		protected override void Start()
		{
				base.Start();
		}

		public void Setup(Action _whenEnd)
		{
				this.whenEnd = _whenEnd;
				this.titleLabel.Text = StringUtility.FILTER;
				int flag_t = MenuManager.Instance.FilterFlag;
				for (int i = 0; i < this.filterButtonObjs.Length; i++) {
						SetButtonColor(this.filterButtonObjs[i], (flag_t & 1 << i) != 0);
				}
				this.buttonLabels[0].text = StringUtility.CLEAR;
				this.buttonLabels[0].Commit();
				this.buttonLabels[1].text = StringUtility.DECISION;
				this.buttonLabels[1].Commit();
		}

		public override void ReceivedMessage(int index)
		{
				// Clearing zeroes every bit and greys all buttons but never passes the index to
				// the base, so the dialog stays open.
				if (index == 0) {
						MenuManager.Instance.FilterFlag = 0;
						foreach (GameObject obj_t in this.filterButtonObjs) {
								SetButtonColor(obj_t, false);
						}
				}
				else {
						if (index == 1) {
								base.HidEvent += delegate(UIDialogViewController source) {
										if (this.whenEnd != null) {
												this.whenEnd();
										}
								};
						}
						base.ReceivedMessage(index);
				}
		}

		private void FilterMessage(int index)
		{
				MenuManager menuManager_t = MenuManager.Instance;
				// Toggling flips one bit: with FilterFlag 0b101 and index 2, bit 4 is set, so it
				// is cleared to 0b001 and the button is greyed.
				bool isFiltered_t = (menuManager_t.FilterFlag & 1 << index) != 0;
				if (isFiltered_t) {
						menuManager_t.FilterFlag &= ~(int)(1 << index);
						SetButtonColor(this.filterButtonObjs[index], false);
				}
				else {
						menuManager_t.FilterFlag |= 1 << index;
						SetButtonColor(this.filterButtonObjs[index], true);
				}
		}

		private static void SetButtonColor(GameObject obj, bool isFilter)
		{
				// Selected buttons get full white and unselected ones get half grey, applied to
				// every tk2dBaseSprite beneath the button.
				if (isFilter) {
						tk2dBaseSprite[] componentsInChildren_t = obj.GetComponentsInChildren<tk2dBaseSprite>();
						foreach (tk2dBaseSprite comp_t in componentsInChildren_t) {
								comp_t.color = new Color(1f, 1f, 1f);
						}
				}
				else {
						tk2dBaseSprite[] componentsInChildren_t = obj.GetComponentsInChildren<tk2dBaseSprite>();
						foreach (tk2dBaseSprite comp_t in componentsInChildren_t) {
								comp_t.color = new Color(0.5f, 0.5f, 0.5f);
						}
				}
		}
}
