/*
 * Fades a scene background out. StartFadeOut collects the child sprites and texts and begins
 * closing. Update then scales their alpha down over fadeOutTime seconds and invokes the handle
 * once that time has passed. SetUp points the Anchor's camera anchor at the given camera.
 */
using UnityEngine;
using System;

public class SceneBackgroundController : MonoBehaviour
{

    public GameObject Anchor;

    public float fadeOutTime = 0.3f;

    bool mIsClosing;

    float mElapsedTime = 0f;

    Action mSceneHandle;

    tk2dBaseSprite[] sprites;
    tk2dTextMesh[] texts;

    public void SetUp(tk2dCustomCamera tk2dCamera)
    {
        tk2dCustomCameraAnchor camera = Anchor.GetComponent<tk2dCustomCameraAnchor>();
        camera.tk2dCamera = tk2dCamera;
    }

    void Update()
    {
        if (!mIsClosing)
        {
            return;
        }

        // The handle runs on the first frame after elapsed time exceeds fadeOutTime and is then
        // cleared, so it runs once.
        if (fadeOutTime < mElapsedTime)
        {
            if (mSceneHandle != null)
            {
                if (mSceneHandle != null)
                {
                    mSceneHandle();
                }
                mSceneHandle = null;
            }
            return;
        }

        mElapsedTime += Time.deltaTime;

        // Example: with fadeOutTime 0.3 and elapsed 0.15, rate is 0.5. It multiplies the current
        // alpha rather than the starting one, so successive frames compound.
        float rate = 1f - (mElapsedTime / fadeOutTime);

        if (rate < 0)
            rate = 0f;

        foreach (tk2dBaseSprite sp in sprites)
        {
            Color c = sp.color;
            sp.color = new Color(c.r, c.g, c.b, c.a * rate);
        }

        foreach (tk2dTextMesh text in texts)
        {
            Color c = text.color;
            text.color = new Color(c.r, c.g, c.b, c.a * rate);
            // Commit makes the text mesh rebuild with the new color.
            text.Commit();
        }
    }

    public void StartFadeOut(Action handle, bool stopMusic)
    {
        if (stopMusic)
        {
            SoundManager.Instance.StopMusic(fadeOutTime);
        }

        // Collected when the fade starts, so children added later are not faded.
        sprites = GetComponentsInChildren<tk2dBaseSprite>();
        texts = GetComponentsInChildren<tk2dTextMesh>();

        mSceneHandle = handle;
        mIsClosing = true;
    }
}
