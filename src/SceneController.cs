/*
 * Base class for scene controllers. It provides download, create and destroy steps that subclasses
 * override. By default, downloads report success at once. CreateScene instantiates factory,
 * background and contents prefabs from Resources by name under fixed paths. The destroy steps
 * release those objects and unload unused assets before invoking the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SceneController : MonoBehaviour
{

    private static readonly string TAG = "SceneController";

    public string contentsName;
    protected GameObject contents;
    public string backgroundName;
    protected GameObject background;
    protected UnityEngine.Object backgroundAsset;

    public string factoryName;
    protected GameObject factory;

    /// <summary>
    /// Stored by subclasses so asynchronous WWW completions can report back later.
    /// </summary>
    protected Action<SceneResult, WWW_ERROR_CODE> didDownload;
    protected Action<WWW_RESULT, WWW_ERROR_CODE> didDownloadAssetBundle;

    protected string contentsPath = "Prefabs/Scene/Contents/";
    protected string backgroundPath = "Prefabs/Scene/Backgrounds/";
    protected string factoryPath = "Prefabs/Scene/Factories/";

    /// <summary>
    /// Subclasses use these values as array indexes in Complete, so their order matters.
    /// </summary>
    protected enum WWW_TYPE
    {
        ModelData = 0,
        AssetBundleData,
    }

    protected WWW_TYPE wwwType;
    /// <summary>
    /// When true, DestroyScene disposes the SoundManager and background fades are asked to stop
    /// music.
    /// </summary>
    protected bool stopMusic = true;
    bool unloadUnusedAssetsFinish;
    
    public void SetUp(bool _stopMusic)
    {
        stopMusic = _stopMusic;
    }

    public virtual void DownLoadData(Action<SceneResult, WWW_ERROR_CODE> m, bool retry = false)
    {
        m(SceneResult.Success, WWW_ERROR_CODE.Normal);
    }

    public virtual void DownLoadAssetBundle(Action<WWW_RESULT, WWW_ERROR_CODE> m)
    {
        m(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
    }

    public virtual void DestroyContents(Action m)
    {
        // The factory component found by factoryName is disposed before its GameObject is
        // destroyed. Then the contents, shared factories and dialogs go, and m runs only after
        // unused assets are unloaded.
        if (factory != null)
        {
            AbstractFactory afactory = GameUtility.GetFactory(factoryName);
            afactory.Dispose();
            GameObject.Destroy(factory);
            factory = null;
        }

        if (contents != null)
        {
            GameObject.Destroy(contents);
            contents = null;
        }

        UnitFactory.Instance.Dispose();
        CommonFactory.Instance.Dispose();
        DialogManager.Instance.Dispose();
        
        StartCoroutine(UnloadUnusedAssets(m));
    }

    private IEnumerator UnloadUnusedAssets(Action m)
    {
        // Waits one fixed update before unloading, since Destroy takes effect at frame end. It
        // then polls each frame, and m may be null.
        yield return new WaitForFixedUpdate();

        AsyncOperation async = Resources.UnloadUnusedAssets();

        while (!async.isDone)
        {
            yield return 0;
        }

        if (m != null)
        {
            m();
            m = null;
        }
    }

    /// <summary>
    /// Runs m at once; subclasses that fade call this from their fade callback.
    /// </summary>
    public virtual void DestroyBackground(Action m)
    {
        if (background != null)
        {
            GameObject.Destroy(background);
            background = null;
        }

        if (m != null)
        {
            m();
            m = null;
        }
    }

    public virtual void DestroyScene(Action m)
    {
        if (stopMusic)
        {
            SoundManager.Instance.Dispose();
        }

        // A forced GC.Collect follows the asset unload, before m runs.
        StartCoroutine(UnloadUnusedAssets(() =>
        {
            System.GC.Collect();

            if (m != null)
            {
                m();
                m = null;
            }
        }));
    }

    public virtual void CreateScene()
    {
        // Each object is created only when missing and named, so repeated calls do not duplicate
        // it.
        if (factory == null && !string.IsNullOrEmpty(factoryName))
        {
            factory = Instantiate(Resources.Load(factoryPath + factoryName), Vector3.zero, Quaternion.identity) as GameObject;
            GameUtility.Assert(factory != null, TAG, "Factory Create Error!!");
        }

        if (background == null && !string.IsNullOrEmpty(backgroundName))
        {
            background = Instantiate(Resources.Load(backgroundPath + backgroundName), Vector3.zero, Quaternion.identity) as GameObject;
            // The background is placed under the SceneManager background root at the local origin
            // and given that root's camera.
            background.transform.parent = SceneManager.Instance.backgroundRoot.transform;

            background.transform.localPosition = Vector3.zero;

            SceneBackgroundController controller = background.GetComponent<SceneBackgroundController>();
            controller.SetUp(SceneManager.Instance.backgroundRoot.GetComponent<tk2dCustomCamera>());


            GameUtility.Assert(background != null, TAG, "Background Create Error!!");
        }

        if (contents == null && !string.IsNullOrEmpty(contentsName))
        {
            contents = Instantiate(Resources.Load(contentsPath + contentsName), Vector3.zero, Quaternion.identity) as GameObject;
            GameUtility.Assert(contents != null, TAG, "Contents Create Error!!");
        }

    }
}
