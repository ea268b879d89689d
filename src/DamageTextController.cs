/*
 * Animates a damage number through up to three values: base damage, damage after the critical, and
 * damage after the attribute. Show stores these values, picks the motion from attack type and
 * affinity, and then takes one of two paths. It either starts the main animation at once, or first
 * runs a critical stage that spawns a critical marker and counts up while growing. Update runs
 * CriticalAnim before Anim. The critical stage ends by calling ShowExec, which turns Anim on. Anim
 * plays one of two motions: a single drift for additional attacks, or a table of up to three steps
 * chosen by affinity and animationCount. The motion's final step releases the object through
 * GameFactory. Build only sets the text gradient.
 */
using UnityEngine;

public class DamageTextController : GameTextController
{
    #region public
    public GameObject textObject;
    #endregion

    #region private
    private tk2dTextMesh textMesh;
    private bool isAnimation = false;
    private int animationCount = 0;
    private float animationTimer = 0.0f;
    /// <summary>
    /// These step durations are only defaults. Show overwrites them with 0.6, 0.45 and 0.3 s for
    /// every attack that is not an additional attack.
    /// </summary>
    private float animation01Time = 0.4f;
    private float animation02Time = 0.2f;
    private float animation03Time = 0.2f;
    /// <summary>
    /// This is +1 or -1, set in Show from the hit direction. It mirrors all sideways movement of
    /// the step animations.
    /// </summary>
    private float x_dir = 1.0f;
    /// <summary>
    /// This is the end offset for the straight-line moves used by additional attacks and by the
    /// Normal affinity.
    /// </summary>
    private Vector3 toVector = Vector3.one;
    /// <summary>
    /// These three arrays are indexed by (int)aff, in the same row order as the table in Anim. For
    /// example, row 2 moves 50 sideways, drops 30 and ends at 0.7 scale.
    /// </summary>
    private readonly float[] moveW = new float[] { 40, 14, 50 };
    private readonly float[] moveH = new float[] { 70, 0, 30 };
    private readonly float[] scale = new float[] { 1.4f, 1.0f, 0.7f };
    private Vector3 defScale;
    private GameUtility.Affinity aff;
    private GameUtility.AttackType attackType;
    private int dmg;
    private int dmgWithCritical;
    private int dmgWithAttr;
    /// <summary>
    /// This is 1 normally and 1.5 after a critical stage. The later steps multiply by it so they
    /// keep the enlarged size.
    /// </summary>
    private float showScale = 1.0f;
    private bool isCriticalAnimation = false;
    private float criticalAnimationTimer = 0.0f;
    private readonly float criticalAnimationTime = 0.4f;
    #endregion

    /// <summary>
    /// Attr.None uses row 5 of the gradient table. Any other attribute uses its own numeric value
    /// as the row, so the table needs a row for each value that can be passed in.
    /// </summary>
    public override void Build(int prm)
    {
        GameUtility.Attr attr = (GameUtility.Attr)prm;
        if (attr == GameUtility.Attr.None)
        {
            textMesh.textureGradientX = GameUtility.AttrGradieTable[5, 0];
            textMesh.textureGradientY = GameUtility.AttrGradieTable[5, 1];
        }
        else
        {
            textMesh.textureGradientX = GameUtility.AttrGradieTable[(int)attr, 0];
            textMesh.textureGradientY = GameUtility.AttrGradieTable[(int)attr, 1];
        }
    }

    // Use this for initialization
    void Awake()
    {
        textMesh = textObject.GetComponent<tk2dTextMesh>();
    }
    void Start()
    {
        // This captures whatever scale the mesh has when Start runs. Only AddAttackAnim uses it.
        defScale = textMesh.scale;
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        // The critical stage runs first. When it finishes and calls ShowExec, Anim begins in this
        // same frame.
        CriticalAnim(deltaTime);
        Anim(deltaTime);
    }

    void Anim(float deltaTime)
    {
        if (!isAnimation)
        {
            return;
        }
		
        if (attackType == GameUtility.AttackType.AddAttack)
        {
            AddAttackAnim(deltaTime);
        }
        else
        {
            // Rows are (int)aff and columns are animationCount. Each step moves animationCount to
            // the next column when it finishes. A null cell does nothing; the Normal row has one
            // step that stays in column 0 until it finishes. The table is rebuilt on every call.
            AnimExec[,] table =
            {
                { Anim01Weak, Anim02Weak, Anim03Weak },
                { Anim01Normal, null, null },
                { Anim01Strong, Anim02Strong, Anim03Strong },
            };
            // aff and animationCount must both be 0 to 2, or this index is out of range.
            AnimExec exec = table[(int)aff, animationCount];
            if (exec != null)
            {
                exec(deltaTime);
            }
        }
    }

    void AddAttackAnim(float deltaTime)
    {
        // Additional attacks always take 0.8 s, regardless of the step durations set in Show.
        float time = 0.8f;
        animationTimer += deltaTime;
		
		if (animationTimer < time)
        {
            float t = Mathf.Sin(90 * (animationTimer / time) * Mathf.Deg2Rad);
            // SmoothStep uses the linear time fraction and the cast truncates. For example, dmg
            // 100 toward dmgWithAttr 150 at 0.4 s gives 125.
            int val = (int)Mathf.SmoothStep(dmg, dmgWithAttr, animationTimer / time);
            Vector3 anchorPos = Vector3.Lerp(Vector3.zero, toVector, t);
            textObject.transform.localPosition = anchorPos;
            // The text is held at 70% of the captured scale during the drift and restored to full
            // size at the end.
            textMesh.scale = defScale * 0.7f;
            textMesh.text = val.ToString();
            textMesh.Commit();
        }
        else
        {
            textMesh.scale = defScale;
            textMesh.text = dmgWithAttr.ToString();
            textMesh.Commit();
            animationTimer = 0.0f;
            isAnimation = false;
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }

    void CriticalAnim(float deltaTime)
    {
        if (!isCriticalAnimation)
        {
            return;
        }

        // This final size of the critical stage is also stored in showScale, so the steps that
        // follow stay 1.5 times larger.
        const float scaleVal = 1.5f;
        criticalAnimationTimer += deltaTime;

        if (criticalAnimationTimer < criticalAnimationTime)
        {
            float t = Mathf.Sin(90 * (criticalAnimationTimer / criticalAnimationTime) * Mathf.Deg2Rad);
            float scale = Mathf.Lerp(1.0f, scaleVal, t);
            // This counts from dmg to dmgWithCritical on the eased t. For example, 100 to 200 at t
            // ≈ 0.71 shows about 179.
            int val = (int)Mathf.SmoothStep(dmg, dmgWithCritical, t);
            // This scales from Vector3.one rather than defScale, matching the unit scale Show sets
            // before this stage.
            textMesh.scale = Vector3.one * scale;
            textMesh.text = val.ToString();
            textMesh.Commit();
        }
        else
        {
            textMesh.scale = Vector3.one * scaleVal;
            textMesh.text = dmgWithCritical.ToString();
            textMesh.Commit();
            showScale = scaleVal;
            criticalAnimationTimer = 0.0f;
            isCriticalAnimation = false;
            // ShowExec sets isAnimation, so Anim, called next in Update, starts on this frame.
            ShowExec();
        }
    }

    #region anim
    void Anim01Weak(float deltaTime)
    {
        animationTimer += deltaTime;
        if (animationTimer < animation01Time)
        {
            // A half sine makes an arc. Height rises to moveH and falls back to 0, while x moves
            // linearly out to moveW times x_dir. For row 0 that is 40 sideways with a peak of 70.
            float t = Mathf.Sin(180 * (animationTimer / animation01Time) * Mathf.Deg2Rad);
            float h = moveH[(int)aff] * t;
            float w = moveW[(int)aff] * (animationTimer / animation01Time) * x_dir;
            float sc = Mathf.SmoothStep(1.0f, scale[(int)aff], (animationTimer / animation01Time));
            // Over this first step only, the number counts from critical damage to attribute
            // damage.
            int val = (int)Mathf.SmoothStep(dmgWithCritical, dmgWithAttr, animationTimer / animation01Time);
            textObject.transform.localPosition = new Vector3(w, h, 0);
            textMesh.scale = Vector3.one * sc * showScale;
            textMesh.text = val.ToString();
            textMesh.Commit();
        }
        else
        {
            // The position, scale and text snap to the step's exact end, because the last frame
            // may stop short of it. The next step starts from that point.
            textObject.transform.localPosition = new Vector3(moveW[(int)aff] * x_dir, 0, 0);
            textMesh.scale = Vector3.one * scale[(int)aff] * showScale;
            textMesh.text = dmgWithAttr.ToString();
            textMesh.Commit();
            animationTimer = 0.0f;
            animationCount = 1;
        }
    }
    void Anim02Weak(float deltaTime)
    {
        animationTimer += deltaTime;
        if (animationTimer < animation02Time)
        {
            float t = Mathf.Sin(180 * (animationTimer / animation02Time) * Mathf.Deg2Rad);
            float h = t * moveH[(int)aff] * 0.6f;
            // The second bounce covers 60% of the first width and height, starting at x = moveW.
            // For row 0, x goes from 40 to 64 with a peak of 42.
            float w = (moveW[(int)aff] + (moveW[(int)aff] * (animationTimer / animation02Time) * 0.6f)) * x_dir;
            textObject.transform.localPosition = new Vector3(w, h, 0);
        }
        else
        {
            textObject.transform.localPosition = new Vector3((moveW[(int)aff] + moveW[(int)aff] * 0.6f) * x_dir, 0, 0);
            animationTimer = 0.0f;
            animationCount = 2;
        }
    }
    void Anim03Weak(float deltaTime)
    {
        animationTimer += deltaTime;
        if (animationTimer < animation03Time)
        {
            float t = Mathf.Sin(180 * (animationTimer / animation03Time) * Mathf.Deg2Rad);
            float h = t * moveH[(int)aff] * 0.3f;
            // The third bounce adds 30% of the width and height. For row 0 it ends at 1.9 × 40 =
            // 76.
            float w = (moveW[(int)aff] + (moveW[(int)aff] * 0.6f) + (moveW[(int)aff] * (animationTimer / animation03Time) * 0.3f)) * x_dir;
            textObject.transform.localPosition = new Vector3(w, h, 0);
        }
        else
        {
            textObject.transform.localPosition = new Vector3((moveW[(int)aff] + moveW[(int)aff] * 0.6f + moveW[(int)aff] * 0.3f) * x_dir, 0, 0);
            animationTimer = 0.0f;
            animationCount = 0;
            isAnimation = false;
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }

    void Anim01Normal(float deltaTime)
    {
        animationTimer += deltaTime;
        float t1Time = animation01Time;
        if (animationTimer < t1Time)
        {
            // For Normal, the number finishes counting after the first duration (0.6 s). The
            // position eases toward toVector over the sum of all three durations (1.35 s with
            // Show's values).
            float t1 = Mathf.Sin(90 * (animationTimer / t1Time) * Mathf.Deg2Rad);
            int val = (int)Mathf.Lerp(dmgWithCritical, dmgWithAttr, t1);
            textMesh.text = val.ToString();
            textMesh.Commit();
        }
        else
        {
            // After the count ends, the final value is rewritten every frame until the move
            // completes.
            textMesh.text = dmgWithAttr.ToString();
            textMesh.Commit();
        }

        float t2Time = animation01Time + animation02Time + animation03Time;
        if (animationTimer < t2Time)
        {
            float t2 = Mathf.Sin(90 * (animationTimer / t2Time) * Mathf.Deg2Rad);
            Vector3 anchorPos = Vector3.Lerp(Vector3.zero, toVector, t2);
            textObject.transform.localPosition = anchorPos;
        }
        else
        {
            animationTimer = 0.0f;
            animationCount = 0;
            isAnimation = false;
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }

    void Anim01Strong(float deltaTime)
    {
        animationTimer += deltaTime;
        if (animationTimer < animation01Time)
        {
            // 1 − cos goes from 0 to 1 while easing in, so the text sinks to −moveH instead of
            // arcing up. For row 2 it moves down 30, out 50 and shrinks to 0.7.
            float t = Mathf.Cos(90 * (animationTimer / animation01Time) * Mathf.Deg2Rad);
            float h = (1.0f - t) * moveH[(int)aff] * -1.0f;
            float w = moveW[(int)aff] * (animationTimer / animation01Time) * x_dir;
            float sc = Mathf.SmoothStep(1.0f, scale[(int)aff], (animationTimer / animation01Time));
            int val = (int)Mathf.SmoothStep(dmgWithCritical, dmgWithAttr, animationTimer / animation01Time);
            textObject.transform.localPosition = new Vector3(w, h, 0);
            textMesh.scale = Vector3.one * sc * showScale;
            textMesh.text = val.ToString();
            textMesh.Commit();
        }
        else
        {
            textObject.transform.localPosition = new Vector3(moveW[(int)aff] * x_dir, moveH[(int)aff] * -1.0f, 0);
            textMesh.scale = Vector3.one * scale[(int)aff] * showScale;
            textMesh.text = dmgWithAttr.ToString();
            textMesh.Commit();
            animationTimer = 0.0f;
            animationCount = 1;
        }
    }
    void Anim02Strong(float deltaTime)
    {
        animationTimer += deltaTime;
        if (animationTimer < animation02Time)
        {
            float t = Mathf.Sin(180 * (animationTimer / animation02Time) * Mathf.Deg2Rad);
            // From the sunk height the text hops up by half of moveH and comes back. For row 2 it
            // goes from −30 to −15 and back.
            float h = moveH[(int)aff] * -1.0f + (t * moveH[(int)aff] * 0.5f);
            float w = (moveW[(int)aff] + (moveW[(int)aff] * (animationTimer / animation02Time) * 0.6f)) * x_dir;
            textObject.transform.localPosition = new Vector3(w, h, 0);
        }
        else
        {
            textObject.transform.localPosition = new Vector3((moveW[(int)aff] + moveW[(int)aff] * 0.6f) * x_dir, moveH[(int)aff] * -1.0f, 0);
            animationTimer = 0.0f;
            animationCount = 2;
        }
    }
    void Anim03Strong(float deltaTime)
    {
        animationTimer += deltaTime;
        if (animationTimer < animation03Time)
        {
            float t = Mathf.Sin(180 * (animationTimer / animation03Time) * Mathf.Deg2Rad);
            // The last hop rises by 20% of moveH, for example from −30 to −24 and back.
            float h = moveH[(int)aff] * -1.0f + (t * moveH[(int)aff] * 0.2f);
            float w = (moveW[(int)aff] + (moveW[(int)aff] * 0.6f) + (moveW[(int)aff] * (animationTimer / animation03Time) * 0.3f)) * x_dir;
            textObject.transform.localPosition = new Vector3(w, h, 0);
        }
        else
        {
            textObject.transform.localPosition = new Vector3((moveW[(int)aff] + moveW[(int)aff] * 0.6f + moveW[(int)aff] * 0.3f) * x_dir, moveH[(int)aff] * -1.0f, 0);
            animationTimer = 0.0f;
            animationCount = 0;
            isAnimation = false;
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }
    #endregion

    #region public
    /// <summary>
    /// This is the shared signature that lets the step methods sit in the table used by Anim.
    /// </summary>
    private delegate void AnimExec(float deltaTime);

    /// <summary>
    /// All values, timers and the step index are reset before ShowCritical or ShowExec raises a
    /// flag, so a previous run leaves nothing behind.
    /// </summary>
    public void Show(int dmg, int dmgWithCritical, int dmgWithAttr, GameUtility.Dir dir, GameUtility.AttackType type, GameUtility.Affinity aff, bool isCritical)
    {
        this.dmg = dmg;
        this.dmgWithCritical = dmgWithCritical;
        this.dmgWithAttr = dmgWithAttr;

        // The mesh is put back to unit scale showing the base damage before any stage changes it.
        textMesh.scale = Vector3.one;
        textMesh.text = dmg.ToString();
        textMesh.Commit();

        this.aff = aff;
        this.attackType = type;
        animationTimer = 0.0f;
        animationCount = 0;
        showScale = 1.0f;

        if (type == GameUtility.AttackType.AddAttack)
        {
            // The drift direction is x in 0.5–3 (negated for Right) with y = −1, normalized and
            // scaled to a length of 40–60. So it always heads down and to one side.
            float w = Random.Range(0.5f, 3.0f);
            if (dir == GameUtility.Dir.Right)
            {
                w *= -1.0f;
            }
			
            Vector3 pos = new Vector3(w, -1.0f, 0);
            toVector = pos.normalized * Random.Range(40.0f, 60.0f);			
		}
        else
        {			
            // The later durations are ratios of the first: 0.6 × 0.75 = 0.45 and 0.6 × 0.5 = 0.3.
            animation01Time = 0.6f;
            animation02Time = animation01Time * 0.75f;
            animation03Time = animation01Time * 0.5f;
            x_dir = dir == GameUtility.Dir.Right ? 1.0f : -1.0f;
            if (aff == GameUtility.Affinity.Normal)
            {
                // The Normal direction is (x_dir, h) with h in −0.1 to 0.3, so it is mostly
                // horizontal. For example, h = 0.3 tilts it about 17°. It is then stretched to a
                // length of 50–70.
                float h = Random.Range(-0.1f, 0.3f);
                Vector3 pos = new Vector3(x_dir, h, 0);
                toVector = pos.normalized * Random.Range(50.0f, 70.0f);
            }
        }
        textObject.transform.localPosition = Vector3.zero;
        // The object is disabled here. Both ShowCritical and ShowExec enable it again, so it only
        // becomes active once a start path runs.
        gameObject.SetActive(false);
        if (isCritical)
        {
            ShowCritical();
        }
        else
        {
            ShowExec();
        }
    }

    private void ShowCritical()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // The marker takes this text's local position, moved 1 unit further along z.
        Vector3 pos = gameObject.transform.localPosition;

        // The object created for GameText.Critical must carry a CriticalTextController, because
        // the next lines use that component directly.
        GameObject obj = GameFactory.Instance.CreateGameText(GameText.Critical, 0);
        obj.transform.localPosition = new Vector3(pos.x, pos.y, pos.z + 1.0f);
        CriticalTextController ctc = obj.GetComponent<CriticalTextController>();
        ctc.Show();

        criticalAnimationTimer = 0.0f;
        isCriticalAnimation = true;
    }

    private void ShowExec()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        isAnimation = true;
    }
    #endregion
}
