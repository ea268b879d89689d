using UnityEngine;

/// <summary>
/// Scene name.
/// シーンの名前です
/// </summary>
public enum SceneName
{
    //----------------------------------------------------
    // 変数
    //----------------------------------------------------

    Menu,
    Game,
    Title,
    Tutorial,
    /// <summary>
    /// None is used to hide scenes and is not a loadable scene.
    /// </summary>
    None,	//非表示設定をする際に利用する
}
