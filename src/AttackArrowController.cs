/*
 * Drives an attack indicator: it picks arrow and sword sprites by side and length, points the
 * arrow toward a target, and plays two short timed effects from Update, a vertical bounce and a
 * size pump. Awake caches the sprite and the starting position, rotation and scale that Init() and
 * SetRatio later restore. Init(Vector3) must run before SetRatio, since SetRatio moves the object
 * between the positions and uses the angle that Init(Vector3) stores. While the ratio is strictly
 * between 0 and 1 the sword sprite travels and fades; otherwise the arrow returns to its resting
 * place.
 */
using UnityEngine;

public class AttackArrowController : MonoBehaviour
{
    public GameObject arrowSpriteObject;
    Vector3 defaultScale = Vector3.one;

    tk2dCustomSprite arrowSprite;
    int[] swordIds;
    int[,] arrowIds;

    int arrowSpriteId;
    int swordSpriteId;

    bool isArrowAnimation;
    float arrowAnimationTimer;
    float arrowAnimationTime = 0.2f;

    bool isPumpAnimation;
    float pumpAnimationTimer;
    float pumpAnimationTime = 0.2f;

    Vector3 fromPos;
    Vector3 toPos;
    float angle;
    Vector3 defaultPosision = Vector3.zero;
    Vector3 arrowDefaultRotation = Vector3.zero;


    void Awake()
    {
        arrowSprite = arrowSpriteObject.GetComponentInChildren<tk2dCustomSprite>();
        defaultScale = arrowSprite.scale;
        defaultPosision = gameObject.transform.localPosition;
        arrowDefaultRotation = arrowSpriteObject.transform.localRotation.eulerAngles;

        swordIds = new int[]{
            arrowSprite.GetSpriteIdByName("ico_sword_m01"),
            arrowSprite.GetSpriteIdByName("ico_sword_m02")
        };

        // Rows are indexed by side and columns by clamped length; column 0 holds sprite id 0
        // rather than a looked-up name.
        arrowIds = new int[,]{
            { 0, arrowSprite.GetSpriteIdByName("ico_arrow01a"), arrowSprite.GetSpriteIdByName("ico_arrow01b") },
            { 0, arrowSprite.GetSpriteIdByName("ico_arrow02a"), arrowSprite.GetSpriteIdByName("ico_arrow02b") }
        };
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        float delta = Time.deltaTime;
        ArrowAnimation(delta);
        PumpAnimation(delta);
    }

    void ArrowAnimation(float deltaTime)
    {
        if (!isArrowAnimation) return;

        arrowAnimationTimer += deltaTime;
        if (arrowAnimationTimer < arrowAnimationTime)
        {
            // Maps elapsed time onto 0 to 180 degrees so the sine rises and falls back to zero;
            // with 0.2 s the arrow peaks 2 units up at 0.1 s.
            float deg = 180f * arrowAnimationTimer / arrowAnimationTime;

            float rad = deg * Mathf.Deg2Rad;
            arrowSpriteObject.transform.localPosition = new Vector3(0, Mathf.Sin(rad) * 2, 0);
        }
        else
        {
            arrowSpriteObject.transform.localPosition = Vector3.zero;
            arrowAnimationTimer = 0;
            isArrowAnimation = false;
        }
    }

    void PumpAnimation(float deltaTime)
    {
        if (!isPumpAnimation) return;

        pumpAnimationTimer += deltaTime;
        if (pumpAnimationTimer < pumpAnimationTime)
        {
            float deg = 180f * pumpAnimationTimer / pumpAnimationTime;
            float rad = deg * Mathf.Deg2Rad;

            float t = Mathf.Sin(rad);
            // Scale goes from 1 to 2 and back; at 0.05 s, sin 45° ≈ 0.71 gives about 1.71.
            float pow = Mathf.Lerp(1f, 2f, t);
            arrowSprite.scale = Vector3.one * pow;
        }
        else
        {
            arrowSprite.scale = Vector3.one;
            pumpAnimationTimer = 0;
            isPumpAnimation = false;
        }
    }

    public void Initialize(GameUtility.UnitStand stand, int length)
    {
        swordSpriteId = swordIds[(int)stand];

        // Any length above 1 uses column 2, so lengths 2 and 5 share a sprite; length 1 uses
        // column 1.
        if (length > 1) length = 2;
        arrowSpriteId = arrowIds[(int)stand, length];
        arrowSprite.spriteId = arrowSpriteId;
    }

    public void OnAnim()
    {
        if (isArrowAnimation) return;
        isArrowAnimation = true;
        arrowAnimationTimer = 0;
    }

    public void OnPump()
    {
        if (isPumpAnimation) return;
        // Cancels a running bounce and snaps the arrow back so the pump plays from the rest
        // position.
        if (isArrowAnimation)
        {
            arrowSpriteObject.transform.localPosition = Vector3.zero;
            isArrowAnimation = false;
            arrowAnimationTimer = 0;
        }
        pumpAnimationTimer = 0;
        isPumpAnimation = true;
    }

    public void SetScale(float pow)
    {
        // Relative to the scale captured in Awake, not to the current scale.
        arrowSprite.scale = defaultScale * pow;
    }

    public void Init(Vector3 toWPos)
    {
        fromPos = gameObject.transform.position;
        toPos = toWPos;
        angle = GetAngle(fromPos, toPos);
        arrowSpriteObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
    }

    float GetAngle(Vector3 fromPos, Vector3 toPos)
    {
        // The vector runs from the target back to this object; a target straight to the right
        // gives (-d, 0) and 180°.
        Vector3 vec = fromPos - toPos;
        return Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg;
    }

    public void Init()
    {
        gameObject.transform.localPosition = defaultPosision;
        arrowSprite.spriteId = arrowSpriteId;
        arrowSprite.color = Color.white;
        arrowSpriteObject.transform.localRotation = Quaternion.Euler(arrowDefaultRotation);  
    }

    public void SetRatio(float t)
    {
        if (t > 0 && t < 1)
        {
            // The last 30% of travel fades out: t = 0.85 gives a = 0.5 and alpha 0.5.
            if (t > 0.7f)
            {
                float time = 0.3f;
                float a = (t - 0.7f) / time;
                arrowSprite.color = new Color(1f, 1f, 1f, 1f - a);
            }
            else
            {
                arrowSprite.color = Color.white;
            }

            Vector3 pos = Vector3.Lerp(fromPos, toPos, t);
            // World position along the line, with z held 0.1 below the start so depth stays fixed
            // during travel.
            gameObject.transform.position = new Vector3(pos.x, pos.y, fromPos.z - 0.1f);
            arrowSprite.spriteId = swordSpriteId;
            arrowSpriteObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
        else
        {
            // Outside the open range the indicator rests at its default local position, keeping
            // the angle from Init(Vector3) rather than the Awake rotation that Init() restores.
            gameObject.transform.localPosition = defaultPosision;
            arrowSprite.spriteId = arrowSpriteId;
            arrowSprite.color = Color.white;
            arrowSpriteObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
    }
}
