/*
 * Shows the terms-of-use page in a web view via the shared dialog manager.
 */
using UnityEngine;

/// <summary>
/// 利用規約
/// </summary>
public class AgreementDialogController : UIDialogViewController
{
    void ShowWebView(int index)
    {
        DialogManager.Instance.ShowWebView("http://terms.example/rules/index.html");
    }
}
