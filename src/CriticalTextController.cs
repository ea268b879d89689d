/*
 * Plays a two-stage pop for a critical-hit marker. Show plays the sound clip and starts the first
 * stage, in which sprite B grows from scale 1 to 1.6 while fading out. When that stage ends,
 * sprite A does the same. After that the object goes to GameFactory.DestroyGameText. Both stages
 * share one timer. Update calls FadeAnimation right after ShowedAnimation, so the second stage
 * starts in the same frame the first one ends.
 */
using UnityEngine;

public class CriticalTextController : GameTextController
{
    #region public
    public GameObject spriteObjectA;
    public GameObject spriteObjectB;
    #endregion

    #region private
    private tk2dCustomSprite spriteA;
    private tk2dCustomSprite spriteB;
    private bool isShowedAnimation = false;
    private bool isFadeAnimation = false;
    private float animationTimer = 0.0f;
    private float animationTime = 0.4f;
    public AudioClip se;
    #endregion

    // Use this for initialization
    void Awake()
    {
        // Both assigned GameObjects must carry a tk2dCustomSprite, or the later color and scale
        // writes fail.
        spriteA = spriteObjectA.GetComponent<tk2dCustomSprite>();
        spriteB = spriteObjectB.GetComponent<tk2dCustomSprite>();
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        ShowedAnimation(deltaTime);
        FadeAnimation(deltaTime);
    }

    void ShowedAnimation(float deltaTime)
    {
        if (!isShowedAnimation)
        {
            return;
        }

        animationTimer += deltaTime;

        if (animationTimer < animationTime)
        {
            // A quarter sine eases the stage out over 0.4 s. For example, at 0.2 s t = sin 45° ≈
            // 0.71, which gives alpha ≈ 0.29 and scale ≈ 1.43.
            float t = Mathf.Sin(90 * (animationTimer / animationTime) * Mathf.Deg2Rad);
            float t2 = Mathf.Lerp(1.0f, 0.0f, t);
            float scale = Mathf.Lerp(1.0f, 1.6f, t);
            spriteB.color = new Color(1.0f, 1.0f, 1.0f, t2);
            spriteB.scale = new Vector3(scale, scale, 1.0f);
        }
        else
        {
            // Sprite B stays invisible at scale 1 while sprite A animates. It only turns white
            // again when the fade stage finishes.
            spriteB.color = Color.clear;
            spriteB.scale = Vector3.one;
            animationTimer = 0.0f;
            isShowedAnimation = false;
            // The timer is reset to zero so that FadeAnimation, run later in this same Update,
            // measures its own 0.4 s from scratch.
            isFadeAnimation = true;
        }
    }

    void FadeAnimation(float deltaTime)
    {
        if (!isFadeAnimation)
        {
            return;
        }

        animationTimer += deltaTime;

        if (animationTimer < animationTime)
        {
            float t = Mathf.Sin(90 * (animationTimer / animationTime) * Mathf.Deg2Rad);
            float t2 = Mathf.Lerp(1.0f, 0.0f, t);
            float scale = Mathf.Lerp(1.0f, 1.6f, t);
            spriteA.color = new Color(1.0f, 1.0f, 1.0f, t2);
            spriteA.scale = new Vector3(scale, scale, 1.0f);
        }
        else
        {
            // Both sprites are put back to opaque white at scale 1, so the object is left in its
            // resting look when it is released.
            spriteA.color = Color.white;
            spriteA.scale = Vector3.one;
            spriteB.color = Color.white;
            animationTimer = 0.0f;
            isFadeAnimation = false;
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }

    public void Show()
    {
        animationTimer = 0.0f;
        isShowedAnimation = true;
        SoundManager.Instance.PlayOneShot(se);
    }
}
