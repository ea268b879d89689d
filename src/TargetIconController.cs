/*
 * Shows a number badge for a unit, either an attack count or a combo count, in one of two
 * side-specific looks, and animates it during a combo sequence. SetCombo switches between the
 * attack and combo roots and is skipped when nothing changed or while a combo action runs.
 * StartComboAction blocks SetCombo and SetScale and starts a 0.2 s grow-and-fade; SetComboAction
 * shows a multiplier text with a pulse; EndComboAction stops both and hides everything. Build
 * relies on the references Awake caches, resets the position and clears the badge.
 */
using UnityEngine;

public class TargetIconController : MonoBehaviour
{

    public delegate void TargetIconHandler(); 

    public GameObject attackRoot;
    tk2dCustomSprite attackSprite;
    tk2dTextMesh attackNumText;

    public GameObject comboRoot;
    tk2dCustomSprite comboSprite;
    tk2dTextMesh comboNumText;

    public GameObject comboPowObject;
    tk2dTextMesh comboPowText;
    readonly float comboPowScale = 0.65f;

    /// <summary>
    /// Indexed by (int)stand, like prefix below, so only stand values 0 and 1 fall within these
    /// two-entry arrays.
    /// </summary>
    readonly Color[] attackColors = new Color[]{
        new Color(1f,0.56078434f,0,1),
        new Color(0.3254902f,0.8509804f,1f,1) 
    };
    string[] prefix = new string[]{
        "_e","_p"
    };

    GameUtility.UnitStand stand;
    /// <summary>
    /// Starts at -1 so the first SetCombo(0, false) from Build is not skipped as unchanged.
    /// </summary>
    int combo = -1;
    bool isCombo;

    TargetIconHandler moveFinish;

    Vector3 moveToPosition;
    Vector3 defaultPosition = Vector3.zero;

    bool isHideAnimation;
    float hideAnimationTimer;
    readonly float hideAnimationTime = 0.2f;

    bool isComboAction;
    bool isComboAnimation;
    float comboAnimationTimer;
    float comboAnimationTime = 0.3f;

    static string TAG = "TargetIconController";

    public void SetCombo(int combo, bool isCombo)
    {
        // No-op when the value and mode are unchanged, or while a combo action owns the display.
        if ((this.combo == combo && this.isCombo == isCombo) || this.isComboAction) return;

        if (comboPowObject.activeSelf) comboPowObject.SetActive(false);

        // Zero or a negative count hides the badge and records 0.
        if (combo < 1)
        {
            if (comboRoot.activeSelf) comboRoot.SetActive(false);
            if (attackRoot.activeSelf) attackRoot.SetActive(false);
            this.combo = 0;
            this.isCombo = false;
            return;
        }

        if (!isCombo)
        {
            if (comboRoot.activeSelf) comboRoot.SetActive(false);
            if (!attackRoot.activeSelf) attackRoot.SetActive(true);

            // Sprite names join a base name with the side suffix, for example attack plus _e for
            // side 0.
            attackSprite.spriteId = attackSprite.GetSpriteIdByName("attack" + prefix[(int)stand]);
            attackNumText.text = combo.ToString();
            attackNumText.color = attackColors[(int)stand];
            attackNumText.Commit();
        }
        else
        {
            if (attackRoot.activeSelf) attackRoot.SetActive(false);
            if (!comboRoot.activeSelf) comboRoot.SetActive(true);

            comboSprite.spriteId = comboSprite.GetSpriteIdByName("combo" + prefix[(int)stand]);
            comboNumText.text = combo.ToString();
            comboNumText.Commit();
        }
        this.combo = combo;
        this.isCombo = isCombo;
    }

    void Awake()
    {
        attackSprite = attackRoot.GetComponentInChildren<tk2dCustomSprite>();
        attackNumText = attackRoot.GetComponentInChildren<tk2dTextMesh>();

        comboSprite = comboRoot.GetComponentInChildren<tk2dCustomSprite>();
        comboNumText = comboRoot.GetComponentInChildren<tk2dTextMesh>();

        defaultPosition = gameObject.transform.localPosition;
        comboPowText = comboPowObject.GetComponentInChildren<tk2dTextMesh>();
    }

    public void Build(Vector3 moveToPos, GameUtility.UnitStand stand)
    {
        this.stand = stand;
        this.moveToPosition = moveToPos;
        this.comboPowText.scale = Vector3.one * this.comboPowScale;
        gameObject.transform.localPosition = this.defaultPosition;
        this.SetCombo(0, false);
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        this.HideAnimation(deltaTime);
        this.ComboAnimation(deltaTime);
    }

    public float HideAnimtationTime
    {
        get
        {
            // 0.1 s added to the 0.2 s fade gives 0.3 s.
            return this.hideAnimationTime + 0.1f;
        }
    }

    void HideAnimation(float deltaTime)
    {
        if (!isHideAnimation) return;
        hideAnimationTimer += deltaTime;
        if (hideAnimationTimer < hideAnimationTime)
        {
            // Linear: at 0.1 s, r = 0.5, so scale is 1.5 and alpha 0.5.
            float r = hideAnimationTimer / hideAnimationTime;
            float pow = Mathf.Lerp(1f, 2.0f, r);
            SetAlpha(1f - r);
            this.gameObject.transform.localScale = Vector3.one * pow;
        }
        else
        {
            // Restores full alpha and unit scale before hiding the roots so the next SetCombo
            // shows them normally.
            SetAlpha(1f);
            this.gameObject.transform.localScale = Vector3.one;
            if (comboRoot.activeSelf) comboRoot.SetActive(false);
            if (attackRoot.activeSelf) attackRoot.SetActive(false);
            hideAnimationTimer = 0;
            isHideAnimation = false;
        }
    }

    void ComboAnimation(float deltaTime)
    {
        if (!isComboAnimation) return;

        comboAnimationTimer += deltaTime;
        if (comboAnimationTimer < comboAnimationTime)
        {
            float deg = 180f * comboAnimationTimer / comboAnimationTime;
            float rad = deg * Mathf.Deg2Rad;

            float t = Mathf.Sin(rad);
            float pow = Mathf.Lerp(1f, 1.2f, t);

            // Pulses 1 to 1.2 on top of the base 0.65 scale, peaking at 0.78 at 0.15 s.
            comboPowText.scale = Vector3.one * pow * comboPowScale;
        }
        else
        {
            comboPowText.scale = Vector3.one * comboPowScale;
            comboPowText.Commit();
            comboAnimationTimer = 0;
            isComboAnimation = false;
        }
    }

    public void StartComboAction()
    {
        if (isComboAction) return;
        isComboAction = true;
        
        isHideAnimation = true;
    }

    public void EndComboAction()
    {
        if (!isComboAction) return;

        // Clearing combo lets the next non-zero SetCombo through the unchanged check.
        combo = 0;

        isComboAction = false;
        isHideAnimation = false;
        isComboAnimation = false;

        if (comboRoot.activeSelf) comboRoot.SetActive(false);
        if (attackRoot.activeSelf) attackRoot.SetActive(false);
        if (comboPowObject.activeSelf) comboPowObject.SetActive(false);
    }

    public void SetComboAction(int count)
    {
        // Ignored outside a combo action and while a pulse is still running, so calls within 0.3 s
        // of each other are dropped.
        if (!isComboAction || this.isComboAnimation) return;

        if (!comboPowObject.activeSelf) comboPowObject.SetActive(true);

        // Two decimals after the POW prefix: a multiplier of 1.5 shows as 1.50.
        comboPowText.text = StringUtility.POW + GameUtility.ComboPow(count).ToString("F2");

        comboAnimationTimer = 0;
        isComboAnimation = true;
    }

    Color GetComboColor(int count)
    {
        Color targetColor = new Color(1f, 0.16470589f, 0);
        Color baseColor = new Color(1f, 0.9647059f, 0);
    
        // Count over MaxCombo moves from yellow to red-orange; Color.Lerp clamps, so counts beyond
        // MaxCombo stay at the target colour.
        float r = (float)count / (float)GameUtility.MaxCombo;
        return Color.Lerp(baseColor, targetColor, r);
    }

    void SetComboColorAndScale(Color c, float scale)
    {
        comboNumText.scale = Vector3.one * scale;
        // Alpha is forced opaque whatever the input colour carries.
        comboNumText.color = new Color(c.r, c.g, c.b, 1f);
        comboNumText.Commit();
    }

    void SetAlpha(float alpha)
    {
        // Only active roots are faded; sprites are tinted white with the alpha, and texts keep
        // their RGB.
        if (comboRoot.activeSelf)
        {
            comboSprite.color = new Color(1, 1, 1, alpha);

            Color c = comboNumText.color;
            comboNumText.color = new Color(c.r, c.g, c.b, alpha);
            comboNumText.Commit();
        }
        if (attackRoot.activeSelf)
        {
            attackSprite.color = new Color(1, 1, 1, alpha);

            Color c = attackNumText.color;
            attackNumText.color = new Color(c.r, c.g, c.b, alpha);
            attackNumText.Commit();
        }
    }

    public void SetScale(float scale)
    {
        // Ignored during a combo action; only the combo root is scaled.
        if (isComboAction) return;

        if (comboRoot.activeSelf)
        {
            comboRoot.transform.localScale = Vector3.one * scale;
        }
    }
}
