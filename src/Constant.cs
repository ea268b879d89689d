/*
 * Holds a language enum in a component marked to also run in the editor.
 */
using UnityEngine;

/// <summary>
/// 全体の設定を記したクラスです
/// </summary>
[ExecuteInEditMode]
public class Constant : MonoBehaviour {
    #region Custom
    public enum LanguageType {
        ja,
        en,
    }
    #endregion Custom
}
