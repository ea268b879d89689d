/*
 * Pulses a sprite's alpha and scale, in step across every instance, from one static phase counter.
 * The first instance to Update in a frame advances the counter, and LateUpdate clears the flag for
 * the next frame. Setting Disabled resets the phase, and each instance then shows itself at full
 * opacity and size.
 */
using UnityEngine;

public class DeckedBlinker : MonoBehaviour
{
    private tk2dSprite sprite;
    private float val = 1;

    private static float counter;
    /// <summary>
    /// Lets the shared counter advance only once per frame, however many instances exist.
    /// </summary>
    private static bool updated;
    private static bool disabled;

    static float minSize = 0.05f;
    static float minAlpha = 0.3f;
    static float speed = Mathf.PI;

    public static bool Disabled
    {
        get
        {
            return disabled;
        }

        set
        {
            disabled = value;
            if (value)
            {
                // Restarting at zero means the pulse resumes from its full-size peak, since cos(0)
                // is 1.
                counter = 0;
            }
        }
    }

    void Awake()
    {
        sprite = gameObject.GetComponentInChildren<tk2dSprite>();
    }

    void Update()
    {
        if (Disabled)
        {
            Reset();
            return;
        }

        if (!updated)
        {
            updated = true;

            // At a speed of PI per second, one full 2π cycle takes two seconds.
            counter += Time.deltaTime * speed;
            if (Mathf.PI * 2 <= counter)
            {
                counter -= Mathf.PI * 2;
            }
        }

        if (gameObject.activeInHierarchy)
        {
            float r = Mathf.Cos(counter);
            SetBlink(r);
        }
    }

    public void Reset()
    {
        SetBlink(1);
    }

    private void SetBlink(float _val)
    {
        // Skips the rewrite of colour and scale when the value has not changed.
        if (val == _val)
        {
            return;
        }
        val = _val;

        Color color = sprite.color;
        // val runs from -1 to 1, so alpha runs from 0.4 to 1.0. For example, val=-1 gives
        // 1-0.3-0.3=0.4. Scale likewise runs from 0.9 to 1.0.
        color.a = 1 - minAlpha + val * minAlpha;
        sprite.color = color;

        float scale = 1 - minSize + val * minSize;
        gameObject.transform.localScale = new Vector3(scale, scale, scale);
    }

    private void LateUpdate()
    {
        updated = false;
    }

}
