/*
 * Shows the result of an exploration: the reward items and the experience and levels gained. Setup
 * stores the rewards, fills the item cells, writes the experience text and shrinks the panel for
 * three items per row, up to five rows. Start makes a star effect per item slot, hides the items,
 * disables the buttons and subscribes to ShowedEvent. When the dialog is shown, each reward plays
 * a staggered star and pop-in, and the last one brings in the experience label and then re-enables
 * the buttons. ReceiveMessage forwards animation event tags from each star to its
 * AnimationEventHandler.
 */
using UnityEngine;

public class UnitExploreDialogController : UIDialogViewController, IAnimationReceiver
{
	private const string TAG = "UnitExploreDialogController";

		#region Definition
	#endregion

	#region Properties
	#endregion

	#region Member Variables
	/// <summary>
	/// Height removed from the panel for each unused row of items.
	/// </summary>
	const float EXTEND_HEIGHT = 138;

	const float CurrentItemWidth	= 120f;
	const float CurrentItemMargine	= 21f;
	const float CurrentItemShowTime	= 0.3f;

	const float NextItemWidth		= 75f;
	const float NextItemMargine		= 16f;
	const float NextItemShowTime	= 0.3f;
	// ボタン
	public GameObject[]			buttonObjs;
	private tk2dUIButton[]		buttons;

	//表示
	public	GameObject	expLabelObj;
	private UIShadowTextController expLabel;

	// 獲得アイテム
	public GameObject[]			itemObjs;

	//表示用マーク
	private GameObject[]		loginStarObjs;

	// ベースパネル
	public	GameObject			baseObj;
	private tk2dSlicedSprite	baseSprite;

	public	GameObject			base2Obj;
	private tk2dSlicedSprite	base2Sprite;


	public GameObject[] upperObjs;
	public GameObject[] lowerObjs;
	
	//アイテム増減の音
	public AudioClip	seBonusLogin;

	private ExploreAcquireResultModel model;
	/// <summary>
	/// Number of rewards, set by Setup and read by the show handler. That handler indexes
	/// loginStarObjs up to currentCount - 1, so the count must not exceed itemObjs.Length.
	/// </summary>
	private int currentCount;

	#endregion

	#region Functions
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{		
		// ボタン
		buttons  = new tk2dUIButton[buttonObjs.Length];
		for(int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = buttonObjs[i].GetComponent<tk2dUIButton>();
		}

		//表示処理
		expLabel = expLabelObj.GetComponent<UIShadowTextController>();

		// 枠のSprite
		baseSprite = baseObj.GetComponent<tk2dSlicedSprite>();
		base2Sprite = base2Obj.GetComponent<tk2dSlicedSprite>();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		loginStarObjs = new GameObject[itemObjs.Length];
		for(int i = 0; i < loginStarObjs.Length; i++)
		{
			loginStarObjs[i] = MenuFactory.Instance.CreateLoginStar();
			// Each star is a sibling of its item, sharing the item's parent, with a small z offset
			// and unit scale.
			loginStarObjs[i].transform.parent = itemObjs[i].transform.parent;
			loginStarObjs[i].transform.localPosition = new Vector3(0, 0, -0.3f);
			loginStarObjs[i].transform.localScale = Vector3.one;
			loginStarObjs[i].AddComponent<AnimationEventHandler>();
			loginStarObjs[i].SetActive(false);

			AlphaAnimationController alphaAnim = itemObjs[i].GetComponent<AlphaAnimationController>();
			// Items start fully transparent, and the show handler fades them in.
			alphaAnim.SetAlpha(0f);
		}

		// ボタンをはじめは押せなくする
		foreach(var button in buttons)
		{
			// The buttons stay disabled until the reveal animation finishes.
			button.Disable = true;
		}

		expLabelObj.SetActive(false);

		// The handler reads currentCount when the dialog is shown, so Setup must run before the
		// dialog is shown.
		ShowedEvent += delegate(UIDialogViewController dialog)
		{
			for(int i = 0; i < currentCount; i++)
			{
				// A per-iteration copy of i, because the delayed callbacks would otherwise all see
				// the loop's final value.
				int index = i;
				loginStarObjs[i].SetActive(true);

				AnimationController anim = loginStarObjs[i].GetComponent<AnimationController>();
				anim.AttachReceiver(this);

				AnimationEventHandler hnd = loginStarObjs[i].GetComponent<AnimationEventHandler>();
				// Item i starts 0.2 * i seconds after the dialog is shown. Example: three rewards
				// start at 0, 0.2 and 0.4 seconds.
				hnd.EventTimer(.2f*index, delegate()
				{
					ScaleController sc = itemObjs[index].GetComponent<ScaleController>();
					// The pop goes from scale 0.5 to 1.1 in 0.25 s, then to 0.95 in 0.1 s, then to
					// 1.0 in 0.02 s, for 0.37 s in total.
					sc.StartScaling(new Vector3(.5f, .5f, 1f), new Vector3(1.1f, 1.1f, 1f), .25f, delegate()
					{
						sc.StartScaling(new Vector3(1.1f, 1.1f, 1f), new Vector3(0.95f, 0.95f, 1f), .1f, delegate()
						{
							sc.StartScaling(new Vector3(0.95f, 0.95f, 1f), new Vector3(1f, 1f, 1f), .02f, delegate()
							{
								// Only the last item's animation reveals the experience label and
								// then re-enables the buttons. With zero rewards nothing is
								// animated, so the buttons are enabled after the loop.
								if(index == currentCount - 1)
								{
									expLabelObj.SetActive(true);
									AlphaAnimationController alphaAnim = expLabelObj.GetComponent<AlphaAnimationController>();
									alphaAnim.StartAppear(.2f, null);

									CutinController cutin = expLabelObj.GetComponent<CutinController>();
									cutin.StartCutin(new Vector3(200, 0, 0), .2f, delegate()
									{
										// ボタンを押せるようにする
										foreach(var button in buttons)
										{
											button.Disable = false;
										}
									});
								}
							});
						});
					});

					// The star animation's events come back through ReceiveMessage, which
					// dispatches their tags to hnd.
					anim.Play("loginstar", null);

					AlphaAnimationController alpha = itemObjs[index].GetComponent<AlphaAnimationController>();
					alpha.StartAppear(.25f, null);

					// When the star animation reaches "clearlight_in", the star is returned to
					// MenuFactory for destruction.
					hnd.AddHandle("clearlight_in", delegate()
					{
						MenuFactory.Instance.DestroyLoginStar(anim.gameObject);
					});
				});
			}

			if(currentCount == 0)
			{
				// ボタンを押せるようにする
				foreach(var button in buttons)
				{
					button.Disable = false;
				}
			}

			// The sound plays once per show, whatever the number of rewards.
			SoundManager.Instance.PlayOneShot(seBonusLogin);
		};
	}

	/// <summary>
	/// Show this instance.
	/// </summary>
	public override void Show()
	{
		base.Show();
	}

	/// <summary>
	/// Hide this instance.
	/// </summary>
	public override void Hide()
	{
		base.Hide();
	}
	#endregion

	#region Methods
	/// <summary>
	/// Setup the specified expDiff.
	/// </summary>
	/// <param name="expDiff">Exp diff.</param>
	public void Setup(ExploreAcquireResultModel _model, int expDiff, int levelDiff)
	{
		model = _model;
		// model.explore must not be null, because its length sets how many items are shown.
		currentCount = model.explore.Length;
		for(int i = 0; i < itemObjs.Length; i++)
		{
			if(i < currentCount)
			{
				itemObjs[i].SetActive(true);
				LoginBonusItemController item = itemObjs[i].GetComponent<LoginBonusItemController>();
				ExploreRewardModel reward = model.explore[i];

				item.Setup(reward.Type, reward.Count);
			}
			else
			{
				itemObjs[i].SetActive(false);
			}
		}

		//表示用の文字列の設定
		if(0 < levelDiff)
		{
			// The level-up text takes both the experience and the level difference. The
			// experience-only text is used when only expDiff is positive, and otherwise the label
			// is empty.
			expLabel.Text = string.Format(StringUtility.EXPLORE_EXP_GET_LEVEL_UP, expDiff, levelDiff);
		}
		else if(0 < expDiff)
		{
			expLabel.Text = string.Format(StringUtility.EXPLORE_EXP_GET, expDiff);
		}
		else
		{
			expLabel.Text = string.Empty;
		}

		// nowLine rounds currentCount / 3 up, and the panel shrinks by 138 for each of the five
		// rows not used. Example: 4 rewards give 2 rows, so the panels shrink by 414 and each
		// object group moves 207. The change is relative, so it repeats on every call.
		int nowLine = (currentCount + 2) / 3;
		baseSprite.dimensions = baseSprite.dimensions - new Vector2(0, EXTEND_HEIGHT*(5-nowLine));
		base2Sprite.dimensions = base2Sprite.dimensions - new Vector2(0, EXTEND_HEIGHT*(5-nowLine));
		foreach(GameObject obj in upperObjs)
		{
			obj.transform.localPosition -= new Vector3(0, EXTEND_HEIGHT * (5-nowLine)/2, 0);
		}
		foreach(GameObject obj in lowerObjs)
		{
			obj.transform.localPosition += new Vector3(0, EXTEND_HEIGHT * (5-nowLine)/2, 0);
		}
	}

	/// <summary>
	/// Receives the message.
	/// </summary>
	/// <param name="ctrl">Ctrl.</param>
	/// <param name="tag">Tag.</param>
	public void ReceiveMessage(AnimationController ctrl, string tag)
	{
		// This is the IAnimationReceiver callback for stars attached in the show handler. Tags are
		// dropped when the object has no AnimationEventHandler.
		AnimationEventHandler hnd = ctrl.gameObject.GetComponent<AnimationEventHandler>();
		if(hnd != null)
		{
			hnd.Dispatch(tag);
		}
	}

	private void RecievedCellLongMessage(GameObject obj)
	{
	}

	#endregion
}
