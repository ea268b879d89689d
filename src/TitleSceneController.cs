/*
 * Title scene: its only download is the title jingle, it passes showInstruction to TitleController
 * after the contents are built, and it fades the background before the base destroys it.
 */
using System;
using UnityEngine;

public class TitleSceneController : SceneController
{
    float fadeOutTime = 0.6f;
    bool showInstruction = true;

    /// <summary>
    /// Hides the base SetUp(bool) with the same signature, so the flag that gets set depends on the
    /// reference type used for the call.
    /// </summary>
    public void SetUp(bool _showInstruction)
    {
        showInstruction = _showInstruction;
    }
    
    public override void DownLoadAssetBundle(Action<WWW_RESULT, WWW_ERROR_CODE> m)
    {
        SoundManager.Instance.LoadAssetBundle("jingle_title", () =>
        {
            // m may be null; the jingle still loads.
            if (m != null)
            {
                m(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
            }
        });
    }

    public override void DestroyBackground(Action m)
    {
        SceneBackgroundController controller = background.GetComponent<SceneBackgroundController>();
        controller.StartFadeOut(() =>
        {
            base.DestroyBackground(m);
        }, stopMusic);
    }
    
    public override void CreateScene()
    {
        base.CreateScene();

        TitleController controller = contents.GetComponent<TitleController>();
        controller.SetUp(showInstruction);
    }

    public override void DestroyScene(Action m)
    {
        base.DestroyScene(m);
    }

}
