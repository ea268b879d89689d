/*
 * Pops a number into view. Show sets the text and drops the scale to 0.1. Anim then eases the
 * scale up to 1 over 0.2 s and schedules Remove 0.6 s later, which passes the object to
 * GameFactory.DestroyGameText.
 */
using UnityEngine;

public class PopDamageTextController : GameTextController
{
    #region private
    private tk2dTextMesh textMesh;
    private bool isAnimation = false;
    private float animationTimer = 0.0f;
    private float animationTime = 0.2f;
    private float removeDelayTime = 0.6f;
    #endregion

    public override void Build(int prm)
    {
        // Build shrinks the object to the same starting scale that Show uses.
        gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 1.0f);
    }

    // Use this for initialization
    void Awake()
    {
        textMesh = gameObject.GetComponentInChildren<tk2dTextMesh>();
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        Anim(deltaTime);
    }

    private delegate void AnimExec(float deltaTime);
    void Anim(float deltaTime)
    {
        if (!isAnimation)
        {
            return;
        }

        animationTimer += deltaTime;
        if (animationTimer < animationTime)
        {
            // For example, at 0.1 s t ≈ 0.71, so the scale is about 0.74.
            float t = Mathf.Sin(90 * (animationTimer / animationTime) * Mathf.Deg2Rad);
            float scale = Mathf.Lerp(0.1f, 1.0f, t);
            gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);
        }
        else
        {
            animationTimer = 0.0f;
            isAnimation = false;
            // Invoke looks Remove up by its name string, so renaming the method would stop the
            // removal without a compile error.
            Invoke("Remove", removeDelayTime);
        }
    }

    void Remove()
    {
        GameFactory.Instance.DestroyGameText(gameObject);
    }

    #region public
    public void Show(int val)
    {
        textMesh.text = val.ToString();
        textMesh.Commit();
        gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 1.0f);
        animationTimer = 0.0f;
        isAnimation = true;
    }
    #endregion
}
