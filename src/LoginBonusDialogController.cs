/*
 * Shows the login bonus items earned now and the items coming next. SetupContinuous or SetupTotal
 * must run first: they lay out the slots and store the counts. Start creates a star effect per
 * current slot, makes all items transparent and disables the button. On ShowedEvent, the earned
 * items pop in one after another with their stars, and the Timeline coroutine then slides in the
 * next items and enables the button.
 */
using UnityEngine;
using System;
using System.Collections;

public class LoginBonusDialogController : UIDialogViewController, IAnimationReceiver {
	#region DEBUG
	private const string TAG = "LoginBonusDialogController";
	#endregion

	/// <summary>
	/// Slot pitch is width plus margin: 141 for current items and 91 for next items.
	/// </summary>
	private const float CurrentItemWidth = 120f;
	private const float CurrentItemMargine = 21f;
	private const float CurrentItemShowTime = 0.3f;

	private const float NextItemWidth = 75f;
	private const float NextItemMargine = 16f;
	private const float NextItemShowTime = 0.3f;

	public GameObject buttonObj;
	private tk2dUIButton button;
	public GameObject currentLabelObj;
	private tk2dTextMesh currentLabel;
	public GameObject nextLabelObj;
	private tk2dTextMesh nextLabel;

	public GameObject[] currentItemsObj;
	private LoginBonusItemController[] currentItems;
	public GameObject[] nextItemsObj;
	private LoginBonusItemController[] nextItems;

	/// <summary>
	/// One star object per current slot, created in Start. Each is destroyed by its own animation
	/// event.
	/// </summary>
	private GameObject[] loginStarObjs;

	/// <summary>
	/// Set by Setup. They bound the loops over slots, so neither should exceed its slot array
	/// length.
	/// </summary>
	private int currentCount;
	private int nextCount;

	public AudioClip seBonusLogin;

	/// <summary>
	/// Builds controller arrays in the same index order as the inspector object arrays.
	/// </summary>
	void Awake()
	{
		button = buttonObj.GetComponent<tk2dUIButton>();
		currentLabel = currentLabelObj.GetComponent<tk2dTextMesh>();
		nextLabel = nextLabelObj.GetComponent<tk2dTextMesh>();

		currentItems = new LoginBonusItemController[currentItemsObj.Length];
		for (int i = 0; i < currentItemsObj.Length; i++)
			currentItems[i] = currentItemsObj[i].GetComponent<LoginBonusItemController>();
		nextItems = new LoginBonusItemController[nextItemsObj.Length];
		for (int i = 0; i < nextItemsObj.Length; i++)
			nextItems[i] = nextItemsObj[i].GetComponent<LoginBonusItemController>();
	}

	protected override void Start() {
		base.Start();

		loginStarObjs = new GameObject[currentItemsObj.Length];
		for (int i = 0; i < loginStarObjs.Length; i++)
		{
			loginStarObjs[i] = MenuFactory.Instance.CreateLoginStar();
			loginStarObjs[i].transform.parent = currentItemsObj[i].transform.parent;
			loginStarObjs[i].transform.localPosition = new Vector3(0f, 0f, -0.3f);
			loginStarObjs[i].transform.localScale = Vector3.one;
			loginStarObjs[i].AddComponent<AnimationEventHandler>();
			loginStarObjs[i].SetActive(false);

			AlphaAnimationController alphaController = currentItems[i].GetComponent<AlphaAnimationController>();
			alphaController.SetAlpha(0f);
		}
		for (int i = 0; i < nextItemsObj.Length; i++)
		{
			AlphaAnimationController alphaController = nextItemsObj[i].GetComponent<AlphaAnimationController>();
			alphaController.SetAlpha(0f);
		}
		button.Disable = true;

		// Runs each time the dialog is shown. Current item i starts at 0.2*i seconds, so with
		// three items the starts fall at 0, 0.2 and 0.4 s.
		this.ShowedEvent += (UIDialogViewController dialog) =>
		{
			for (int i = 0; i < currentCount; i++)
			{
				// Copies the loop variable so each delayed closure keeps its own slot index.
				int index = i;
				loginStarObjs[i].SetActive(true);
				AnimationController anim = loginStarObjs[i].GetComponent<AnimationController>();
				anim.AttachReceiver(this);
				AnimationEventHandler hnd = loginStarObjs[i].GetComponent<AnimationEventHandler>();

				hnd.EventTimer(0.2f * index, () =>
				{
					ScaleController sc = currentItems[index].GetComponent<ScaleController>();
					// Pop effect: scale 0.5 to 1.1 over 0.25 s, then to 0.95 over 0.1 s, then
					// settle to 1 over 0.02 s.
					sc.StartScaling(new Vector3(0.5f, 0.5f, 1f), new Vector3(1.1f, 1.1f, 1f), 0.25f, () =>
					{
						sc.StartScaling(new Vector3(1.1f, 1.1f, 1f), new Vector3(0.95f, 0.95f, 1f), 0.1f, () =>
						{
							sc.StartScaling(new Vector3(0.95f, 0.95f, 1f), Vector3.one, 0.02f);
						});
					});
					anim.Play("loginstar");

					AlphaAnimationController alphaController = currentItems[index].GetComponent<AlphaAnimationController>();
					alphaController.StartAppear(0.25f);

					// The star is removed when its animation reports the "clearlight_in" tag,
					// which arrives through ReceiveMessage.
					hnd.AddHandle("clearlight_in", () =>
					{
						MenuFactory.Instance.DestroyLoginStar(anim.gameObject);
					});
				});
			}
			SoundManager.Instance.PlayOneShot(seBonusLogin);
			StartCoroutine(Timeline());
		};
	}

	/// <summary>
	/// Waits 1 s after showing. With no next items it enables the button at once. Otherwise each
	/// next item fades and slides in over 0.2 s, 0.13 s apart, and the last item's completion
	/// enables the button.
	/// </summary>
	IEnumerator Timeline()
	{
		yield return new WaitForSeconds(1f);

		if (nextCount == 0)
		{
			button.Disable = false;
			yield break;
		}

		for (int i = 0; i < nextCount; i++)
		{
			int index = i;
			AlphaAnimationController ctrl = nextItemsObj[i].GetComponent<AlphaAnimationController>();
			ctrl.StartAppear(0.2f);
			CutinController cc = nextItemsObj[i].GetComponent<CutinController>();
			cc.StartCutin(new Vector3(200f, 0f, 0f), 0.2f, () =>
			{
				if (index == nextCount - 1)
				{
					button.Disable = false;
				}
			});

			yield return new WaitForSeconds(0.13f);
		}
	}

	public override void Show()
	{
		base.Show();
	}

	public override void Hide()
	{
		base.Hide();
	}

	/// <summary>
	/// Centers the active slots around x = 0, hiding the rest. With currentCount 3, the slot
	/// parents sit at -141, 0 and 141; with nextCount 2, the next items sit at -45.5 and 45.5.
	/// </summary>
	private void Setup(int _currentCount, int _nextCount)
	{
		currentCount = _currentCount;
		nextCount = _nextCount;
		for (int i = 0; i < currentItems.Length; i++)
		{
			if (i < currentCount)
			{
				currentItems[i].gameObject.SetActive(true);
				currentItems[i].gameObject.transform.parent.localPosition =
					new Vector3((CurrentItemWidth + CurrentItemMargine) * ((i * 2) - currentCount + 1) / 2f, 0f, 0f);
			}
			else
			{
				currentItems[i].gameObject.SetActive(false);
			}
		}
		for (int i = 0; i < nextItems.Length; i++)
		{
			if (i < nextCount)
			{
				nextItems[i].gameObject.SetActive(true);
				nextItems[i].gameObject.transform.localPosition = 
					new Vector3((NextItemWidth + NextItemMargine) * ((i * 2) - nextCount + 1) / 2, 0f, 0f);
			}
			else
			{
				nextItems[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// LgcItems[0] supplies the earned items and LgcItems[1] the next ones. The label is formatted
	/// with the user's LgcCnt.
	/// </summary>
	public void SetupContinuous()
	{
        UserModel user = UserManager.Instance.User;
        LoginItemModel current = user.LgcItems[0];
        LoginItemModel next = user.LgcItems[1];
        Setup(current.Count, next.Count);
        // Slots fill in order and stop at the first zero count, so cnt2 is ignored when cnt1 is 0.
        // At most three slots are set.
        if (0 < current.cnt1)
        {
            currentItems[0].Setup(current.bonusType1, current.cnt1);
            if (0 < current.cnt2)
            {
                currentItems[1].Setup(current.bonusType2, current.cnt2);
                if (0 < current.cnt3)
                {
                    currentItems[2].Setup(current.bonusType3, current.cnt3);
                }
            }
        }
        if (0 < next.cnt1)
        {
            nextItems[0].Setup(next.bonusType1, next.cnt1);
            if (0 < next.cnt2)
            {
                nextItems[1].Setup(next.bonusType2, next.cnt2);
                if (0 < next.cnt3)
                {
                    nextItems[2].Setup(next.bonusType3, next.cnt3);
                }
            }
        }

        currentLabel.text = string.Format(StringUtility.LOGIN_BONUS_CONTINUOUS_CURRENT, user.LgcCnt);
        currentLabel.Commit();
        nextLabel.text = StringUtility.LOGIN_BONUS_CONTINUOUS_NEXT;
        nextLabel.Commit();
    }

    /// <summary>
    /// next may be null, which gives no next items and, with days left at 0, an empty next label.
    /// </summary>
    public void SetupTotal(LoginItemModel current, LoginItemModel next)
	{
		int nextCount = 0;
		int days = 0;
		if (next != null)
		{
			nextCount = next.Count;
			days = next.days;
		}

		Setup(current.Count, nextCount);
        if (0 < current.cnt1)
        {
            currentItems[0].Setup(current.bonusType1, current.cnt1);
            if (0 < current.cnt2)
            {
                currentItems[1].Setup(current.bonusType2, current.cnt2);
                if (0 < current.cnt3)
                {
                    currentItems[2].Setup(current.bonusType3, current.cnt3);
                }
            }
        }
        if (next != null && 0 < next.cnt1)
        {
            nextItems[0].Setup(next.bonusType1, next.cnt1);
            if (0 < next.cnt2)
            {
                nextItems[1].Setup(next.bonusType2, next.cnt2);
                if (0 < next.cnt3)
                {
                    nextItems[2].Setup(next.bonusType3, next.cnt3);
                }
            }
        }

        currentLabel.text = string.Format(StringUtility.LOGIN_BONUS_TOTAL_CURRENT, current.days);
		currentLabel.Commit();
		if (days != 0)
		{
			nextLabel.text = string.Format(StringUtility.LOGIN_BONUS_TOTAL_NEXT, days);
		}
		else
		{
			nextLabel.text = string.Empty;
		}
		nextLabel.Commit();
	}

	/// <summary>
	/// Forwards animation event tags from a star's AnimationController to that star's handler,
	/// which triggers the "clearlight_in" cleanup.
	/// </summary>
	public void ReceiveMessage(AnimationController ctrl, string tag)
	{
		AnimationEventHandler hnd = ctrl.gameObject.GetComponent<AnimationEventHandler>();
		if (hnd != null)
		{
			hnd.Dispatch(tag);
		}
	}
}
