/*
 * Prepares the menu scene. It queues the stage icon and gacha bundles only when they are not
 * cached and counts the queued operations. Once the manager reports success and every callback has
 * fired, Update loads the field music and then reports success to the caller. Teardown fades the
 * contents and background before the base destroys them.
 */
using System;
using UnityEngine;

public class MenuSceneController : SceneController, WWWManagerDelegate
{
    private readonly string TAG = "MenuSceneController";
    /// <summary>
    /// Decremented once per bundle callback; Update waits for zero.
    /// </summary>
    int countingSemaphore = 0;

    bool successDownloadAssetBundle = false;

    void Update()
    {
        if (successDownloadAssetBundle && countingSemaphore == 0)
        {
            successDownloadAssetBundle = false;
            SuccessDownloadAssetBundle();
        }
    }

    public override void DownLoadAssetBundle(Action<WWW_RESULT, WWW_ERROR_CODE> m)
    {
        didDownloadAssetBundle = m;
        successDownloadAssetBundle = false;

        // If both are cached, the manager count can be zero and success is flagged without
        // starting operations.
        if (!CommonFactory.Instance.CachedStageIcon())
        {
            CommonFactory.Instance.AssetBundleStageIconDownload(AssetBundleDownloadCallBack);
        }
        if (!CommonFactory.Instance.CachedGachaData())
        {
            CommonFactory.Instance.AssetBundleGachaDownload(AssetBundleDownloadCallBack);
        }

        WWWManager www = WWWManager.Instance;

        wwwType = WWW_TYPE.AssetBundleData;

        if (www.Count > 0)
        {
            countingSemaphore = www.Count;
            www.StartOperations(this);
        }
        else
        {
            countingSemaphore = 0;
            successDownloadAssetBundle = true;
        }
    }

    void AssetBundleDownloadCallBack(int id, GameUtility.AssetBundleType type)
    {
        countingSemaphore--;
    }

    private void SuccessDownloadAssetBundle()
    {
        SoundManager.Instance.LoadAssetBundle("BM_Field_Master", () =>
        {
            didDownloadAssetBundle(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
        });
    }

    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
    {
        // Slot 0 is null because this scene queues no model data, so a completion while wwwType is
        // ModelData is ignored.
        Action<WWW_RESULT, WWW_ERROR_CODE>[] wwwCompleteMethods = new Action<WWW_RESULT, WWW_ERROR_CODE>[]
        {
            null,
            DidDownloadAssetBundle
        };

        Action<WWW_RESULT, WWW_ERROR_CODE> method = wwwCompleteMethods[(int)wwwType];

        if (method != null)
        {
            method(rCode, errorCode);
        }
    }

    void DidDownloadAssetBundle(WWW_RESULT res, WWW_ERROR_CODE errorCode)
    {
        if (res == WWW_RESULT.Success)
        {
            successDownloadAssetBundle = true;
        }
        else
        {
            didDownloadAssetBundle(res, errorCode);
        }
    }

    public override void CreateScene()
    {
        base.CreateScene();
        // Base objects exist before one common unit cell is pre-created per user unit and the
        // managers are initialized.
        MenuFactory.Instance.PreCreateCommonUnitCell(UserManager.Instance.User.Units.Length);
        MenuManager.Instance.OnInitialize();
        GuildManager.Instance.OnInitialize();
        MenuManager.Instance.RemoveDeckedUnitsNewMark();
    }

    public override void DestroyContents(Action m)
    {
        // The contents must carry a MenuContentsController; base destruction waits for its fade.
        MenuContentsController controller = contents.GetComponent<MenuContentsController>();
        controller.StartFadeOut(() =>
        {
            base.DestroyContents(m);
        });
    }

    public override void DestroyBackground(Action m)
    {
        SceneBackgroundController controller = background.GetComponent<SceneBackgroundController>();
        // stopMusic is passed so the background fade can also stop music.
        controller.StartFadeOut(() =>
        {
            base.DestroyBackground(m);
        }, stopMusic);
    }
}
