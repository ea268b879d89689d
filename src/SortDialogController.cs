/*
 * Lets the player choose a primary and a secondary sort order, stored in MenuManager.SortType and
 * SortType2, and opens the filter dialog. Awake caches a button, sprite and label for every sort
 * button and for the filter, decide and second-sort buttons. Setup1 and Setup2 redraw the same
 * buttons as the primary or secondary page and set priority to 0 or 1. ReceivedMessage switches
 * pages or closes the dialog, and SortMessage writes a chosen index into the sort type that
 * priority selects. Sort value 8 is the "no sort" slot, and the sprites mark state: dialog_b01
 * selected, dialog_b02 emphasised, dialog_b03 normal.
 */
using UnityEngine;

public class SortDialogController : UIDialogViewController
{
	#region Definition
	private const string TAG = "SortDialogController";
	#endregion

	#region Properties
	#endregion

	#region Member Variables
	// タイトルラベル
	public	GameObject			titleLabelObj;
	private UIShadowTextController	titleLabel;

	// ソートボタン
	public	GameObject[]		sortButtonObjs;
	private tk2dUIButton[]		sortButtons;
	private	tk2dSprite[]		sortButtonSprites;
	private tk2dTextMesh[]		sortButtonLabels;

	// フィルター、決定、ソート２ボタン
	public	GameObject[]		buttonObjs;
	private	tk2dUIButton[]		buttons;
	private	tk2dSprite[]		buttonSprites;
	private tk2dTextMesh[]		buttonLabels;

	/// <summary>
	/// Runs after the dialog hides when decide is pressed on the primary page. It is passed on to
	/// ShowSortDialog across the filter round trip, so the reopened dialog ends with the same
	/// callback.
	/// </summary>
	private System.Action	whenEnd;
	/// <summary>
	/// 0 while the primary page is shown and 1 while the secondary page is shown. It selects the
	/// sort type SortMessage writes and what the decide button does.
	/// </summary>
	private int priority;

	#endregion

	#region Functions
	private void Awake()
	{
		// タイトルラベル
		titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();

		// ソートボタン
		sortButtons       = new tk2dUIButton[sortButtonObjs.Length];
		sortButtonSprites = new tk2dSprite[sortButtonObjs.Length];
		sortButtonLabels  = new tk2dTextMesh[sortButtonObjs.Length];
		// Each sort button object needs a tk2dUIButton, and a tk2dSprite and tk2dTextMesh on
		// itself or on a child, because GetComponentInChildren also searches the object itself.
		for(int i = 0; i < sortButtons.Length; i++)
		{
			sortButtons[i]       = sortButtonObjs[i].GetComponent<tk2dUIButton>();
			sortButtonSprites[i] = sortButtonObjs[i].GetComponentInChildren<tk2dSprite>();
			sortButtonLabels[i]  = sortButtonObjs[i].GetComponentInChildren<tk2dTextMesh>();
		}

		// フィルター、決定、ソート２ボタン
		buttons       = new tk2dUIButton[buttonObjs.Length];
		buttonSprites = new tk2dSprite[buttonObjs.Length];
		buttonLabels  = new tk2dTextMesh[buttonObjs.Length];
		for(int i = 0; i < buttons.Length; i++)
		{
			buttons[i]       = buttonObjs[i].GetComponent<tk2dUIButton>();
			buttonSprites[i] = buttonObjs[i].GetComponentInChildren<tk2dSprite>();
			buttonLabels[i]  = buttonObjs[i].GetComponentInChildren<tk2dTextMesh>();
		}
	}

	protected override void Start()
	{
		base.Start();
	}
	#endregion

	#region Methods

	/// <summary>
	/// ソート１の設定
	/// </summary>
	public void Setup1()
	{
		// The primary page hides the "no sort" slot and shows the eight real sort types with their
		// labels from GameUtility.SortButtonLabels.
		priority = 0;

		titleLabel.Text = StringUtility.DIALOG_SORT_TITLE;
		int typeInt = (int)(MenuManager.Instance.SortType);
		int typeInt2 = (int)(MenuManager.Instance.SortType2);

		// 「ソート無し」ボタンを非表示
		sortButtonObjs[8].SetActive(false);

		// ソートボタン
		for(int i = 0; i < 8; i++)
		{
			sortButtonLabels[i].text = GameUtility.SortButtonLabels[i];
			sortButtonLabels[i].Commit();

			// The current primary choice is drawn selected and stays enabled. The current
			// secondary choice is also drawn selected but disabled, so it can't be picked again as
			// primary. Example: SortType 2 and SortType2 5 give button 2 b01 enabled, button 5 b01
			// disabled, and all others b03.
			if(i == typeInt)
			{
				sortButtonSprites[i].spriteId = sortButtonSprites[i].GetSpriteIdByName("dialog_b01");

				sortButtons[i].Disable = false;
			}
			else if(i == typeInt2)
			{
				sortButtonSprites[i].spriteId = sortButtonSprites[i].GetSpriteIdByName("dialog_b01");

				sortButtons[i].Disable = true;
			}
			else
			{
				sortButtonSprites[i].spriteId = sortButtonSprites[i].GetSpriteIdByName("dialog_b03");

				sortButtons[i].Disable = false;
			}
		}

		// フィルター、「決定」ボタンを表示
		buttonObjs[0].renderer.enabled = buttonLabels[0].renderer.enabled = true;

		// Setup2 switches off the renderers of the filter and second-sort buttons, so this page
		// turns them back on. The decide button is never hidden.
		buttonLabels[0].text = StringUtility.FILTER;
		buttonLabels[0].Commit();

		// The filter button is emphasised whenever any filter flag is set, meaning FilterFlag is
		// not zero.
		if(0 != MenuManager.Instance.FilterFlag)
		{
			buttonSprites[0].spriteId = buttonSprites[0].GetSpriteIdByName("dialog_b02");
		}
		else
		{
			buttonSprites[0].spriteId = buttonSprites[0].GetSpriteIdByName("dialog_b03");
		}

		buttonLabels[1].text = StringUtility.DECISION;
		buttonLabels[1].Commit();

		// 「ソート２」ボタン表示
		buttonObjs[2].renderer.enabled = buttonLabels[2].renderer.enabled = true;
		buttonLabels[2].text = StringUtility.SORT_2ND;
		buttonLabels[2].Commit();

		// ソート２が設定されていたら強調表示
		if(typeInt2 != 8)
		{
			// The second-sort button is emphasised when a secondary sort other than "no sort" (8)
			// is set.
			buttonSprites[2].spriteId = buttonSprites[2].GetSpriteIdByName("dialog_b02");
		}
		else
		{
			buttonSprites[2].spriteId = buttonSprites[2].GetSpriteIdByName("dialog_b03");
		}
	}

	/// <summary>
	/// Stores the end callback before drawing the primary page.
	/// </summary>
	public void Setup1(System.Action _whenEnd)
	{
		whenEnd = _whenEnd;
		Setup1();
	}

	/// <summary>
	/// ソート２の設定
	/// </summary>
	public void Setup2()
	{
		// Shows the "no sort" slot and makes the current primary choice the disabled one. It hides
		// the filter and second-sort buttons by disabling their renderers. Labels of slots 0 to 7
		// are not rewritten here, so they keep what Setup1 wrote.
		priority = 1;

		titleLabel.Text = StringUtility.DIALOG_SORT2_TITLE;
		int typeInt = (int)(MenuManager.Instance.SortType);
		int typeInt2 = (int)(MenuManager.Instance.SortType2);


		// 「ソート無し」ボタンを表示
		int exts = 8;
		sortButtonObjs[exts].SetActive(true);

		sortButtonLabels[exts].text = StringUtility.NONE;
		sortButtonLabels[exts].Commit();

		// The "no sort" slot is drawn selected when no secondary sort is set, and emphasised
		// otherwise.
		if(typeInt2 == 8)
		{
			sortButtonSprites[exts].spriteId = sortButtonSprites[exts].GetSpriteIdByName("dialog_b01");
		}
		else
		{
			sortButtonSprites[exts].spriteId = sortButtonSprites[exts].GetSpriteIdByName("dialog_b02");
		}


		// ソートボタン
		for(int i = 0; i < 8; i++)
		{
			if(i == typeInt2)
			{
				sortButtonSprites[i].spriteId = sortButtonSprites[i].GetSpriteIdByName("dialog_b01");

				sortButtons[i].Disable = false;
			}
			// ソート１で選択中のものは無効にする
			else if(i == typeInt)
			{
				sortButtonSprites[i].spriteId = sortButtonSprites[i].GetSpriteIdByName("dialog_b01");

				sortButtons[i].Disable = true;
			}
			else
			{
				sortButtonSprites[i].spriteId = sortButtonSprites[i].GetSpriteIdByName("dialog_b03");

				sortButtons[i].Disable = false;
			}
		}

		// フィルターボタンを非表示
		buttonObjs[0].renderer.enabled = buttonLabels[0].renderer.enabled = false;

		// 「ソート２」ボタン非表示
		buttonObjs[2].renderer.enabled = buttonLabels[2].renderer.enabled = false;
	}

	/// <summary>
	/// Index 0 (filter) registers a hide handler that opens the filter dialog, which reopens this
	/// dialog with the same whenEnd when it finishes. Index 1 (decide) goes back to the primary
	/// page from the secondary one, or registers whenEnd to run on hide. Index 2 opens the
	/// secondary page without closing. Index 0, decide on the primary page and unknown indices go
	/// to the base handler. Handlers are added with += before that base call.
	/// </summary>
	public override void ReceivedMessage(int index)
	{
		if(index == 0)
		{
			this.HidEvent += delegate(UIDialogViewController source)
			{
				DialogManager.Instance.ShowFilterDialog(delegate(){
					DialogManager.Instance.ShowSortDialog(whenEnd, true);
				}, true);
				
			};
			base.ReceivedMessage(index);
		}
		else if(index == 1)
		{
			// ソート２設定中ならソート１に戻る
			if(priority == 1)
			{
				Setup1();
			}
			// もう下位がなかったら終了する
			else
			{
				this.HidEvent += delegate(UIDialogViewController source)
				{
					if(whenEnd != null){ whenEnd();}	
				};
				base.ReceivedMessage(index);
			}
		}
		else if(index == 2)
		{
			Setup2();
		}
		else
		{
			base.ReceivedMessage(index);
		}
	}

	/// <summary>
	/// ソートタイプを変更
	/// </summary>
	private void SortMessage(int index)
	{
		MenuManager menuManager = MenuManager.Instance;
		// The slot being replaced gets its resting sprite back: b02 for the "no sort" slot and b03
		// for the others. Example: with priority 1 and SortType2 8, choosing 3 sets slot 8 to b02,
		// sets SortType2 to 3 and draws slot 3 as b01. Disable states are not recomputed here.
		int sortIndex = (priority == 1 ? (int)menuManager.SortType2 : (int)menuManager.SortType);
		if(sortIndex == 8)
		{
			sortButtonSprites[sortIndex].spriteId = sortButtonSprites[sortIndex].GetSpriteIdByName("dialog_b02");
		}
		else
		{
			sortButtonSprites[sortIndex].spriteId = sortButtonSprites[sortIndex].GetSpriteIdByName("dialog_b03");
		}

		if(priority == 1)
		{
			MenuManager.Instance.SortType2 = (GameUtility.SortType)index;
		}
		else
		{
			MenuManager.Instance.SortType = (GameUtility.SortType)index;
		}

		sortButtonSprites[index].spriteId = sortButtonSprites[index].GetSpriteIdByName("dialog_b01");
	}
	#endregion
}
