/*
 * Keeps anchored objects and sliced sprites in step with one sliced sprite's size, and animates
 * that size for Open and Close. Update compares the size each frame with the last one seen and
 * applies the difference, so any resize, including the 45-unit height stretch, also moves and
 * resizes the anchored parts.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// UISlicedSpriteAnchor.
/// </summary>
public class UISlicedSpriteAnchor : MonoBehaviour
{
	public GameObject slicedSpriteObj;
	private tk2dSlicedSprite slicedSprite;
	public GameObject[] anchoredObjs;
	public GameObject[] anchoredSlicedSpriteObjs;
	private tk2dSlicedSprite[] anchoredSlicedSprites;
	
	private bool open;
	private Vector2 prevSize = Vector2.zero;

	private bool changing;

	void Awake()
	{
		//Anchored Sliced Sprite
		anchoredSlicedSprites = new tk2dSlicedSprite[anchoredSlicedSpriteObjs.Length];
		for (int i = 0; i < anchoredSlicedSprites.Length; ++i) {
			anchoredSlicedSprites [i] = anchoredSlicedSpriteObjs [i].GetComponent<tk2dSlicedSprite>();
		}
	}

	void Start()
	{
		if (slicedSpriteObj == null) {
			//Get sliced sprite object from child.
			slicedSprite = GetComponentInChildren<tk2dSlicedSprite>();
		} else {
			//Get sprite object.
			slicedSprite = slicedSpriteObj.GetComponent<tk2dSlicedSprite>();
		}

		if (slicedSprite == null) {
			return;
		}
		
		prevSize = slicedSprite.dimensions;
	}
	
	void Update()
	{
		if (slicedSprite == null) {
			return;
		}

		Vector2 dimens = slicedSprite.dimensions;
		if (dimens == prevSize) {
			return;
		}
		
		//Changed sliced sprite dimensions.
		Vector2 diff = dimens - prevSize;
		
		//Transform object.
		foreach (GameObject obj in anchoredObjs) {
			// Y is negated, so growing by 20 in height moves each object 20 down while the
			// anchored sprites grow by the same 20.
			obj.transform.localPosition += new Vector3(diff.x, -diff.y, 0f);
		}
		
		//Sliced Sprite dimensions.
		foreach (tk2dSlicedSprite sliced in anchoredSlicedSprites) {
			sliced.dimensions += diff;
		}

		prevSize = dimens;
	}

	public bool IsOpen
	{
		get { return open; }
		// Setting IsOpen changes only the flag, not the size.
		set { open = value; }
	}

	public bool IsChanging
	{
		get { return changing; }
	}
	
	public void Open(System.Action whenEnd)
	{
		if (open) return;
		if (changing) return;
		// changing blocks Open and Close until the stretch ends; only Open reports completion.
		changing = true;

		StartCoroutine (
			StretchProduction(0.1f, new Vector2(0.0f, 45.0f), () => {
				open = true;
				changing = false;
				if (whenEnd != null) whenEnd();
			}));
	}
	
	public void Close()
	{
		if (!open) return;
		if (changing) return;
		changing = true;

		StartCoroutine (
			StretchProduction (0.1f, new Vector2(0.0f, -45.0f), () => {
				open = false;
				changing = false;
			}));
	}

	private IEnumerator StretchProduction(float productionTime, Vector2 extendSize, System.Action whenEnd)
	{
		Vector2 orisinalSize = slicedSprite.dimensions;
		
		float time = 0;
		while (time < productionTime) {
			Vector2 addSize = extendSize * (time / productionTime);
			// Added size is truncated toward zero to an even whole number: halfway through a +45
			// stretch, 22.5 becomes 22; the line after the loop then applies the exact 45.
			addSize.x = (int)(addSize.x / 2) * 2;
			addSize.y = (int)(addSize.y / 2) * 2;
			slicedSprite.dimensions = orisinalSize + addSize;
			yield return null;
			time += Time.deltaTime;
		}

		slicedSprite.dimensions = orisinalSize + extendSize;

		if (whenEnd != null) whenEnd();
	}
}
