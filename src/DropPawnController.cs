/*
 * Plays a pawn's appearance and disappearance as small per-frame step sequences. In starts a
 * three-step entrance: the pawn fades in while rising and stretching, drops back to rest, then
 * makes one small hop. Out starts a two-step squash then stretch while the shadow fades. Update
 * advances both runs by Time.deltaTime. Each step runs while the shared timer is under its
 * duration, then resets the timer and moves animState on. Both runs share animState and the two
 * timer fields. Build must come before In, which picks the sprite from the stored rarity.
 */
using System;
using UnityEngine;

public class DropPawnController : MonoBehaviour
{
    public GameObject pawnObj;
    private tk2dSprite pawnSprite;
    public GameObject shadowObj;
    private tk2dSprite shadowSprite;

    /// <summary>
    /// Entrance durations in seconds, indexed by animState, 0.68 s in total; the length must match
    /// the three step functions listed in InAnimation.
    /// </summary>
    private readonly float[] inAnimTime = { 0.3f, 0.18f, 0.2f };
    /// <summary>
    /// Exit durations indexed by animState, 0.2 s in total, matching the two step functions in
    /// OutAnimation.
    /// </summary>
    private readonly float[] outAnimTime = { 0.1f, 0.1f };

    /// <summary>
    /// Each callback is invoked once when its run finishes and is then cleared.
    /// </summary>
    private Action inEnd;
    private Action outEnd;

    private bool isInAnimation;
    private bool isOutAnimation;

    /// <summary>
    /// Seconds elapsed in the current step; each step's end branch resets it to zero.
    /// </summary>
    private float animationTimer;
    /// <summary>
    /// Duration of the current step, re-read from the table every frame.
    /// </summary>
    private float animationTime;
    private int animState;

    private Vector3 pawnDefPos = new Vector3(0.0f, 0.0f, -0.1f);
    private Vector3 shadowDefPos = Vector3.zero;

    private GameUtility.RarityRank rarityRank;

    private delegate void PawnAnimAction();

    /// <summary>
    /// Stops both runs without invoking or clearing a pending callback; In and Out reset the step
    /// and timer when they start again.
    /// </summary>
    private void OnDisable()
    {
        isInAnimation = false;
        isOutAnimation = false;
    }

    /// Use this for initialization
    void Awake()
    {
        // The pawn's sprite may sit on a child object, while the shadow's sprite must be on the
        // shadow object itself.
        pawnSprite = pawnObj.GetComponentInChildren<tk2dSprite>();
        shadowSprite = shadowObj.GetComponent<tk2dSprite>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;

        // Both calls run every frame, but each returns at once unless its flag is set.
        InAnimation(deltaTime);
        OutAnimation(deltaTime);
    }

    private void InAnimation(float deltaTime)
    {
        if (isInAnimation == false)
        {
            return;
        }

        // The duration is read before the timer advances, so on the frame after a step ends the
        // next step's duration is used.
        animationTime = inAnimTime[animState];
        animationTimer += deltaTime;

        PawnAnimAction[] animAction = { InAnim00, InAnim01, InAnim02 };
        PawnAnimAction pawnAnim = animAction[animState];

        if (pawnAnim != null)
        {
            pawnAnim();
        } 
    }

    private void InAnim00()
    {
        // The frame that crosses the duration takes the end branch instead of drawing, and any
        // leftover time is discarded.
        if (animationTimer < animationTime)
        {
            // A quarter sine eases out from 0 to 1. Halfway through, rate = sin 45° ≈ 0.707, so
            // the pawn is about 14.1 units up, and the scale is about 0.48 by 1.12.
            float rate = Mathf.Sin(90.0f * animationTimer / animationTime * Mathf.Deg2Rad);

            float pawnDestPosY = Mathf.Lerp(0.0f, 20.0f, rate);
            float pawnDestScaleX = Mathf.Lerp(0.2f, 0.6f, rate);
            float pawnDestScaleY = Mathf.Lerp(0.2f, 1.5f, rate);

            float shadowDestScaleXY = Mathf.Lerp(0.0f, 0.5f, rate);

            pawnSprite.color = new Color(1.0f, 1.0f, 1.0f, rate);
            pawnObj.transform.localScale = new Vector3(pawnDestScaleX, pawnDestScaleY, 1.0f);
            pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + pawnDestPosY, pawnDefPos.z);

            shadowSprite.color = new Color(1.0f, 1.0f, 1.0f, rate);
            shadowSprite.scale = Vector3.one * shadowDestScaleXY;
        }
        else
        {
            // Snaps to full opacity because the last frame that was drawn can stop with rate below
            // 1.
            pawnSprite.color = Color.white;
            shadowSprite.color = Color.white;

            animationTimer = 0.0f;
            animState += 1;
        }
    }

    private void InAnim01()
    {
        if (animationTimer < animationTime)
        {
            // One minus cosine eases in. Halfway through, rate ≈ 0.293, so the height is Lerp(20,
            // 0, 0.293) ≈ 14.1.
            float rate = (1.0f - Mathf.Cos(90.0f * animationTimer / animationTime * Mathf.Deg2Rad));

            float pawnDestPosY = Mathf.Lerp(20.0f, 0.0f, rate);
            float pawnDestScaleX = Mathf.Lerp(0.6f, 1.0f, rate);
            float pawnDestScaleY = Mathf.Lerp(1.5f, 1.0f, rate);
            float shadowDestScaleXY = Mathf.Lerp(0.5f, 1.0f, rate);

            pawnObj.transform.localScale = new Vector3(pawnDestScaleX, pawnDestScaleY, 1.0f);
            pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + pawnDestPosY, pawnDefPos.z);
            shadowSprite.scale = Vector3.one * shadowDestScaleXY;
        }
        else
        {
            // Snaps to the exact rest pose so the hop step starts from scale 1 and the default
            // position.
            pawnObj.transform.localScale = Vector3.one;
            pawnObj.transform.localPosition = pawnDefPos;
            shadowSprite.scale = Vector3.one;

            animationTimer = 0.0f;
            animState += 1;
        }
    }

    private void InAnim02()
    {
        if (animationTimer < animationTime)
        {
            // A half sine goes 0 → 1 → 0, so the pawn rises to 20 units at the midpoint and lands
            // again while the shadow shrinks to 0.5 and regrows.
            float rate = Mathf.Sin(180.0f * animationTimer / animationTime * Mathf.Deg2Rad);

            float pawnDestPosY = Mathf.Lerp(0.0f, 20.0f, rate);
            float shadowDestScaleXY = Mathf.Lerp(1.0f, 0.5f, rate);

            pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + pawnDestPosY, pawnDefPos.z);
            shadowSprite.scale = Vector3.one * shadowDestScaleXY;
        }
        else
        {
            pawnObj.transform.localPosition = pawnDefPos;
            shadowSprite.scale = Vector3.one;

            animationTimer = 0.0f;
            // The flag is cleared and the step reset before the callback runs.
            animState = 0;

            isInAnimation = false;

            if(inEnd != null)
            {
                inEnd();
                inEnd = null;
            }
        }
    }

    private void OutAnimation(float deltaTime)
    {

        if (isOutAnimation == false)
        {
            return;
        }

        // The exit table has two entries, so animState must be 0 or 1 here; Out resets it to 0.
        animationTime = outAnimTime[animState];
        animationTimer += deltaTime;

        PawnAnimAction[] animAction = { OutAnim00, OutAnim01};
        PawnAnimAction pawnAnim = animAction[animState];

        if (pawnAnim != null)
        {
            pawnAnim();
        } 
    }

    private void OutAnim00()
    {
        if (animationTimer < animationTime)
        {
            // The pawn squashes to 0.6 height while the shadow widens to 1.2 on x only.
            float rate = Mathf.Sin(90.0f * animationTimer / animationTime * Mathf.Deg2Rad);

            float pawnDestScaleY = Mathf.Lerp(1.0f, 0.6f, rate);
            float shadowDestScale = Mathf.Lerp(1.0f, 1.2f, rate);

            pawnObj.transform.localScale = new Vector3(1.0f, pawnDestScaleY, 1.0f);
            shadowSprite.scale = new Vector3(shadowDestScale, 1.0f, 1.0f);
        }
        else
        {
            animationTimer = 0.0f;
            animState += 1;
        }
    }

    private void OutAnim01()
    {
        if (animationTimer < animationTime)
        {
            float rate = Mathf.Sin(90.0f * animationTimer / animationTime * Mathf.Deg2Rad);

            float pawnDestScaleX = Mathf.Lerp(1.0f, 0.6f, rate);
            float pawnDestScaleY = Mathf.Lerp(0.6f, 1.1f, rate);
            float shadowDestScale = Mathf.Lerp(1.2f, 0.8f, rate);

            pawnObj.transform.localScale = new Vector3(pawnDestScaleX, pawnDestScaleY, 1.0f);
            // The shadow fades out as the pawn narrows and stretches upward.
            shadowSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - rate);
            shadowSprite.scale = new Vector3(shadowDestScale, 1.0f, 1.0f);
        }
        else
        {
            // Holds the stretched end pose; the shadow keeps the alpha from the last frame that
            // was drawn.
            pawnObj.transform.localScale = new Vector3(0.6f, 1.1f, 1.0f);

            animationTimer = 0.0f;
            animState = 0;

            isOutAnimation = false;

            if(outEnd != null)
            {
                outEnd();
                outEnd = null;
            }
        }
    }

    public void Build(GameUtility.RarityRank _rarityRank)
    {
        rarityRank = _rarityRank;
        // The object stays hidden until In reactivates it.
        this.gameObject.SetActive(false);
    }

    public void In(Action _inEnd)
    {
        // A repeat call during a run is ignored, and the first callback is kept.
        if (isInAnimation == true)
        {
            return;
        }

        if (this.gameObject.activeSelf == false)
        {
            this.gameObject.SetActive(true);
        }

        inEnd = _inEnd;

        // The sprite name carries the rank as a two-digit number, e.g. rank value 3 gives
        // "pawn_l03".
        pawnSprite.spriteId = pawnSprite.GetSpriteIdByName(string.Format("pawn_l{0:D2}", (int)rarityRank));
        // Sets the pose InAnim00 starts from: pawn and shadow invisible, pawn at scale 0.2, shadow
        // at scale 0.
        pawnSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        pawnObj.transform.localScale = Vector3.one * 0.2f;
        pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y, pawnDefPos.z);
        shadowSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        shadowSprite.scale = Vector3.one * 0.0f;

        animState = 0;
        animationTimer = 0.0f;
        isInAnimation = true;
    }

    public void Out(Action _outEnd)
    {
        if (isOutAnimation == true)
        {
            return;
        }

        // Out does not reset the pose; OutAnim00 lerps from scale 1, which InAnim01 leaves behind.
        outEnd = _outEnd;

        animState = 0;
        animationTimer = 0.0f;
        isOutAnimation = true;
    }
}
