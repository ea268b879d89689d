/*
 * Shows a dodge label. Show plays the sound and holds every child sprite fully opaque for 0.3 s,
 * and then calls Hide. Hide fades the sprites out over 0.2 s while Anchor rises 30 units. After
 * that the object goes to GameFactory.DestroyGameText. Both phases share animationTimer.
 * HideAnimation runs after ShowAnimation in Update, so the fade begins in the same frame the hold
 * ends.
 */
using UnityEngine;

public class DodgeTextController : GameTextController
{
    #region public
    public GameObject Anchor;
    public AudioClip SE;
    #endregion

    #region private
    private tk2dCustomSprite[] sprites;
    private bool isShowAnimation = false;
    private bool isHideAnimation = false;
    private float animationTimer = 0.0f;
    private float showAnimationTime = 0.1f*3.0f;
    private float hideAnimationTime = 0.1f*2.0f;
    private float moveLength = 30;
    #endregion

    // Use this for initialization
    void Awake()
    {
        // The sprites are collected once here, so sprites added under this object later are not
        // recolored.
        sprites = gameObject.GetComponentsInChildren<tk2dCustomSprite>();
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        ShowAnimation(deltaTime);
        HideAnimation(deltaTime);
    }

    void ShowAnimation(float deltaTime)
    {
        if (!isShowAnimation)
        {
            return;
        }

        animationTimer += deltaTime;

        if (animationTimer < showAnimationTime)
        {
            // Both branches set the same opaque color, so this phase is only a timed hold.
            SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
        }
        else
        {
            SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
            isShowAnimation = false;
            Hide();
        }
    }
    void HideAnimation(float deltaTime)
    {
        if (!isHideAnimation)
        {
            return;
        }

        animationTimer += deltaTime;

        if (animationTimer < hideAnimationTime)
        {
            // For example, at 0.1 s t ≈ 0.71, which gives alpha ≈ 0.29 with the anchor about 21
            // units up.
            float t = Mathf.Sin(90 * (animationTimer / hideAnimationTime) * Mathf.Deg2Rad);
            SetColor(new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(1.0f, 0.0f, t)));
            Anchor.transform.localPosition = new Vector3(0, moveLength * t, 0);
        }
        else
        {
            SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
            Anchor.transform.localPosition = new Vector3(0, moveLength, 0);
            isHideAnimation = false;
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }

    void SetColor(Color color)
    {
        foreach (tk2dCustomSprite obj in sprites)
        {
            obj.color = color;
        }
    }

    #region public
    public void Show()
    {
        SoundManager.Instance.PlayOneShot(SE);
        animationTimer = 0.0f;
        isShowAnimation = true;
    }

    /// <summary>
    /// Resetting the shared timer makes the 0.2 s fade count from this call.
    /// </summary>
    public void Hide()
    {
        animationTimer = 0.0f;
        isHideAnimation = true;
    }
    #endregion
}
