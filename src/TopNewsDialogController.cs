/*
 * Shows a news text in a scroll view inside a dialog with a title and a back button. Awake caches
 * the title, the button label and the child UIScrollViewController, and Setup writes fixed
 * strings. ShowText builds one text cell through MenuFactory, sizes it to the text and adds it to
 * the scroll view, and HideText gives that cell back to MenuFactory. textObj holds the most
 * recently created cell between the two calls.
 */
using UnityEngine;

public class TopNewsDialogController : UIDialogViewController
{
	#region Definition
	#endregion

	#region Properties
	#endregion

	#region Member Variables
	// タイトルテキスト
	public GameObject	titleTextObj;
	private UIShadowTextController	titleText;

	// ボタンラベル
	public GameObject	buttonLabelObj;
	private tk2dTextMesh	buttonLabel;

	private UIScrollViewController mScrollController;
	private GameObject textObj;
	#endregion

	#region Functions
	private void OnDisable()
	{
	}

	private void OnEnable()
	{
	}

	private void OnDestroy()
	{
	}

	private void Awake()
	{
		titleText = titleTextObj.GetComponent<UIShadowTextController>();
		buttonLabel = buttonLabelObj.GetComponent<tk2dTextMesh>();
        mScrollController = GetComponentInChildren<UIScrollViewController>();
	}

	protected override void Start()
	{
		base.Start();
	}
	#endregion

	#region Methods
	public void Setup()
	{
		SetTitle(StringUtility.NEWS_TITLE);
		SetBackLabel(StringUtility.BACK);
	}
    public void ShowText(string text)
    {
        mScrollController.Initialize();

        textObj = MenuFactory.Instance.CreateTopNewsText();
        ScrollTextController txt = textObj.GetComponent<ScrollTextController>();
        txt.Setup(text);

        // The cell keeps its width and takes the rendered height of the text. Example: a measured
        // height of 900 makes cellSize (width, 900).
        Vector2 dim = txt.Label.GetMeshDimensionsForString(text);
        mScrollController.cellSize = new Vector2(mScrollController.cellSize.x,dim.y);

        Vector3 pos = txt.Label.transform.localPosition;
        // Moves the label to the cell's top-left corner, measured from the cell's centre. Example:
        // a 400 by 900 cell puts the label at (-200, 450).
        pos.x = mScrollController.cellSize.x * -0.5f;
        pos.y = mScrollController.cellSize.y * 0.5f;
        txt.Label.transform.localPosition = pos;

        UIScrollCellController cell = textObj.GetComponent<UIScrollCellController>();
        mScrollController.ResetCellSize(cell, 0);
        mScrollController.AddCell(cell);

        mScrollController.OffLock();
    }

    /// <summary>
    /// Only the object created by the latest ShowText is passed back to MenuFactory.
    /// </summary>
    public void HideText()
    {
        MenuFactory.Instance.DestroyTopNewsText(textObj);
    }

    public void SetTitle(string title)
	{
		titleText.Text = title;
	}

	public void SetBackLabel(string label)
	{
		buttonLabel.text = label;
		buttonLabel.Commit();
	}
	#endregion
}
