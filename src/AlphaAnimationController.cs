/*
 * Fades a group of tk2d sprites and text meshes together by scaling their alpha. Awake, and later
 * Add, collect every sprite and text under the given roots and record each sprite's starting
 * alpha. SetAlpha applies a 0 to 1 factor to all of them and reports it to the OnUpdate listener.
 * StartAppear and StartDisappear run coroutines that call SetAlpha once per frame and then invoke
 * an optional completion action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AlphaAnimationController : MonoBehaviour 
{
    private const float SpriteAppearProductionTime    = 0.1f;
    private const float SpriteDisappearProductionTime = 0.1f;

    /// <summary>
    /// Kept index-aligned with alphaAnimationSpritesOriginal: both lists are appended in pairs, so
    /// the nth sprite belongs to the nth recorded alpha.
    /// </summary>
    private List<tk2dBaseSprite> alphaAnimationSprites         = new List<tk2dBaseSprite>();
    private List<float> alphaAnimationSpritesOriginal = new List<float>();
    private List<tk2dTextMesh> alphaAnimationTexts             = new List<tk2dTextMesh>();

    public GameObject[] alphaAnimationRoots;

    /// <summary>
    /// Holds a single listener: the setter replaces any earlier one rather than adding to it, and
    /// SetAlpha calls it with the factor it has just applied.
    /// </summary>
    private System.Action<float> onUpdate;

    public System.Action<float> OnUpdate
    {
        set
        {
            this.onUpdate = value;
        }
    }
    private void Awake()
    {
        foreach(GameObject root in alphaAnimationRoots)
        {
            // GetComponentsInChildren without includeInactive skips components on inactive
            // children, so those are never faded.
            tk2dBaseSprite[] sprites = root.GetComponentsInChildren<tk2dBaseSprite>();
            if (sprites != null)
            {
                foreach (tk2dBaseSprite sprite in sprites)
                {
                    alphaAnimationSprites.Add(sprite);
                    // The alpha a sprite has at this moment becomes its full-visibility value, so
                    // SetAlpha(1) restores it rather than forcing 1.
                    alphaAnimationSpritesOriginal.Add(sprite.color.a);
                }
            }

            tk2dTextMesh[] texts = root.GetComponentsInChildren<tk2dTextMesh>();
            if (texts != null)
            {
                foreach (tk2dTextMesh text in texts)
                {
                    alphaAnimationTexts.Add(text);
                }
            }
        }
    }

    public void StartAppear(float time, System.Action whenEnd = null)
    {
        SetAlpha(0.0f);
        StartCoroutine(SpriteAppearProduction(time, whenEnd));
    }

    public void StartAppear(System.Action whenEnd = null)
    {
        SetAlpha(0.0f);
        StartAppear(SpriteAppearProductionTime, whenEnd);
    }

    public void StartDisappear(float time, System.Action whenEnd = null)
    {
        // A coroutine cannot start on an inactive object, so in that case nothing runs and whenEnd
        // is never called.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(SpriteDisappearProduction(time, whenEnd));
        }
    }

    public void StartDisappear(System.Action whenEnd = null)
    {
        StartDisappear(SpriteDisappearProductionTime, whenEnd);
    }

    public void SetAlpha(float alpha)
    {
        List<tk2dBaseSprite>.Enumerator spriteEnumerator = alphaAnimationSprites.GetEnumerator();
        List<float>.Enumerator originalEnumerator = alphaAnimationSpritesOriginal.GetEnumerator();
        // Walks both lists in step and stops at the shorter one. For example, a sprite recorded at
        // 0.8 with alpha 0.5 gets 0.4.
        while (spriteEnumerator.MoveNext() && originalEnumerator.MoveNext())
        {
            tk2dBaseSprite sprite = spriteEnumerator.Current;
            float originalAlpha = originalEnumerator.Current;
            Color color = sprite.color;
            sprite.color = new Color(color.r, color.g, color.b, originalAlpha * alpha);
        }

        foreach (tk2dTextMesh text in alphaAnimationTexts)
        {
            Color color = text.color;
            // Unlike sprites, texts take the factor directly as their alpha, so a text that
            // started at 0.8 ends at 1 after SetAlpha(1). Commit pushes the new colour to the
            // mesh.
            text.color = new Color(color.r, color.g, color.b, alpha);
            text.Commit();
        }

        if (this.onUpdate != null)
        {
            this.onUpdate(alpha);
        }
    }

    private IEnumerator SpriteAppearProduction(float productionTime, System.Action whenEnd)
    {
        float time = 0.0f;

        while (time < productionTime)
        {
            // With productionTime 0.1 and frames of about 0.033 s, alpha runs 0, 0.33, 0.67 and
            // 0.99, then the loop exits at 0.132. A productionTime of zero or less skips both the
            // loop and the division.
            float alpha = time / productionTime;
            SetAlpha(alpha);
            yield return null;
            time += Time.deltaTime;
        }
        // Sets the exact end value, because the last frame inside the loop always stays below 1.
        SetAlpha(1.0f);

        if (whenEnd != null)
        {
            whenEnd();
        }
    }

    private IEnumerator SpriteDisappearProduction(float productionTime, System.Action whenEnd)
    {
        float time = 0.0f;

        while (time < productionTime)
        {
            // Mirror of the appear ramp: it starts at 1 and falls toward 0 by the same steps.
            float alpha = 1.0f - time / productionTime;
            SetAlpha(alpha);
            yield return null;
            time += Time.deltaTime;
        }
        SetAlpha(0.0f);

        if (whenEnd != null)
        {
            whenEnd();
        }
    }

    public void Add(GameObject root)
    {
        tk2dBaseSprite[] sprites = root.GetComponentsInChildren<tk2dBaseSprite>();
        if (sprites != null)
        {
            foreach (tk2dBaseSprite sprite in sprites)
            {
                alphaAnimationSprites.Add(sprite);
                // Captures the current alpha, so a root added while faded keeps that faded value
                // as its full value.
                alphaAnimationSpritesOriginal.Add(sprite.color.a);
            }
        }

        tk2dTextMesh[] texts = root.GetComponentsInChildren<tk2dTextMesh>();
        if (texts != null)
        {
            foreach (tk2dTextMesh text in texts)
            {
                alphaAnimationTexts.Add(text);
            }
        }
    }
}
