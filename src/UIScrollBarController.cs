using UnityEngine;

public class UIScrollBarController : MonoBehaviour {
	
	static string TAG = "UIScrollBarController";
    void Awake()
    {
        barA = barAObject.GetComponent<tk2dSlicedSprite>();
        barB = barBObject.GetComponent<tk2dSlicedSprite>();
    }

	void OnEnable () {
		// Re-enabling the object hides it again when the content fits the view.
		if (viewSize.y > contentsLength) {
			gameObject.SetActive(false);
		}
	}

	bool	isVflick			= false;
	public	GameObject	barAObject;
	public	GameObject	barBObject;
	tk2dSlicedSprite	barA;
	tk2dSlicedSprite	barB;

	Vector3	viewSize			= new Vector3();
	public	void	Initialize(Vector3 viewSize, float contentsLength, bool isVflick) {
		this.isVflick			= isVflick;
		this.viewSize			= viewSize;
		this.contentsLength		= contentsLength;

		if (isVflick) {
			if (viewSize.y > contentsLength) {
				gameObject.SetActive(false);
			}
			else {
				gameObject.SetActive(true);
				// Example: a 300-high view over 900 of content gives a 100-high thumb.
				float barHeight		= viewSize.y / contentsLength * viewSize.y;
				barA.dimensions		= new Vector2(barA.dimensions.x, viewSize.y);
				barB.dimensions		= new Vector2(barB.dimensions.x, barHeight);
				gameObject.transform.localPosition	= new Vector3(viewSize.x * 0.5f - barA.dimensions.x * 0.5f, 0, 0);
				barBObject.transform.localPosition	= new Vector3(barBObject.transform.localPosition.x, viewSize.y * 0.5f, barBObject.transform.localPosition.z);
				defaultPosition		= barBObject.transform.localPosition;
				defaultDimensions	= barB.dimensions;
				barB.anchor			= tk2dBaseSprite.Anchor.UpperCenter;
			}
		}
	}

	float				contentsLength	= 0;
	Vector3 			defaultPosition = Vector3.zero;
	Vector2 			defaultDimensions = Vector2.zero;
	readonly float		borderMax		= 3;

	void	Start () {
		SetSpriteBorder(barA);
		SetSpriteBorder(barB);
	}

	/// <summary>
	/// Converts a 3-pixel border into a fraction of the sprite's pixel size, found as bounds size
	/// over texel size. Only top and bottom get a border.
	/// </summary>
	void	SetSpriteBorder(tk2dSlicedSprite sprite) {
		if (sprite == null) {
			return;
		}
		tk2dSpriteDefinition spriteDef	= sprite.GetCurrentSpriteDef();
		Vector3 size		= spriteDef.boundsData[1];
		Vector3 spriteSize	= new Vector3(size.x / spriteDef.texelSize.x, size.y / spriteDef.texelSize.y, 1);
		sprite.borderTop	= borderMax / spriteSize.y;
		sprite.borderBottom	= borderMax / spriteSize.y;
		sprite.borderLeft	= 0 / spriteSize.x;
		sprite.borderRight	= 0 / spriteSize.x;
	}
	
	void	Update () {
	}
	
	public	void	Move(float moveLength) {
		if (!gameObject.activeSelf) {
			return;
		}
		float sliderLength	= 0;
		if (isVflick) {
			// Scales a content offset onto the track. With view 300 and content 900, an offset of
			// -300 moves the thumb -100.
			sliderLength		= moveLength / contentsLength * viewSize.y;
			// Positive means scrolled past the top. The thumb stays pinned at the top and shrinks
			// by the overshoot, down to 6.
			if (sliderLength > 0) {
				float height		= defaultDimensions.y - sliderLength;
				if (height < borderMax * 2) {
					height				= borderMax * 2;
				}
				barB.anchor				= tk2dBaseSprite.Anchor.UpperCenter;
				barB.dimensions			= new Vector2(barB.dimensions.x, height);
				barBObject.transform.localPosition = defaultPosition;
			}
			else if (sliderLength < -(viewSize.y - defaultDimensions.y)) {
				float height		= defaultDimensions.y + (sliderLength + (viewSize.y - defaultDimensions.y));
				if (height < borderMax * 2) {
					height				= borderMax * 2;
				}
				barB.anchor				= tk2dBaseSprite.Anchor.LowerCenter;
				barB.dimensions			= new Vector2(barB.dimensions.x, height);
				barBObject.transform.localPosition = new Vector3(defaultPosition.x, defaultPosition.y - viewSize.y, defaultPosition.z);
			}
			else {
				barB.anchor				= tk2dBaseSprite.Anchor.UpperCenter;
				barB.dimensions			= defaultDimensions;
				// In range, the thumb keeps its size and slides. Example: -100 moves its top from
				// 150 to 50.
				barBObject.transform.localPosition = new Vector3(defaultPosition.x, defaultPosition.y + sliderLength, defaultPosition.z);
			}
		}
		else {
		}
	}
}
