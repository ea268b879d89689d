/*
 * Tints text and sprites with a rainbow color shared by every instance. The color state is static.
 * The first instance updated in a frame advances it one step and clears onUpdate, and LateUpdate
 * sets the flag again for the next frame. Each step blends from one table entry to the next over
 * 1/30 s. Each instance applies the shared color with its own alpha to whichever of a text mesh
 * and a sprite it has.
 */
using UnityEngine;

public class RainbowTextController : MonoBehaviour 
{
    #region private
    private tk2dTextMesh textMesh;
    private tk2dSprite sprite;
    private int index = 0;
    private float alpha = 1.0f;
#endregion
    /// <summary>
    /// The index walks this table in order and wraps back to the first entry after the last.
    /// </summary>
    static readonly Color[] colorTable = new Color[]
    {
        new Color(0.0f, 0.0f, 0.0f),
        new Color(1.0f, 0.0f, 0.0f),
        new Color(1.0f, 0.0f, 1.0f),
        new Color(1.0f, 1.0f, 1.0f),
        new Color(0.0f, 1.0f, 1.0f),
        new Color(0.0f, 0.0f, 1.0f),
        new Color(0.0f, 0.0f, 0.0f),
        new Color(0.0f, 1.0f, 0.0f),
        new Color(1.0f, 1.0f, 0.0f),
        new Color(1.0f, 1.0f, 1.0f),
        new Color(1.0f, 0.0f, 1.0f),
        new Color(1.0f, 0.0f, 0.0f),
        new Color(0.0f, 0.0f, 0.0f),
        new Color(0.0f, 0.0f, 1.0f),
        new Color(0.0f, 1.0f, 1.0f),
        new Color(1.0f, 1.0f, 1.0f),
        new Color(1.0f, 1.0f, 0.0f),
        new Color(0.0f, 1.0f, 0.0f),
    };
    static Color baseColor = new Color(0.0f, 0.0f, 0.0f);
    static Color nextColor = new Color(1.0f, 0.0f, 0.0f);
    static Color color = new Color(0.0f, 0.0f, 0.0f);
    static readonly float time = 0.1f / 3.0f;
    static float timer = 0.0f;
    static bool onUpdate = true;
    static bool onLateUpdate = false;

    // Use this for initialization
    void Awake()
    {
        textMesh = this.GetComponent<tk2dTextMesh>();
        sprite = this.GetComponent<tk2dSprite>();
    }
	
	// Update is called once per frame
	void Update() 
    {
        if (textMesh != null)
        {
            // The color is written before the step below advances. So within one frame, the
            // instance that advances it shows the previous value, while instances updated after it
            // show the new one.
            textMesh.color = new Color(color.r, color.g, color.b, alpha);
            textMesh.Commit();
        }
        if (sprite != null)
        {
            sprite.color = new Color(color.r, color.g, color.b, alpha);
        }

        // The flag is static, so the step advances once per frame no matter how many instances
        // exist.
        if (onUpdate)
        {
            timer += Time.deltaTime;
            if (timer < time)
            {
                // A quarter sine eases the blend. For example, halfway through a step t ≈ 0.71 of
                // the way to nextColor.
                float t = Mathf.Sin(90 * (timer / time) * Mathf.Deg2Rad);
                color = Color.Lerp(baseColor, nextColor, t);
            }
            else
            {
                // The base becomes the entry at the current index, which from the second step on
                // is the color just reached. Then index and nextColor move one entry forward.
                color = baseColor = colorTable[index];
                ++index;
                if (index >= colorTable.Length) index = 0;
                nextColor = colorTable[index];
                timer = 0.0f;
            }
            onUpdate = false;
        }
	}

    void LateUpdate()
    {
        onUpdate = true;
    }
    public void SetAlpha(float _alpha)
    {
        // The new alpha shows on this instance's next Update.
        alpha = _alpha;
    }
    public void SetText(string str)
    {
        if (textMesh != null)
        {
            // No Commit is done here. The next Update commits the mesh along with the color.
            textMesh.text = str;
        }
    }
    public void SetScale(float s)
    {
        if (textMesh != null)
        {
            textMesh.scale = Vector3.one * s;
        }
        if (sprite != null)
        {
            sprite.scale = Vector3.one * s;
        }
    }
}
