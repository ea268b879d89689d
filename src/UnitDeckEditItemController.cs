/*
 * Drives one selectable unit cell in the deck-edit list. Awake caches the tk2d components behind
 * the assigned GameObjects and hides the decked, selected and disabled overlays. The properties
 * toggle those overlays. Update animates two effects: a decaying horizontal shake of the anchor
 * started by Shake, and an alpha pulse on the selection frame while it is visible.
 */
using UnityEngine;

public class UnitDeckEditItemController : MonoBehaviour
{
	/// <summary>
	/// Length of a shake in seconds; Update counts shakeTimer down from this value to zero.
	/// </summary>
	private static readonly float ShakeTime = 0.3f;

	public GameObject unitObj;

	private UnitCellController unit;

	public GameObject deckedMarkObj;

	private tk2dSprite deckedMark;

	private DeckedBlinker deckedBlinker;

	public GameObject selectedMarkObj;

	public tk2dSlicedSprite selectedMark;

	public GameObject disableObj;

	public GameObject labelObj;

	private tk2dTextMesh label;

	public GameObject anchor;

	public GameObject favoriteObj;

	public bool IsRemoveItem;

	private float shakeTimer;

	private float rad;

	private bool isDecked;

	private bool isExplore;

	public UnitModel unitModel
	{
		get
		{
			return unit.unitModel;
		}
	}

	/// <summary>
	/// DeckedMark and ExploreMark share deckedMarkObj and its sprite but keep separate flags. Each
	/// setter acts only when its own flag changes, and it then shows or hides the shared object and
	/// picks that mark's sprite.
	/// </summary>
	public bool DeckedMark
	{
		get
		{
			return isDecked;
		}
		set
		{
			if (isDecked != value)
			{
				isDecked = value;
				deckedMarkObj.SetActive(value);
				if (value)
				{
					deckedMark.spriteId = deckedMark.GetSpriteIdByName("mmh_icon01");
				}
			}
		}
	}

	public bool ExploreMark
	{
		get
		{
			return isExplore;
		}
		set
		{
			if (isExplore != value)
			{
				isExplore = value;
				deckedMarkObj.SetActive(value);
				if (value)
				{
					deckedMark.spriteId = deckedMark.GetSpriteIdByName("mmh_icon04");
				}
			}
		}
	}

	/// <summary>
	/// Reads false when no selection object is assigned. Setting the mark resets rad, so the pulse
	/// restarts at full brightness.
	/// </summary>
	public bool SelectedMark
	{
		get
		{
			if (selectedMarkObj == null)
			{
				return false;
			}
			return selectedMarkObj.activeSelf;
		}
		set
		{
			selectedMarkObj.SetActive(value);
			rad = 0f;
		}
	}

	public tk2dTextMesh Label
	{
		get
		{
			return label;
		}
	}

	public bool Disabled
	{
		get
		{
			return disableObj.activeSelf;
		}
		set
		{
			disableObj.SetActive(value);
		}
	}

	public bool Favorite
	{
		set
		{
			if (favoriteObj != null)
			{
				favoriteObj.SetActive(value);
			}
		}
	}

	/// <summary>
	/// disableObj is used without a null check, so it must be assigned. The other references are
	/// optional here.
	/// </summary>
	private void Awake()
	{
		if (deckedMarkObj != null)
		{
			deckedMarkObj.SetActive(false);
			deckedMark = deckedMarkObj.GetComponent<tk2dSprite>();
			deckedBlinker = deckedMarkObj.GetComponent<DeckedBlinker>();
		}
		if (selectedMarkObj != null)
		{
			selectedMarkObj.SetActive(false);
			selectedMark = selectedMarkObj.GetComponent<tk2dSlicedSprite>();
		}
		disableObj.SetActive(false);
		if (unitObj != null)
		{
			unit = unitObj.GetComponent<UnitCellController>();
		}
		if (labelObj != null)
		{
			label = labelObj.GetComponent<tk2dTextMesh>();
		}
	}

	/// <summary>
	/// Requires unitObj, since unit is only cached from it in Awake. The favorite overlay follows
	/// MenuManager's favorites for the unit's Uid.
	/// </summary>
	public void Setup(UnitModel unitModel)
	{
		unit.Setup(unitModel);
		if (favoriteObj != null)
		{
			favoriteObj.SetActive(MenuManager.Instance.FavoriteUnitContains(unitModel.Uid));
		}
	}

	/// <summary>
	/// Commit makes the text mesh apply the new text.
	/// </summary>
	public void SetLabel(string _label)
	{
		if (label != null)
		{
			label.text = _label;
			label.Commit();
		}
	}

	public void SetLabelGradient(int x, int y)
	{
		if (label != null)
		{
			label.textureGradientX = x;
			label.textureGradientY = y;
			label.Commit();
		}
	}

	public void Shake()
	{
		shakeTimer = ShakeTime;
	}

	private void Update()
	{
		// Amplitude shrinks linearly as the timer runs down, from 0.3 * 20 = 6 units at the start.
		// The sine argument shakeTimer * π * 20 gives a 0.1 s period, which is three swings over
		// the shake. Once the timer passes zero, x snaps back to 0.
		if (0f < shakeTimer)
		{
			shakeTimer -= UnityEngine.Time.deltaTime;
			Vector3 localPosition = anchor.transform.localPosition;
			if (shakeTimer <= 0f)
			{
				localPosition.x = 0f;
			}
			else
			{
				float amplitude = shakeTimer * 20f;
				localPosition.x = Mathf.Sin(shakeTimer * 3.14159274f * 20f) * amplitude;
			}
			anchor.transform.localPosition = localPosition;
		}
		if (SelectedMark)
		{
			// Alpha swings between 0.5 and 1.0, computed as cos * 0.25 + 0.75. rad grows by 2π per
			// second, giving one pulse per second.
			float blinkAlpha = Mathf.Cos(rad) * 0.25f + 0.75f;
			rad += 6.28318548f * UnityEngine.Time.deltaTime;
			Color color = selectedMark.color;
			color.a = blinkAlpha;
			selectedMark.color = color;
		}
	}

	public void ResetDeckedBlinker()
	{
		if (deckedBlinker != null)
		{
			deckedBlinker.Reset();
		}
	}
}
