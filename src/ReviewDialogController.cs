/*
 * A title, text and two-button dialog. Setup fills both texts, activates the button group and
 * labels its two buttons through DialogButtonController.
 */
using UnityEngine;

public class ReviewDialogController : UIDialogViewController {
    public GameObject titleLabelObj;
    private UIShadowTextController titleLabel;
    public GameObject explainLabelObj;
    private tk2dTextMesh explainLabel;
    public GameObject buttonObject;

    /// <summary>
    /// Virtual so subclasses can extend it; an override should call this to keep the label caching.
    /// </summary>
    protected virtual void Awake() {
        titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
        explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
    }

    protected override void Start() {
        base.Start();
    }

    public void Setup(string title, string explain, string buttonYes, string buttonNo)
    {
        SetTitleText(title);
        SetExplainText(explain);

        // Button 0 gets the no label and button 1 the yes label, so Buttons needs at least two
        // entries.
        buttonObject.SetActive(true);
        DialogButtonController c = buttonObject.GetComponent<DialogButtonController>();
        var button1 = c.Buttons[0].GetComponent<CommonDialogButtonController>();
        button1.SetLabel(buttonNo);
        var button2 = c.Buttons[1].GetComponent<CommonDialogButtonController>();
        button2.SetLabel(buttonYes);
    }

    private void SetTitleText(string title)
    {
        titleLabel.Text = title;
    }

    private void SetExplainText(string explain)
    {
        explainLabel.text = explain;
        explainLabel.Commit();
    }
}
