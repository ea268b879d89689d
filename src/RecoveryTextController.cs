/*
 * Shows a recovery number. Show sets the text, then waits 0.2 s. Over the next 0.6 s the text
 * rises 40 units and fades out, and then the object goes to GameFactory.DestroyGameText. Build
 * puts the text back at the origin in opaque white before a new run.
 */
using UnityEngine;

public class RecoveryTextController : GameTextController
{
    #region public
    public GameObject textObject;
    #endregion

    #region private
    private tk2dTextMesh textMesh;
    private bool isAnimation = false;
    private bool isWaiting = false;
    private float animationTimer = 0.0f;
    private float waitTime = 0.1f*2.0f;
    private float animationTime = 0.1f*6.0f;
    private float animationLength = 40.0f;
    #endregion

    public override void Build(int prm)
    {
        textObject.transform.localPosition = Vector3.zero;
        textMesh.color = Color.white;
        textMesh.Commit();
    }

    // Use this for initialization
    void Awake()
    {
        textMesh = textObject.GetComponent<tk2dTextMesh>();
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

        // The timer counts in both phases. The wait ends on the first frame past 0.2 s and resets
        // the timer, dropping the excess, so movement starts on the following frame.
        animationTimer += deltaTime;
        if (isWaiting)
        {
            if (animationTimer > waitTime)
            {
                animationTimer = 0.0f;
                isWaiting = false;
            }
            return;
        }

        if (animationTimer < animationTime)
        {
            // For example, at 0.3 s of movement t ≈ 0.71, so the text is about 28 units up with
            // alpha ≈ 0.29.
            float t = Mathf.Sin(90 * (animationTimer / animationTime) * Mathf.Deg2Rad);
            textObject.transform.localPosition = new Vector3(0, animationLength * t, 0);
            textMesh.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - t);
            textMesh.Commit();
        }
        else
        {
            animationTimer = 0.0f;
            isAnimation = false;
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }

    #region public
    public void Show(int val)
    {
        textMesh.text = val.ToString();
        textMesh.Commit();
        animationTimer = 0.0f;
        isWaiting = true;
        isAnimation = true;
    }
    #endregion
}
