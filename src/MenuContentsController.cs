/*
 * Runs a menu screen's intro and outro: on start it plays the field music and fades the mask in.
 * StartFadeOut collects child sprites, texts and animations, and Update then lowers their alpha
 * over fadeOutTime seconds before calling the scene handler once.
 */
using UnityEngine;

public class MenuContentsController : MonoBehaviour
{
    private readonly string TAG = "MenuContentsController";

    public float fadeOutTime;

    private bool mIsClosing;
    private float mElapsedTime;
    private System.Action mSceneHandle;

    public GameObject fadeObject;
    private FadeMaskController fadeMask;

    private tk2dBaseSprite[] sprites;
    private tk2dTextMesh[]   texts;
    private AnimationController[] anims;

    void Awake(){
        fadeMask = fadeObject.GetComponent<FadeMaskController> ();
    }

	// Use this for initialization
	void Start ()
    {
        PlayMusic();
        StartFadeIn();
	}

    private void PlayMusic()
    {
        SoundManager.Instance.PlayMusic("BM_Field_Master");
    }

    // Update is called once per frame
    void Update()
    {
        if (mIsClosing == false)
        {
            return;
        }

        // The handler runs on the first frame elapsed time passes fadeOutTime, then the closing
        // state resets so it fires only once.
        if (fadeOutTime < mElapsedTime)
        {
            if (mSceneHandle != null)
            {
                mSceneHandle();
            }
            mSceneHandle = null;
            mIsClosing = false;
            mElapsedTime = 0;
        }
        else
        {
            mElapsedTime += Time.deltaTime;
            // E.g. fadeOutTime 0.5 with 0.25 s elapsed gives 0.5; past the end it is clamped to 0.
            float alpha = 1f - (mElapsedTime / fadeOutTime);
            if (0f > alpha) alpha = 0f;
            foreach( tk2dBaseSprite sprite in sprites ){
                Color color = sprite.color;
                // Multiplies the current alpha every frame, so the fade compounds: frames at 0.9
                // then 0.8 leave 0.72 of the start.
                sprite.color = new Color( color.r, color.g, color.b, (color.a) * alpha );
            }
            foreach( tk2dTextMesh text in texts ) {
                Color color = text.color;
                text.color = new Color( color.r, color.g, color.b, (color.a) * alpha );
                text.Commit();
            }
            foreach (AnimationController anim in anims) {
                // Animations are tinted white with the plain alpha rather than a multiplied one.
                anim.SetColor( new Color( 1, 1, 1, alpha ) );
            }
        }
    }

    // クローズ開始
    public void StartFadeOut(System.Action handle)
    {
        // Children are gathered here, so objects added after this call do not fade.
        sprites = GetComponentsInChildren<tk2dBaseSprite>();
        texts = GetComponentsInChildren<tk2dTextMesh>();
        anims = GetComponentsInChildren<AnimationController>();
        mSceneHandle = handle;
        mIsClosing = true;
    }
    
    // フェードイン開始
    private void StartFadeIn()
    {
        fadeMask.FadeIn(null);
    }
}
