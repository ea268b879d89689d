/*
 * Plays a single grey-out pulse on a full-screen mask and then calls back. Play resizes and shows
 * the mask and starts the timer. Update raises the mask to 0.8 over 0.3 s with sine easing, then
 * lowers it to zero over 0.1 s with cosine easing. It then stops and runs the stored callback
 * once. The mask object stays active, fully transparent, after the pulse.
 */
using UnityEngine;

public class GetNewUnitEffectMaskController : MonoBehaviour
{
    public GameObject maskObj;
    private tk2dSlicedSprite mask;

    private float inAnimTime = 0.3f;
    private float outAnimTime = 0.1f;

    private bool isAnimation;
    private float animationTimer;

    private bool isOut;

    private System.Action whenEnd;

    private void Awake()
    {
        this.mask = this.maskObj.GetComponent<tk2dSlicedSprite>();
        // Hidden until the first Play.
        this.maskObj.SetActive(false);
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (!this.isAnimation) {
            return;
        }
        
        this.animationTimer += Time.deltaTime;
        if (this.isOut) {
            if (this.animationTimer < this.outAnimTime) {
                float t = Mathf.Cos(90f * animationTimer / outAnimTime * Mathf.Deg2Rad);
                float alpha = Mathf.Lerp(0, 0.8f, t);

                // RGB is set equal to alpha, so the mask lightens as it becomes opaque. At full
                // strength it is 0.8 grey at 0.8 alpha.
                this.mask.color = new Color(alpha, alpha, alpha, alpha);
            }
            else
            {
                this.mask.color = new Color(0, 0, 0, 0);
                this.animationTimer = 0.0f;
                this.isOut = false;
                this.isAnimation = false;
                
                if (whenEnd != null)
                {
                    // Copied and cleared before the call, so the callback can start a new Play
                    // with its own callback.
                    System.Action callback = whenEnd;
                    whenEnd = null;
                    callback();
                }
            }
        }
        else
        {
            if (this.animationTimer < this.inAnimTime)
            {
                float t = Mathf.Sin(90f * animationTimer / inAnimTime * Mathf.Deg2Rad);
                float alpha = Mathf.Lerp(0, 0.8f, t);

                this.mask.color = new Color(alpha, alpha, alpha, alpha);
            }
            else
            {
                this.mask.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
                this.animationTimer = 0.0f;
                this.isOut = true;
            }
        }
    }

    /// <summary>
    /// Calling Play during a pulse restarts it from zero and replaces the pending callback.
    /// </summary>
    public void Play(System.Action _whenEnd)
    {
        this.whenEnd = _whenEnd;
        this.maskObj.SetActive(true);
        this.mask.color = new Color(0, 0, 0, 0);
        this.mask.dimensions = new Vector2(GameManager.Instance.GetScreen().x, GameManager.Instance.GetScreen().y);

        this.isOut = false;
        this.animationTimer = 0.0f;
        this.isAnimation = true;
    }
}
