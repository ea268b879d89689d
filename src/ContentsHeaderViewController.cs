/*
 * Slides a title sprite in from the left and a change button in from the right while fading the
 * header's child sprites and text meshes, and forwards header touches to an IContentsHeaderView.
 * Build stores the target and a ChangeType before Start runs. Start parks both parts at their
 * hidden offsets. Show or Hide then raise a flag that Update advances each frame; the two share
 * one timer and cancel each other. While neither plays, Slide and Pop types give the button a
 * short nudge or pulse every two seconds.
 */
using UnityEngine;

/// <summary>
/// ContentsHeaderViewController
/// コンテンツ用のUI
/// </summary>
public class ContentsHeaderViewController : MonoBehaviour
{
	private const string TAG = "ContentsHeaderViewController";

    /// <summary>
    /// The numeric values index the handler table in Update, so members must keep this order; None,
    /// Image and Static get no idle button animation.
    /// </summary>
    public enum ChangeType
    {
		None = 0,
		Image,
		Static,
		Slide,
		Pop,
    }

    //sprite
    public GameObject TitleObject;
    private tk2dSprite titleSprite;
    public GameObject ChangeButtonRoot;
    public GameObject ChangeButtonObjet;
    private tk2dCustomSprite changeButtonSprite;

    private IContentsHeaderView target;

    //anim
    public float AnimationTime = 0.2f;
    private bool isShowAnimation;
    private bool isHideAnimation;
    private float animationTimer;
    /// <summary>
    /// Extra distance beyond each part's width for its hidden position, so a 200-wide title rests
    /// at x = -250.
    /// </summary>
    private float moveOffset = 50f;
    /// <summary>
    /// titleLen and changeLen stay 0 until SetTilte, SetChangeButtonSprite or Start measures them;
    /// Start measures only while the value is still 0, so a size set earlier is kept.
    /// </summary>
    private float titleLen;
    private float changeLen;
    private Vector3 hidePosition;
    private Vector3 startPosition;
    private Vector3 addVector;
    private tk2dBaseSprite[] sprites;
    private tk2dTextMesh[] texts;
    private ChangeType type;

    //change btn anim
    private float btnAnimationTimer;
    private bool btnAnimation;
    private bool topButtonEnable = true;
    public bool TopButtonEnable {
		get {
			return topButtonEnable;
		}
		set {
			topButtonEnable = value;
		}
	}
    private float intervalTime = 2f;
    private float btnAnimationTime = 0.2f;

    /// <summary>
    /// Must be called before Start, which reads type to decide whether the change button is shown
    /// and where it starts.
    /// </summary>
    public void Build(IContentsHeaderView target = null, ChangeType type = ChangeType.None)
    {
        this.target = target;
        this.type = type;
    }

    void Awake()
    {
        //sprite取る
        sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
        texts = gameObject.GetComponentsInChildren<tk2dTextMesh>();

        if(TitleObject != null)
        {
            titleSprite = TitleObject.GetComponent<tk2dSprite>();
        }
        if(ChangeButtonObjet != null)
        {
            changeButtonSprite = ChangeButtonObjet.GetComponent<tk2dCustomSprite>();
        }
    }

    void Start()
    {
        if(type == ChangeType.None)
        {
            ChangeButtonObjet.SetActive(false);
        }
		else
		{
			ChangeButtonObjet.SetActive(true);
		}

        if(titleLen == 0f)
		{
			Bounds bounds = titleSprite.GetUntrimmedBounds();
			titleLen = bounds.size.x;
		}

        // Places the title fully left of its own width, so a later Show slides it in to x = 0.
        TitleObject.transform.localPosition = new Vector3(-(titleLen + moveOffset), 0f, 0f);

        if(ChangeButtonObjet.activeSelf)
        {
            if(changeLen == 0f)
            {
                Vector2 dimensions = changeButtonSprite.Size;
            	ChangeButtonRoot.transform.localPosition = new Vector3(-dimensions.x/2f, 0f, 0f);
				changeLen = dimensions.x;
            }
            
            ChangeButtonObjet.transform.localPosition = new Vector3(changeLen + moveOffset, 0f, 0f);
        }
    }


    void Update()
    {
		float dt = Time.deltaTime;
		ShowAnimation(dt);
        HideAnimation(dt);

		// Indexed by ChangeType, so a type outside 0 to 4 throws here; Image and Static map to
		// null.
		AnimationHandler[] funcs = {
			null,
			null,
			null,
			SlideAnimation,
			PopAnimation,
		};
		AnimationHandler func = funcs[(int)type];
		// The idle animation waits while a show or hide runs, and those also reset its timer
		// through InitBtnAnim.
		if(func != null && !isShowAnimation && !isHideAnimation)
		{
			func(dt);
		}
    }

    private delegate void AnimationHandler(float deltaTime);
    //ボタンアニメ
    private void SlideAnimation(float deltaTime)
    {
        btnAnimationTimer += deltaTime;
        if(btnAnimation)
        {
            if(btnAnimationTimer < btnAnimationTime)
            {
                // t rises from 0 to 1 and back to 0 over btnAnimationTime: at 0.1 s of 0.2 s the
                // angle is 90 degrees, t is 1 and the button sits 10 units right.
                float t = Mathf.Sin(180 * (btnAnimationTimer) / btnAnimationTime * Mathf.Deg2Rad);
                float btnpos = Mathf.Lerp(0f, 10f, t);
                ChangeButtonObjet.transform.localPosition = new Vector3(btnpos, 0f, 0f);
            }
            else
            {
                // Snapping to zero relies on the shown rest position being x = 0, which is where
                // ShowAnimation leaves the button.
                ChangeButtonObjet.transform.localPosition = Vector3.zero;
                btnAnimationTimer = 0f;
                btnAnimation = false;
            }
        }
        else
        {
            if(btnAnimationTimer > intervalTime)
            {
                btnAnimationTimer = 0f;
                btnAnimation = true;
            }
        }
    }

    private void PopAnimation(float deltaTime)
    {
        btnAnimationTimer += deltaTime;
        if(btnAnimation)
        {
            if(btnAnimationTimer < btnAnimationTime)
            {
                // Same sine arc as SlideAnimation, applied to scale: 1 at both ends and 1.1 at the
                // midpoint.
                float t = Mathf.Sin(180 * (btnAnimationTimer) / btnAnimationTime * Mathf.Deg2Rad);
                float btnpos = Mathf.Lerp(1f, 1.1f, t);
                ChangeButtonObjet.transform.localScale = Vector3.one * btnpos;
            }
            else
            {
                ChangeButtonObjet.transform.localScale = Vector3.one;
                btnAnimationTimer = 0f;
                btnAnimation = false;
            }
        }
        else
        {
            if(btnAnimationTimer > intervalTime)
            {
                btnAnimationTimer = 0f;
                btnAnimation = true;
            }
        }
    }

    private void InitBtnAnim()
    {
        btnAnimationTimer = 0f;
        btnAnimation = false;
    }


    private void ShowAnimation(float deltaTime)
    {   
        if(!isShowAnimation) return;
        // Resetting the idle timer on every frame of the show means the first nudge comes
        // intervalTime after the show ends.
        InitBtnAnim();
        animationTimer += deltaTime;
        if(animationTimer < AnimationTime)
        {
            //sin
            float t = Mathf.Sin(90 * (animationTimer) / AnimationTime * Mathf.Deg2Rad);
            // At half of AnimationTime the angle is 45 degrees and t is about 0.71; SmoothStep
            // then eases it again, so with titleLen 200 the title is near x = -52.
            float pos = Mathf.SmoothStep(-(titleLen + moveOffset), 0f, t);
            float posx = Mathf.SmoothStep(changeLen + moveOffset, 0f, t);
            
            TitleObject.transform.localPosition = new Vector3(pos, 0f, 0f);
            if(ChangeButtonObjet.activeSelf)
            {
                ChangeButtonObjet.transform.localPosition = new Vector3(posx, 0f, 0f);
            }

            SetAlpha(Mathf.SmoothStep(0f, 1f, t));
        }
        else
        {
            // The last frame snaps to exact rest values and full alpha, since the final
            // interpolated frame stops short of t = 1.
            TitleObject.transform.localPosition = Vector3.zero;

            if(ChangeButtonObjet.activeSelf)
            {
                ChangeButtonObjet.transform.localPosition = Vector3.zero;
            }
            
            SetAlpha(1f);
            animationTimer = 0f;
            isShowAnimation = false;

        }
    }

    private void HideAnimation(float deltaTime)
    {
        if(!isHideAnimation) return;
        InitBtnAnim();
        animationTimer += deltaTime;
        if(animationTimer < AnimationTime)
        {
            //sin
            float t = Mathf.Sin(90 * (animationTimer) / AnimationTime * Mathf.Deg2Rad);
            // Mirror of ShowAnimation: positions run from rest to the hidden offsets and alpha
            // runs from 1 to 0.
            float pos = Mathf.SmoothStep(0f, -(titleLen + moveOffset), t);
            float posx = Mathf.SmoothStep(0f, changeLen + moveOffset, t);

			TitleObject.transform.localPosition = new Vector3(pos, 0f, 0f);
            if(ChangeButtonObjet.activeSelf)
            {
                ChangeButtonObjet.transform.localPosition = new Vector3(posx, 0f, 0f);
            }
            
			SetAlpha(Mathf.SmoothStep(1f, 0f, t));
        }
        else
        {
            TitleObject.transform.localPosition = new Vector3(-(titleLen + moveOffset), 0f, 0f);

            if(ChangeButtonObjet.activeSelf)
            {
                ChangeButtonObjet.transform.localPosition = new Vector3(changeLen + moveOffset, 0f, 0f);
            }
            
            SetAlpha(0f);
            animationTimer = 0f;
            isHideAnimation = false;
        }
    }

    private void SetAlpha(float alpha)
    {
        // Inactive sprites are skipped, and RGB is set to white, so any tint on the header sprites
        // is replaced by plain white at the given alpha.
        foreach(var sprite in sprites)
        {
            if(!sprite.gameObject.activeSelf) continue;
            sprite.color = new Color(1f, 1f, 1f, alpha);
        }

        foreach(var text in texts)
        {
            text.color = new Color(1f, 1f, 1f, alpha);
            text.Commit();
        }
    }

    public void SetTilte(string spriteName)
    {
        if(titleSprite == null) return;

        // Remeasures the title width so later show and hide offsets match the new sprite.
        titleSprite.spriteId = titleSprite.GetSpriteIdByName(spriteName);
        Bounds bounds = titleSprite.GetUntrimmedBounds();
        titleLen = bounds.size.x;
    }

    public void SetChangeButtonSprite(string spriteName)
    {
        if(changeButtonSprite == null) return;

        changeButtonSprite.spriteId = changeButtonSprite.GetSpriteIdByName(spriteName);
        Vector2 dimensions = changeButtonSprite.Size;
        ChangeButtonRoot.transform.localPosition = new Vector3(-dimensions.x/2f, 0f, 0f);
        changeLen = changeButtonSprite.Size.x;
    }

    /// <summary>
    /// Expects a tk2dCustomCamera on the same object; the aspect fit controller is optional and is
    /// reset after the offset changes.
    /// </summary>
    public void SetOffset(float x, float y)
    {
        tk2dCustomCamera camera = gameObject.GetComponent<tk2dCustomCamera>();
        camera.SetOffset(x, y);

        UIAspectFitController hcontroller = gameObject.GetComponent<UIAspectFitController>();
        if (hcontroller != null) {
            hcontroller.Reset ();
        }
    }
    //---------------------------------
    public void Show(bool animated)
    {
        // A second show while one is animating is ignored, but a running hide is cancelled and the
        // shared timer restarts from zero.
        if(isShowAnimation) return;

        isHideAnimation = false;
        animationTimer = 0f;
		if (animated) {
            isShowAnimation = true;
		} else {
            TitleObject.transform.localPosition = Vector3.zero;
            
            if(ChangeButtonObjet.activeSelf)
            {
                ChangeButtonObjet.transform.localPosition = Vector3.zero;
            }
            
            SetAlpha(1f);
		}
    }

    public void Hide(bool animated)
    {
        if(isHideAnimation) return;

        isShowAnimation = false;
        animationTimer = 0f;
        if (animated) {
            isHideAnimation = true;
        } else {
            TitleObject.transform.localPosition = new Vector3(-(titleLen + moveOffset), 0f, 0f);

            if(ChangeButtonObjet.activeSelf)
            {
                ChangeButtonObjet.transform.localPosition = new Vector3(changeLen + moveOffset, 0f, 0f);
            }
            
            SetAlpha(0f);
        }
    }

    private bool IsAnimationPlaying()
    {
        return isShowAnimation || isHideAnimation;
    }

    private void ChangeMessage()
    {
        if (target != null) target.ChangeMessage();
    }

    /// <summary>
    /// Touches are dropped mid-animation or while TopButtonEnable is false, and do nothing when
    /// Build gave no target.
    /// </summary>
    private void TopMessage(GameObject obj)
    {
        if(IsAnimationPlaying()) return;
        if(!TopButtonEnable) return;

        if (target != null) target.TopMessage();
    }
}
