/*
 * Drives a pawn's evolution effects through four separate per-frame runs on the same two sprites.
 * Play fades in a dark-tinted pawn and squashes and stretches it. It then starts a jump run that
 * carries the pawn along a curve to the end position given to Build, blending its colour to white.
 * The main run waits for the landing, then plays two bounces and calls playEnd. PlayOpen runs a
 * four-step open sequence (rise, tilt, repeated shaking hover, then grow and fade), optionally
 * preceded by a four-step entrance, and FadeOut lifts and fades the pawn. PawnAnimation and
 * OpenPawnAnimation share pawnAnimState and the pawn timer fields.
 */
using System;
using UnityEngine;

public class EvoPawnController : MonoBehaviour
{
    public GameObject pawnObj;
    private tk2dSprite pawnSprite;
    public GameObject shadowObj;
    private tk2dSprite shadowSprite;

    /// <summary>
    /// Played once, at the moment the jump run starts.
    /// </summary>
    public AudioClip jumpSE;

    /// <summary>
    /// Dark tint the pawn fades in with; the jump blends it back to white.
    /// </summary>
    private Color pColor = new Color(0.172f, 0.125f, 0.368f);

    private bool isPawnAnimation;
    private float pawnAnimationTimer;
    private float pawnAnimationTime;

    private bool isPawnJumpAnimation;
    private float pawnJumpAnimationTimer;
    /// <summary>
    /// Fixed in Awake from three of the main step durations.
    /// </summary>
    private float pawnJumpAnimationTime;

    private bool isFadeOutAnimation;
    private float fadeOutAnimationTimer;
    /// <summary>
    /// FadeOut lasts 0.2 s.
    /// </summary>
    private float fadeOutAnimationTime = 0.2f;

    private Action playEnd;
    private Action fadeEnd;
    private Action openEnd;
    /// <summary>
    /// Invoked once, when the pawn reaches the top of the first open step.
    /// </summary>
    private Action openEffIn;

    /// <summary>
    /// Durations for PawnAnim00 to PawnAnim06, indexed by pawnAnimState, 0.86 s before any waiting
    /// for the jump.
    /// </summary>
    private float[] pawnAnimTime = { 0.16f, 0.1f, 0.1f, 0.1f, 0.2f, 0.1f, 0.1f };

    private int pawnAnimState;
    private Vector3 pawnEndPos = Vector3.zero;
    /// <summary>
    /// Control point for the jump curve, recomputed by each Play.
    /// </summary>
    private Vector3 offCurve = Vector3.zero;

    private bool isOpenPawnAnimation;

    /// <summary>
    /// Durations for the four open steps; the 0.55 s hover step repeats, so the whole sequence
    /// takes well over its sum.
    /// </summary>
    private float[] openPawnAnimTime = { 0.6f, 0.1f, 0.55f, 0.2f };
    /// <summary>
    /// Durations for the four entrance steps; the last 0.2 s is a pause with no motion.
    /// </summary>
    private float[] openPawnInAnimTime = { 0.3f, 0.1f, 0.2f, 0.2f };

    /// <summary>
    /// Landing position from Build; Play copies it into the shadow position and pawnEndPos.
    /// </summary>
    private Vector3 endPos;

    /// <summary>
    /// Extra passes of the hover step: with 3, the step runs four times, 4 × 0.55 = 2.2 s.
    /// </summary>
    private readonly int openPawnAnim03Cnt = 3;
    /// <summary>
    /// Number of half swings of the shake in each hover pass.
    /// </summary>
    private readonly int openPawnAnim03ShakeCnt = 4;
    private int openPawnAnim03Counter;

    /// <summary>
    /// Rest position captured by PlayOpen; the open steps offset from it.
    /// </summary>
    private Vector3 pawnDefPos = Vector3.zero;
    private Vector3 shadowDefPos = Vector3.zero;

    private GameUtility.RarityRank rarityRank;

    /// <summary>
    /// When true, OpenPawnAnimation first uses the entrance table; OpenPawnInAnim04 clears it so
    /// the same state index then walks the open table.
    /// </summary>
    private bool onInAnim;

    private delegate void PawnAnimAction();

    void Awake()
    {
        pawnSprite = pawnObj.GetComponentInChildren<tk2dSprite>();
        shadowSprite = shadowObj.GetComponent<tk2dSprite>();

        // Indices 2 to 4 give 0.1 + 0.1 + 0.2 = 0.4 s. The jump starts when index 2 ends, so it
        // outlasts steps 3 and 4 (0.3 s), and PawnAnim05 waits for it.
        pawnJumpAnimationTime = pawnAnimTime[2] + pawnAnimTime[3] + pawnAnimTime[4]; 
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        // PawnAnimation runs first, so the jump flag set in PawnAnim02 is acted on in the same
        // frame.
        PawnAnimation(deltaTime);
        PawnJumpAnimation(deltaTime);
        FadeOutAnimation(deltaTime);
        OpenPawnAnimation(deltaTime);
    }

    private void PawnAnimation(float deltaTime)
    {
        if (isPawnAnimation == false)
        {
            return;
        }

        // The duration is read before the timer advances, so a step that just ended hands its next
        // frame to the new step's duration.
        pawnAnimationTime = pawnAnimTime[pawnAnimState];
        pawnAnimationTimer += deltaTime;

        PawnAnimAction[] animAction = { PawnAnim00, PawnAnim01, PawnAnim02, PawnAnim03, PawnAnim04, PawnAnim05, PawnAnim06 };
        PawnAnimAction pawnAnim = animAction[pawnAnimState];

        if (pawnAnim != null)
        {
            pawnAnim();
        }
    }

    private void PawnAnim00()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            // SmoothStep eases the tint's alpha in, with no overshoot, over 0.16 s.
            var ratio = Mathf.SmoothStep(0.0f, 1.0f, (pawnAnimationTimer / pawnAnimationTime));
            pawnSprite.color = new Color(pColor.r, pColor.g, pColor.b, ratio);
        }
        else
        {
            pawnSprite.color = new Color(pColor.r, pColor.g, pColor.b, 1.0f);
            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;
        }
    }

    private void PawnAnim01()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            // Squashes the pawn vertically from 0.5 to 0.25 while its width stays 0.5.
            float rate = Mathf.Sin(90.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad);

            float pawnDestScaleY = Mathf.Lerp(0.5f, 0.25f, rate);

            pawnObj.transform.localScale = new Vector3(0.5f, pawnDestScaleY, 1.0f);
        }
        else
        {
            pawnObj.transform.localScale = new Vector3(0.5f, 0.25f, 1.0f);
            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;
        }
    }

    private void PawnAnim02()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            // Eases in to a tall, narrow 0.25 by 0.5 shape just before take-off.
            float rate = (1.0f - Mathf.Cos(90.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad));

            float pawnDestScaleX = Mathf.Lerp(0.5f, 0.25f, rate);
            float pawnDestScaleY = Mathf.Lerp(0.25f, 0.5f, rate);

            pawnObj.transform.localScale = new Vector3(pawnDestScaleX, pawnDestScaleY, 1.0f);
        }
        else
        {
            pawnObj.transform.localScale = new Vector3(0.25f, 0.5f, 1.0f);
            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;

            // Starts the jump run; from here it moves the pawn and changes its colour, while the
            // following steps only change the scale and shadow.
            pawnJumpAnimationTimer = 0.0f;
            SoundManager.Instance.PlayOneShot(jumpSE);
            isPawnJumpAnimation = true;
        }
    }

    private void PawnAnim03()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            float rate = Mathf.Sin(90.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad);

            // During the jump the pawn grows to 0.5 by 1.0.
            float pawnDestScaleX = Mathf.Lerp(0.25f, 0.5f, rate);
            float pawnDestScaleY = Mathf.Lerp(0.5f, 1.0f, rate);

            pawnObj.transform.localScale = new Vector3(pawnDestScaleX, pawnDestScaleY, 1.0f);
        }
        else
        {
            pawnObj.transform.localScale = new Vector3(0.5f, 1.0f, 1.0f);
            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;
        }
    }

    private void PawnAnim04()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            // The pawn widens to full size while the shadow fades and grows in at the landing
            // spot.
            float rate = (1.0f - Mathf.Cos(90.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad));

            float pawnAnimScaleX = Mathf.Lerp(0.5f, 1.0f, rate);
            pawnObj.transform.localScale = new Vector3(pawnAnimScaleX, 1.0f, 1.0f);

            float shadowDestScaleXY = Mathf.Lerp(0.0f, 1.0f, rate);
            shadowSprite.color = new Color(1.0f, 1.0f, 1.0f, rate);
            shadowSprite.scale = Vector3.one * shadowDestScaleXY;
        }
        else
        {
            pawnObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            shadowSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            shadowSprite.scale = Vector3.one;
            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;
        }
    }

    private void PawnAnim05()
    {
        // While the jump is still flying, the timer is held at zero so the first bounce starts
        // only after landing, with a full 0.1 s.
        if (isPawnJumpAnimation == true)
        {
            pawnAnimationTimer = 0.0f;
            return;
        }

        if (pawnAnimationTimer < pawnAnimationTime)
        {
            // A half sine lifts the pawn to 40 units above the landing point and back.
            float rate = Mathf.Sin(180.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad);

            float pawnDestPosY = Mathf.Lerp(0.0f, 40.0f, rate);

            pawnObj.transform.localPosition = new Vector3(pawnEndPos.x, pawnEndPos.y + pawnDestPosY, pawnEndPos.z);

        }
        else
        {
            pawnObj.transform.localPosition = pawnEndPos;

            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;
        }
    }

    private void PawnAnim06()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            float rate = Mathf.Sin(180.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad);

            // The second bounce is half as high, 20 units, and ends the main run.
            float pawnDestPosY = Mathf.Lerp(0.0f, 20.0f, rate);

            pawnObj.transform.localPosition = new Vector3(pawnEndPos.x, pawnEndPos.y + pawnDestPosY, pawnEndPos.z);
        }
        else
        {
            pawnObj.transform.localPosition = pawnEndPos;

            pawnAnimationTimer = 0.0f;
            pawnAnimState = 0;

            // The flag is cleared and the state reset before playEnd runs.
            isPawnAnimation = false;

            if(playEnd != null)
            {
                playEnd();
                playEnd = null;
            }
        }
    }

    private void PawnJumpAnimation(float deltaTime)
    {
        if (isPawnJumpAnimation == false)
        {
            return;
        }

        pawnJumpAnimationTimer += deltaTime;

        if (pawnJumpAnimationTimer < pawnJumpAnimationTime)
        {
            // Eases out along the curve from the origin to pawnEndPos through offCurve. At rate
            // 0.5 the red channel is Lerp(0.172, 1, 0.5) = 0.586.
            float rate = (Mathf.Sin(90.0f * pawnJumpAnimationTimer / pawnJumpAnimationTime * Mathf.Deg2Rad));
            Vector3 pos = GameUtility.BSplineCurve(Vector3.zero, pawnEndPos, offCurve, rate);
            pawnObj.transform.localPosition = pos;

            var r = Mathf.Lerp(pColor.r, 1.0f, rate);
            var g = Mathf.Lerp(pColor.g, 1.0f, rate);
            var b = Mathf.Lerp(pColor.b, 1.0f, rate);
            pawnSprite.color = new Color(r, g, b, 1.0f);
        }
        else
        {
            // Snaps to the exact landing point and pure white, since the last frame that was drawn
            // stops short.
            pawnObj.transform.localPosition = pawnEndPos;
            pawnSprite.color = Color.white;
            pawnJumpAnimationTimer = 0.0f;
            isPawnJumpAnimation = false;
        }
    }

    private void FadeOutAnimation(float deltaTime)
    {
        if (isFadeOutAnimation == false)
        {
            return;
        }

        fadeOutAnimationTimer += deltaTime;

        if (fadeOutAnimationTimer < fadeOutAnimationTime)
        {
            float rate = (Mathf.Sin(90.0f * fadeOutAnimationTimer / fadeOutAnimationTime * Mathf.Deg2Rad));

            // Lifts the pawn up to 80 units above pawnEndPos, which only Play sets, while the pawn
            // and shadow fade and the shadow shrinks to zero.
            float posY = Mathf.Lerp(0.0f, 80.0f, rate);

            pawnObj.transform.localPosition = new Vector3(pawnEndPos.x, pawnEndPos.y + posY, pawnEndPos.z);
            pawnSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - rate);
            shadowSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - rate);
            shadowSprite.scale = Vector3.one * (1.0f - rate);
        }
        else
        {
            // The sprites keep the last alpha that was drawn; nothing restores them here.
            fadeOutAnimationTimer = 0.0f;
            isFadeOutAnimation = false;

            if(fadeEnd != null)
            {
                fadeEnd();
                fadeEnd = null;
            }
        }
    }

    private void OpenPawnAnimation(float deltaTime)
    {
        if (isOpenPawnAnimation == false)
        {
            return;
        }

        // The table is chosen every frame from onInAnim, so after the entrance ends the next frame
        // continues with open step 0.
        PawnAnimAction[] animAction = null;
        if(onInAnim == true)
        {
            pawnAnimationTime = openPawnInAnimTime[pawnAnimState];
            animAction = new PawnAnimAction[] { OpenPawnInAnim01, OpenPawnInAnim02, OpenPawnInAnim03, OpenPawnInAnim04 };
        }
        else
        {
            pawnAnimationTime = openPawnAnimTime[pawnAnimState];
            animAction = new PawnAnimAction[] { OpenPawnAnim01, OpenPawnAnim02, OpenPawnAnim03, OpenPawnAnim04 };
        }
        pawnAnimationTimer += deltaTime;

        PawnAnimAction pawnAnim = animAction[pawnAnimState];

        if (pawnAnim != null)
        {
            pawnAnim();
        }
    }

    private void OpenPawnInAnim01()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            float rate = Mathf.Sin(90.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad);

            // Grows the pawn from 0.3 to 1.2 and the shadow from 0 to 0.7. Setting both colours to
            // opaque white each frame makes them appear at once instead of fading.
            float pawnDestScale = Mathf.Lerp(0.3f, 1.2f, rate);
            float shadowDestScale = Mathf.Lerp(0.0f, 0.7f, rate);

            pawnObj.transform.localScale = Vector3.one * pawnDestScale;
            shadowSprite.scale = Vector3.one * shadowDestScale;
            pawnSprite.color = Color.white;
            shadowSprite.color = Color.white;
        }
        else
        {
            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;
        }
    }

    private void OpenPawnInAnim02()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            // Rate goes 0 → 1: scale 1.2 → 1.0 and height 60 → 0, carrying on from where the
            // previous step ended.
            float rate = (1.0f - Mathf.Cos(90.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad));

            float pawnDestScale = Mathf.Lerp(1.2f, 1.0f, rate);
            float shadowDestScale = Mathf.Lerp(0.7f, 1.0f, rate);
            float pawnPosY = Mathf.Lerp(60.0f, 0.0f, rate);

            pawnObj.transform.localScale = Vector3.one * pawnDestScale;
            shadowSprite.scale = Vector3.one * shadowDestScale;
            pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + pawnPosY, pawnDefPos.z);
        }
        else
        {
            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;
        }
    }

    private void OpenPawnInAnim03()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            // A half sine makes a 20-unit hop above the rest position.
            float rate = Mathf.Sin(180.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad);

            float pawnDestPosY = Mathf.Lerp(0.0f, 20.0f, rate);

            pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + pawnDestPosY, pawnDefPos.z);
        }
        else
        {
            pawnObj.transform.localPosition = pawnDefPos;
            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;
        }
    }

    private void OpenPawnInAnim04()
    {
        // Pause step: it does nothing until the timer passes 0.2 s, then hands over to the open
        // table at index 0.
        if (pawnAnimationTimer > pawnAnimationTime)
        {
            pawnAnimationTimer = 0.0f;
            pawnAnimState = 0;
            onInAnim = false;
        }
    }

    private void OpenPawnAnim01()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            float rate = Mathf.Sin(90.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad);

            // Rises 120 units over 0.6 s while the shadow shrinks to 0.8.
            float pawnDestPosY = Mathf.Lerp(0.0f, 120.0f, rate);
            float shadowDestScale = Mathf.Lerp(1.0f, 0.8f, rate);

            pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + pawnDestPosY, pawnDefPos.z);
            shadowSprite.scale = Vector3.one * shadowDestScale;

        }
        else
        {
            pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + 120.0f, pawnDefPos.z);
            shadowSprite.scale = Vector3.one * 0.8f;

            // The effect callback fires at the top of the rise, before the tilt step begins.
            if(openEffIn != null)
            {
                openEffIn();
                openEffIn = null;
            }

            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;
        }
    }

    private void OpenPawnAnim02()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            float rate = Mathf.Sin(90.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad);

            // Tilts pawnObj to −6 degrees.
            float pawnDestRotZ = Mathf.Lerp(0.0f, -6.0f, rate);

            pawnObj.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, pawnDestRotZ));
        }
        else
        {
            pawnAnimationTimer = 0.0f;
            pawnAnimState += 1;
        }
    }

    private void OpenPawnAnim03()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            // Each pass splits into halves: the first raises the pawn from 120 to 140 and shrinks
            // the shadow from 0.8 to 0.6, and the second reverses this. At timer 0.4 of 0.55, rate
            // = (0.4 − 0.275) / 0.275 ≈ 0.455, so the height is about 130.9.
            bool isNextAnim = pawnAnimationTimer > pawnAnimationTime / 2.0f;
            float rate = isNextAnim == true ? (pawnAnimationTimer - pawnAnimationTime / 2.0f) / (pawnAnimationTime / 2.0f) : pawnAnimationTimer / (pawnAnimationTime / 2.0f);

            float pawnDestPosY = isNextAnim == true ? Mathf.Lerp(140.0f, 120.0f, rate) : Mathf.Lerp(120.0f, 140.0f, rate);
            float shadowDestScale = isNextAnim == true ? Mathf.Lerp(0.6f, 0.8f, rate) : Mathf.Lerp(0.8f, 0.6f, rate);

            // |sin(720° · t/T)| goes 0 → 1 → 0 four times per pass, swinging the angle between −6
            // and +6; at t/T = 0.125 it is +6. This rotates the sprite's own transform, not
            // pawnObj.
            float shakeRate = Mathf.Abs(Mathf.Sin((180.0f * openPawnAnim03ShakeCnt) * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad));
            float pawnDestRotZ = Mathf.Lerp(-6.0f, 6.0f, shakeRate);

            pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + pawnDestPosY, pawnDefPos.z);
            pawnSprite.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, pawnDestRotZ));
            shadowSprite.scale = Vector3.one * shadowDestScale;
        }
        else
        {
            // With a count of 3, counter values 0, 1 and 2 repeat the pass and the value 3
            // advances, so there are four passes. The reset lets the next PlayOpen repeat them
            // again.
            if(openPawnAnim03Counter < openPawnAnim03Cnt)
            {
                pawnAnimationTimer = 0.0f;
                openPawnAnim03Counter += 1;
            }
            else
            {
                openPawnAnim03Counter = 0;
                pawnAnimationTimer = 0.0f;
                pawnAnimState += 1;
            }
        }
    }

    private void OpenPawnAnim04()
    {
        if (pawnAnimationTimer < pawnAnimationTime)
        {
            float rate = Mathf.Sin(90.0f * pawnAnimationTimer / pawnAnimationTime * Mathf.Deg2Rad);

            // Grows the pawn to 1.4 while the pawn and shadow fade out together.
            float pawnDestScale = Mathf.Lerp(1.0f, 1.4f, rate);

            pawnObj.transform.localScale = Vector3.one * pawnDestScale;
            pawnSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - rate);
            shadowSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - rate);
        }
        else
        {
            pawnAnimationTimer = 0.0f;
            pawnAnimState = 0;

            // The flag is cleared and the state reset before openEnd runs.
            isOpenPawnAnimation = false;

            if(openEnd != null)
            {
                openEnd();
                openEnd = null;
            }
        }
    }

    public void Build(Vector3 _endPos, GameUtility.RarityRank _rarityRank)
    {
        // Only stores the values; Play and PlayOpen read them, so Build must come first.
        endPos = _endPos;
        rarityRank = _rarityRank;
    }

    public void Play(Action _playEnd)
    {
        // The sprite name carries the rank as a two-digit number, as in the drop controller.
        pawnSprite.spriteId = pawnSprite.GetSpriteIdByName(string.Format("pawn_l{0:D2}", (int)rarityRank));
        pawnSprite.color = new Color(pColor.r, pColor.g, pColor.b, 0.0f);
        pawnObj.transform.localScale = Vector3.one * 0.5f;
        pawnObj.transform.localPosition = Vector3.zero;

        shadowSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        // The shadow waits at the landing spot from the start, hidden, while the pawn starts at
        // the origin.
        shadowObj.transform.localPosition = endPos;

        // The pawn lands 0.1 lower on z than the shadow.
        pawnEndPos = new Vector3(endPos.x, endPos.y, endPos.z - 0.1f);

        // The random peak height makes each jump arc differently, between 800 and 1400 units above
        // the landing point.
        float curveY = UnityEngine.Random.Range(800.0f, 1400.0f);

        // The control point sits halfway in x and z and high above the landing point in y.
        offCurve = new Vector3(pawnEndPos.x * 0.5f, pawnEndPos.y + curveY, pawnEndPos.z * 0.5f);

        playEnd = _playEnd;

        // The step and timer are reset even if a run is already in progress.
        pawnAnimState = 0;
        pawnAnimationTimer = 0.0f;
        isPawnAnimation = true;
    }

    public void PlayOpen(Action _openEffIn, Action _openEnd, bool _onInAnim = false)
    {
        openEnd = _openEnd;
        openEffIn = _openEffIn;
        onInAnim = _onInAnim;

        // The current position becomes the rest position for every open step, so PlayOpen depends
        // on where the pawn was left.
        pawnDefPos = pawnObj.transform.localPosition;
        shadowDefPos = shadowObj.transform.localPosition;

        pawnSprite.spriteId = pawnSprite.GetSpriteIdByName(string.Format("pawn_l{0:D2}", (int)rarityRank));
        if(onInAnim == true)
        {
            pawnSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            shadowSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            pawnObj.transform.localScale = Vector3.one * 0.3f;
            shadowSprite.scale = Vector3.zero;
            // Starts 60 units up, the height OpenPawnInAnim02 brings down to zero.
            pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + 60.0f, pawnDefPos.z);
        }
        else
        {
            // Without the entrance, the pawn and shadow start fully visible at full size.
            pawnSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            shadowSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            pawnObj.transform.localScale = Vector3.one;
            shadowSprite.scale = Vector3.one;
        }

        pawnAnimState = 0;
        pawnAnimationTimer = 0.0f;
        isOpenPawnAnimation = true;
    }

    public void FadeOut(Action _fadeEnd)
    {
        fadeEnd = _fadeEnd;
        // Restarts from zero even if a fade is already running, replacing any pending callback.
        fadeOutAnimationTimer = 0.0f;
        isFadeOutAnimation = true;
    }
}
