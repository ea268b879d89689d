/*
 * Shows a unit's attack value. Show sets the text and attribute gradient, then slides it up 30
 * units while fading in over 0.2 s. CountUp animates from the last value to a new one with a pop
 * up to 1.8 times the default scale. Hide slides the text back down and fades it out, then hands
 * the object to GameFactory.DestroyGameText. Update drives all three from separate flags. Show and
 * Hide share visibleAnimationTimer, while the count-up has its own timer, so it can run at the
 * same time as either. The dmg field keeps the last target, so successive CountUp calls chain from
 * one value to the next.
 */
using UnityEngine;

public class UnitAtkTextController : GameTextController
{
    #region public
    public GameObject textObj;

    public static readonly float visibleAnimationTime = 0.2f;
    private static readonly float popScale = 1.8f;
    #endregion

    private readonly float moveLen = 30;
    private float animationTime = 0.3f;

    private tk2dTextMesh dmgText;
    private int dmg;

    private bool isShowAnimation;
    private bool isHideAnimation;
    private float visibleAnimationTimer;

    private bool isAnimation = false;
    private float animationTimer = 0.0f;
    private int startDmg;
    private int endDmg;
    private Vector3 defScale;

    void Awake()
    {
        dmgText = textObj.GetComponent<tk2dTextMesh>();
        // The default scale is captured once here. The count-up scales relative to it and restores
        // it at the end.
        defScale = dmgText.scale;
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

        if (!isAnimation) return;
        // This reads Time.deltaTime directly, which is the same value as the local deltaTime.
        animationTimer += Time.deltaTime;
        if (animationTimer < animationTime)
        {
            // A half sine takes the scale up to 1.8 times default at 0.15 s and back at 0.3 s.
            // Meanwhile the number follows SmoothStep; for example, 100 to 160 shows 130 at 0.15
            // s.
            float t = Mathf.Sin(180 * (animationTimer / animationTime) * Mathf.Deg2Rad);
            float popValue = Mathf.Lerp(1.0f, popScale, t);
            int val = (int)Mathf.SmoothStep(startDmg, endDmg, Mathf.Clamp(animationTimer / animationTime, 0.0f, 1.0f));
            dmgText.scale = defScale * popValue;
            dmgText.text = val.ToString();
            dmgText.Commit();
        }
        else
        {
            dmgText.scale = defScale;
            dmgText.text = endDmg.ToString();
            dmgText.Commit();
            animationTimer = 0.0f;
            isAnimation = false;
        }
    }

    void ShowAnimation(float deltaTime)
    {
        if (!isShowAnimation)
        {
            return;
        }

        visibleAnimationTimer += deltaTime;

        if (visibleAnimationTimer < visibleAnimationTime)
        {
            float t = Mathf.Sin(90 * (visibleAnimationTimer / visibleAnimationTime) * Mathf.Deg2Rad);
            float y = Mathf.Lerp(0.0f, moveLen, t);
            float a = Mathf.Lerp(0.0f, 1.0f, t);

            textObj.transform.localPosition = new Vector3(0, y, 0);
            dmgText.color = new Color(1, 1, 1, a);
            dmgText.Commit();
        }
        else
        {
            // The end state is set exactly, because the last frame may stop short of t = 1.
            textObj.transform.localPosition = new Vector3(0, moveLen, 0);
            dmgText.color = Color.white;
            dmgText.Commit();
            visibleAnimationTimer = 0.0f;
            isShowAnimation = false;
        }
    }

    void HideAnimation(float deltaTime)
    {
        if (!isHideAnimation)
        {
            return;
        }

        visibleAnimationTimer += deltaTime;

        if (visibleAnimationTimer < visibleAnimationTime)
        {
            float t = Mathf.Sin(90 * (visibleAnimationTimer / visibleAnimationTime) * Mathf.Deg2Rad);
            float y = Mathf.Lerp(moveLen, 0.0f, t);
            float a = Mathf.Lerp(1.0f, 0.0f, t);

            textObj.transform.localPosition = new Vector3(0, y, 0);
            dmgText.color = new Color(1, 1, 1, a);
            dmgText.Commit();
        }
        else
        {
            // No final position or alpha is set, because the object is released right after.
            visibleAnimationTimer = 0.0f;
            isHideAnimation = false;

            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }

    #region public
    public void Show(int dmg, GameUtility.Attr attr)
    {
        this.dmg = dmg;
        dmgText.text = dmg.ToString();
        // Attr.None uses row 5 of the gradient table, and any other attribute uses its own value
        // as the row.
        if (attr == GameUtility.Attr.None)
        {
            dmgText.textureGradientX = GameUtility.AttrGradieTable[5, 0];
            dmgText.textureGradientY = GameUtility.AttrGradieTable[5, 1];
        }
        else
        {
            dmgText.textureGradientX = GameUtility.AttrGradieTable[(int)attr, 0];
            dmgText.textureGradientY = GameUtility.AttrGradieTable[(int)attr, 1];
        }

        // The text starts fully transparent so that ShowAnimation fades it in from zero.
        dmgText.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        dmgText.Commit();
        visibleAnimationTimer = 0.0f;
        isShowAnimation = true;
    }
    public void Hide()
    {
        // The shared visible timer restarts, so the 0.2 s hide counts from this call.
        visibleAnimationTimer = 0.0f;
        isHideAnimation = true;
    }
    #endregion

    #region public
    public void CountUp(int dmg)
    {
        // The count starts from the last stored target, not the number on screen. So a call during
        // a running count-up restarts from the previous target.
        startDmg = this.dmg;
        endDmg = dmg;
        this.dmg  = dmg;
        animationTimer = 0.0f;
        isAnimation = true;
    }
    #endregion
}
