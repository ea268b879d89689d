/*
 * Drives a full-screen mask sprite through three independent timed effects: a fade to black, a
 * fade from black, and a short coloured flash. Each public starter sets its flag and timer, and
 * Update advances all three every frame. A finished fade in or flash deactivates the object only
 * when no other effect is still running. A finished fade out leaves the screen opaque black, and a
 * finished fade runs its one-shot callback.
 */
using UnityEngine;

public class FadeMaskController : MonoBehaviour
{
    public delegate void GameMaskHandler();

    private tk2dSlicedSprite sprite;
    private GameMaskHandler fadeInFinish;
    private GameMaskHandler fadeOutFinish;

    private bool isFadeOut;
    private float fadeOutTimer;
    private float fadeOutTime = 1.0f;
    private bool isFadeIn;
    private float fadeInTimer;
    private float fadeInTime = 1.0f;
    private bool isFlash;
    private float flashTimer;
    private bool flashCounter;
    private int flashStack;
    /// <summary>
    /// The flash rises to flashMaxAlpha over flashInTime and then falls back to zero over
    /// flashOutTime, 0.3 s in total.
    /// </summary>
    private readonly float flashTime = 0.1f;
    private readonly float flashInTime = 0.1f;
    private readonly float flashOutTime = 0.2f;
    private readonly float flashMaxAlpha = 0.8f;
    private Color flashColor = Color.white;

    private void Awake()
    {
        GameObject obj = this.gameObject;
        this.sprite = obj.GetComponent<tk2dSlicedSprite>();
    }

    private void Start()
    {
        // Sized once to the screen, so the mask covers it whatever the resolution.
        this.sprite.dimensions = new Vector2(GameManager.Instance.GetScreen().x, GameManager.Instance.GetScreen().y);
    }

    private void Update()
    {
        // All three animations advance in the same frame, so a flash can overlay a running fade.
        // Each one writes sprite.color, and the last writer of the frame wins.
        float deltaTime = Time.deltaTime;
        this.FadeOutAnimation(deltaTime);
        this.FadeInAnimation(deltaTime);
        this.FlashAnimation(deltaTime);
    }

    private void FadeOutAnimation(float deltaTime)
    {
        if (!this.isFadeOut)
        {
            return;
        }
        this.fadeOutTimer += deltaTime;

        if (this.fadeOutTimer < this.fadeOutTime)
        {
            // ゆるやかに暗くする
            float t = Mathf.Sin(90f * fadeOutTimer / fadeOutTime * Mathf.Deg2Rad);
            float alpha = Mathf.Lerp(0, 1.0f, t);
            this.sprite.color = new Color(0, 0, 0, alpha);
        }
        else
        {
            this.sprite.color = new Color(0, 0, 0, 1.0f);
            // The timer is reset so the next FadeOut starts from zero; the mask stays active and
            // black until a FadeIn.
            this.fadeOutTimer = 0.0f;
            this.isFadeOut = false;

            if (this.fadeOutFinish != null)
            {
                this.fadeOutFinish();
                this.fadeOutFinish = null;
            }
        }
    }

    private void FadeInAnimation(float deltaTime)
    {
        if (!this.isFadeIn)
        {
            return;
        }

        this.fadeInTimer += deltaTime;
        if (this.fadeInTimer < this.fadeInTime)
        {
            // ゆるやかに明るくする
            float t = Mathf.Sin(90f * fadeInTimer / fadeInTime * Mathf.Deg2Rad);
            float alpha = Mathf.Lerp(1.0f, 0, t);
            this.sprite.color = new Color(0, 0, 0, alpha);
        }
        else
        {
            this.sprite.color = new Color(0, 0, 0, 0f);
            this.fadeInTimer = 0.0f;
            this.isFadeIn = false;

            if (this.fadeInFinish != null)
            {
                // The callback may start another fade, which then keeps its own callback and the
                // mask active.
                GameMaskHandler finish = this.fadeInFinish;
                this.fadeInFinish = null;
                finish();
            }

            this.gameObject.SetActive(this.isFadeOut || this.isFadeIn || this.isFlash);
        }
    }

    private void FlashAnimation(float deltaTime)
    {
        if (!this.isFlash)
        {
            return;
        }

        this.flashTimer += deltaTime;

        // false means the rising phase and true the falling phase. The cosine curve below drops
        // from flashMaxAlpha at 0 s to 0 at flashOutTime.
        if (this.flashCounter)
        {
            // ゆるやかに消す
            if (this.flashTimer < this.flashOutTime)
            {
                float t = Mathf.Cos(90f * flashTimer / flashOutTime * Mathf.Deg2Rad);
                float alpha = Mathf.Lerp(0, flashMaxAlpha, t);
                this.sprite.color = new Color(flashColor.r, flashColor.g, flashColor.b, alpha);
            }
            else
            {
                // The flash ends by deactivating the object, unless a fade is still running.
                this.sprite.color = new Color(1.0f, 1.0f, 1.0f, 0f);
                this.flashTimer = 0.0f;
                this.flashCounter = false;
                this.isFlash = false;

                this.gameObject.SetActive(this.isFadeOut || this.isFadeIn);
            }
        }
        else
        {

            if (this.flashTimer < this.flashInTime)
            {
                float t = Mathf.Sin(90f * flashTimer / flashInTime * Mathf.Deg2Rad);
                float alpha = Mathf.Lerp(0, flashMaxAlpha, t);
                this.sprite.color = new Color(flashColor.r, flashColor.g, flashColor.b, alpha);
            }
            else
            {
                this.sprite.color = new Color(flashColor.r, flashColor.g, flashColor.b, flashMaxAlpha);
                this.flashTimer = 0.0f;
                this.flashCounter = true;
            }
        }
    }

    /// <summary>
    /// A second call during a fade out is ignored and its callback is dropped. The music is told to
    /// stop over fadeOutTime - 0.2 = 0.8 s, so the sound has ended before the screen is fully
    /// black.
    /// </summary>
    public void FadeOut(GameMaskHandler m)
    {
        if (this.isFadeOut)
        {
            return;
        }

        this.gameObject.SetActive(true);
        SoundManager.Instance.StopMusic(this.fadeOutTime - 0.2f);

        this.fadeOutFinish = m;
        this.fadeOutTimer = 0.0f;
        this.isFadeOut = true;
    }

    /// <summary>
    /// Forces opaque black at once, so a fade in starts from black even if no fade out came before
    /// it.
    /// </summary>
    public void FadeIn(GameMaskHandler m)
    {
        if (this.isFadeIn)
        {
            return;
        }

        this.gameObject.SetActive(true);

        this.fadeInFinish = m;
        this.sprite.color = new Color(0, 0, 0, 1f);

        this.fadeInTimer = 0.0f;
        this.isFadeIn = true;
    }

    /// <summary>
    /// Ignored while a flash is running, so the colour of a flash in progress cannot change part
    /// way through.
    /// </summary>
    public void DoFlash(Color color)
    {
        if (this.isFlash)
        {
            return;
        }

        this.flashTimer = 0.0f;
        this.flashCounter = false;
        this.isFlash = true;

        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        this.flashColor = color;
    }
}
