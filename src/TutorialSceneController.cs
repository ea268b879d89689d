/*
 * Tutorial scene. DownLoadData runs master-data operations queued by MasterManager.
 * DownLoadAssetBundle queues three fixed unit bundles, plus the unit icon bundle when it is not
 * cached, and counts the queued operations. Update reports success once the manager has succeeded
 * and every callback has fired. No music is loaded here.
 */
using System;
using UnityEngine;

public class TutorialSceneController : SceneController, WWWManagerDelegate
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

    public override void DownLoadData(Action<SceneResult, WWW_ERROR_CODE> m, bool retry)
    {
        didDownload = m;

        // ModelData makes Complete route this round to DidDownloadData.
        wwwType = WWW_TYPE.ModelData;

        WWWManager www = WWWManager.Instance;
        if (retry)
        {
            www.Retry(this);
        }
        else
        {
            // Without retry, MasterManager queues the operations and the manager starts them.
            MasterManager.Instance.SetOperation();
            www.StartOperations(this);
        }
    }

    public override void DownLoadAssetBundle(Action<WWW_RESULT, WWW_ERROR_CODE> m)
    {
        didDownloadAssetBundle = m;
        successDownloadAssetBundle = false;

        UnitFactory factory = UnitFactory.Instance;

        // These three units are requested without a cache check; only the icon bundle below is
        // checked first.
        factory.AssetBundleDownload(3000001, GameUtility.AssetBundleType.Unit, AssetBundleDownloadCallBack);
        factory.AssetBundleDownload(3000004, GameUtility.AssetBundleType.Unit, AssetBundleDownloadCallBack);
        factory.AssetBundleDownload(3000007, GameUtility.AssetBundleType.Unit, AssetBundleDownloadCallBack);

        if (!UnitFactory.Instance.CachedUnitIcon())
        {
            UnitFactory.Instance.AssetBundleDownload(1, GameUtility.AssetBundleType.UnitIcon, AssetBundleDownloadCallBack);
        }

        WWWManager www = WWWManager.Instance;

        wwwType = WWW_TYPE.AssetBundleData;

        // With nothing queued, success is flagged directly and Update continues on the next frame.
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
        didDownloadAssetBundle(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
    }

    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
    {
        // Indexed by the WWW_TYPE value (ModelData 0, AssetBundleData 1), so the order must match
        // the enum.
        Action<WWW_RESULT, WWW_ERROR_CODE>[] wwwCompleteMethods = new Action<WWW_RESULT, WWW_ERROR_CODE>[]
        {
            DidDownloadData,
            DidDownloadAssetBundle
        };

        Action<WWW_RESULT, WWW_ERROR_CODE> method = wwwCompleteMethods[(int)wwwType];

        if (method != null)
        {
            method(rCode, errorCode);
        }
    }

    void DidDownloadData(WWW_RESULT res, WWW_ERROR_CODE errorCode)
    {
        if (res == WWW_RESULT.Success)
        {
            didDownload(SceneResult.Success, WWW_ERROR_CODE.Normal);
        }
        else
        {
            // Only a retry action is given to the dialog, so the caller receives Retry once it
            // closes.
            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY,
                                                    errorCode,
                                                    () =>
            {
                didDownload(SceneResult.Retry, errorCode);
            }, false);
        }
    }

    void DidDownloadAssetBundle(WWW_RESULT res, WWW_ERROR_CODE errorCode)
    {
        if (res == WWW_RESULT.Success)
        {
            // Success is deferred to Update, which also waits for the counter.
            successDownloadAssetBundle = true;
        }
        else
        {
            didDownloadAssetBundle(res, errorCode);
        }
    }

    public override void DestroyContents(Action m)
    {
        base.DestroyContents(m);
    }

    public override void DestroyBackground(Action m)
    {
        // The background fades first, with stopMusic passed, and base destruction runs from the
        // fade callback.
        SceneBackgroundController controller = background.GetComponent<SceneBackgroundController>();
        controller.StartFadeOut(() =>
        {
            base.DestroyBackground(m);
        }, stopMusic);
    }

}
