/*
 * Plays a card's reveal in three timed keyframes: it unfolds while fading in, drops into place,
 * then makes a small hop. After that it calls the finish handler once. Show sets the durations and
 * arms the state, and Update dispatches each frame by state and keyframe. Start makes every child
 * sprite fully transparent, so the card stays hidden until shown.
 */
using UnityEngine;

public class ResultUnitCardController : MonoBehaviour
{
    ResultUnitCardHandler showFinish;

    public GameObject faceObj;
    tk2dCustomSprite faceSprite;
    public GameObject attrObj;
    tk2dCustomSprite attrSprite;
    public GameObject frameObj;
    tk2dCustomSprite frameSprite;

    /// <summary>
    /// Per-keyframe durations in seconds, filled by Show. The keyframe index selects both the entry
    /// here and the handler.
    /// </summary>
    float[] showAnimationTime;

    float animationTimer;
    int keyFrame;

    enum AnimState
    {
        None = 0,
        Show,
        Hide,
    }

    private AnimState animState = AnimState.None;

    delegate void AnimationHandler(float deltaTime);

    tk2dBaseSprite[] sprites;

    void Awake()
    {
        faceSprite = faceObj.GetComponent<tk2dCustomSprite>();
        attrSprite = attrObj.GetComponent<tk2dCustomSprite>();
        frameSprite = frameObj.GetComponent<tk2dCustomSprite>();
        // All child sprites are collected so that SetAlpha fades the whole card together.
        sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
    }

    // Use this for initialization
    void Start()
    {
        SetAlpha(0f);
    }

    // Update is called once per frame
    void Update()
    {
        // Only the Show state has a handler, so the None and Hide states do nothing.
        AnimationHandler[] animationTable = new AnimationHandler[]
        {
            null,
            ShowAnimation,
            null,
        };

        AnimationHandler handler = animationTable[(int)animState];
        if (handler != null)
        {
            handler(Time.deltaTime);
        }
    }

    void ShowAnimation(float deltaTime)
    {
        AnimationHandler[] animationTalbe = new AnimationHandler[]
        {
            ShowAnimation01,
            ShowAnimation02,
            ShowAnimation03
        };

        AnimationHandler handler = animationTalbe[keyFrame];
        if (handler != null)
        {
            handler(deltaTime);
        }
    }

    /// <summary>
    /// Over the first duration, the card widens from 0 to 1.1, rises from 60 to 74 and fades in,
    /// all on a sine ease-out.
    /// </summary>
    void ShowAnimation01(float deltaTime)
    {
        animationTimer += deltaTime;

        float akt = showAnimationTime[keyFrame];

        if (animationTimer < akt)
        {
            float ratio = Mathf.Sin(90 * animationTimer / akt * Mathf.Deg2Rad);
            float pos = Mathf.Lerp(60f, 74f, ratio);
            float scaleX = Mathf.Lerp(0f, 1.1f, ratio);
            float scale = Mathf.Lerp(1f, 1.1f, ratio);

            gameObject.transform.localScale = new Vector3(scaleX, scale, 1f);
            gameObject.transform.localPosition = new Vector3(0f, pos, 0f);

            SetAlpha(ratio);
        }
        else
        {
            gameObject.transform.localScale = Vector3.one * 1.1f;
            gameObject.transform.localPosition = new Vector3(0f, 74f, 0f);
            SetAlpha(1f);

            animationTimer = 0f;
            keyFrame++;
        }
    }

    void ShowAnimation02(float deltaTime)
    {
        animationTimer += deltaTime;

        float akt = showAnimationTime[keyFrame];

        if (animationTimer < akt)
        {
            // This eases in: 1 - sin(90° + 90° * t/T). Halfway through, the ratio is about 0.293,
            // so the card sits near 52.
            float ratio = 1f - Mathf.Sin((90 + 90 * animationTimer / akt) * Mathf.Deg2Rad);
            float pos = Mathf.Lerp(74f, 0f, ratio);
            float scale = Mathf.Lerp(1.1f, 1f, ratio);

            gameObject.transform.localScale = Vector3.one * scale;
            gameObject.transform.localPosition = new Vector3(0f, pos, 0f);
        }
        else
        {
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;
            animationTimer = 0f;
            keyFrame++;
        }
    }

    void ShowAnimation03(float deltaTime)
    {
        animationTimer += deltaTime;

        float akt = showAnimationTime[keyFrame];

        if (animationTimer < akt)
        {
            // sin(0..180°) rises and falls, so the card peaks at 18 halfway through and ends back
            // at 0.
            float ratio = Mathf.Sin(180 * animationTimer / akt * Mathf.Deg2Rad);
            float pos = Mathf.Lerp(0f, 18f, ratio);

            gameObject.transform.localPosition = new Vector3(0, pos, 0);
        }
        else
        {
            gameObject.transform.localPosition = Vector3.zero;
            // The keyframe and timer reset before the state returns to None, so a later Show
            // starts cleanly.
            keyFrame = 0;
            animationTimer = 0f;
            animState = AnimState.None;

            if(showFinish != null)
            {
                showFinish();
                showFinish = null;
            }
        }
    }


    void SetAlpha(float alpha)
    {
        foreach (var t in sprites)
        {
            t.color = new Color(1f, 1f, 1f, alpha);
        }
    }

    /// <summary>
    /// The three sprite references are cached in Awake, so Build must run after it.
    /// </summary>
    public void Build(UnitModel model)
    {
        faceSprite.SetSprite(UnitFactory.Instance.GetUnitIconSprite(model.Id),
                                            model.FaceFileName);
        frameSprite.spriteId = frameSprite.GetSpriteIdByName(
                                model.FrameFileName);
        attrSprite.spriteId = attrSprite.GetSpriteIdByName(
                                GameUtility.AttrFileName(model.Attr));

    }

    /// <summary>
    /// The durations are 0.2 s, 0.1 s and 0.13 s for the three keyframes. A call during a running
    /// reveal restarts it from the first keyframe with the new handler.
    /// </summary>
    public void Show(ResultUnitCardHandler m)
    {
        showAnimationTime = new float[]
        {
            0.2f,0.1f,0.13f
        };
        showFinish = m;
        animationTimer = 0f;
        keyFrame = 0;
        animState = AnimState.Show;
    }

    public delegate void ResultUnitCardHandler();
}
