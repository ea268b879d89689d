/*
 * Shows a row of defense count icons for one side and removes them one at a time. Build wraps
 * every icon sprite in a DefenseIcon and hides everything; Initialise then reveals the first count
 * icons, centred and staggered by coroutines, and Decrement hides them from the last shown
 * backward. Update forwards the frame time to each DefenseIcon so its pop-in scale pulse runs.
 */
using UnityEngine;
using System.Collections;

public class DefenseIconController : MonoBehaviour
{

    public GameObject[] icons;
    int count;

    static string TAG = "DefenseIconController";

    System.Collections.ArrayList DefenseIcons = new System.Collections.ArrayList();

    // Use this for initialization
    public void Build(GameUtility.UnitStand stand)
    {
        int n = 0;
        foreach(GameObject o in icons){
            tk2dCustomSprite sprite = o.GetComponent<tk2dCustomSprite>();
            DefenseIcons.Add(new DefenseIcon(sprite, stand));
            n++;
        }
        gameObject.SetActive(false);
    }

    public void Initialise(int count)
    {
        if (count < 1) return;
        gameObject.SetActive(true);

        this.count = count;
        float size = 20f;
        int i = 0;
        foreach(DefenseIcon icon in DefenseIcons){
            if (i < count)
            {
                // Centres the row on zero with 20-unit spacing: count 3 places icons at x = -20, 0
                // and 20.
                Vector3 pos = new Vector3(-10 * (count - 1) + i * size, 0, 0);
                // Each icon appears 0.1 s after the previous one.
                StartCoroutine(this.ShowIcon(icon, pos, 0.1f *i));
            }
            i++;
        }
    }

    IEnumerator ShowIcon(DefenseIcon icon, Vector3 pos, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        icon.Show(pos);
    }

    // Update is called once per frame
    void Update()
    {
        float delta = Time.deltaTime;

        foreach(DefenseIcon icon in DefenseIcons){
            icon.Update(delta);
        }
    }

    public void Decrement()
    {
        // Pre-decrement: after Initialise(3), successive calls hide icons 2, 1 and 0.
        DefenseIcon icon =  (DefenseIcon)this.DefenseIcons[--this.count];
        icon.Hide();
    }

    public float AnimationTime{
        get{
            // A fixed value, independent of the 0.12 s per-icon pulse.
            return 0.3f;
        }
    }

    class DefenseIcon
    {
        tk2dCustomSprite sprite;
        bool isAnimation;
        float animationTimer;
        float animationTime = 0.12f;

        public DefenseIcon(tk2dCustomSprite sprite, GameUtility.UnitStand stand)
        {
            this.sprite = sprite;

            // Side 0 takes the s02 sprite; every other side takes s01.
            string spriteName = (int)stand == 0 ? "ico_sword_s02" : "ico_sword_s01";
            sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
            sprite.gameObject.SetActive(false);
        }

        public void Show(Vector3 pos)
        {
            sprite.gameObject.SetActive(true);
            sprite.gameObject.transform.localPosition = pos;
            animationTimer = 0;
            isAnimation = true;
        }

        public void Update(float deltaTime)
        {
            if (!isAnimation) return;
            animationTimer += deltaTime;
            if (animationTimer < animationTime)
            {
                float deg = 180f * animationTimer / animationTime;
                float rad = deg * Mathf.Deg2Rad;
                float t = Mathf.Sin(rad);
                // Scale pulses from 1 to 1.4 and back over 0.12 s, peaking at 0.06 s.
                float pow = Mathf.Lerp(1f, 1.4f, t);
                sprite.scale = Vector3.one * pow;
            }
            else
            {
                sprite.scale = Vector3.one;
                animationTimer = 0;
                isAnimation = false;
            }
        }

        public void Hide()
        {
            sprite.gameObject.SetActive(false);
        }
    }
}
