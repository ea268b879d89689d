/*
 * Wraps a unit cell with a label and several overlay marks: decked or exploring, selected,
 * checked, disabled and unknown. Each mark is shown by activating a child object, and decked and
 * exploring share one object. Awake resolves components, then OnReset hides every mark. Setup or
 * SetupMaster fills the inner UnitCellController, and Setup also sets the marks from user and menu
 * state. Blink selects the cell and pulses the selection frame's alpha in Update until its timer
 * runs out, then calls an optional callback.
 */
using UnityEngine;

public class CommonUnitCellController : MonoBehaviour
{
	#region INSPECTOR
	public GameObject unitCellObj;
	public GameObject deckedMarkObj;
	private tk2dSprite deckedMark;
	private DeckedBlinker deckedBlinker;
	public GameObject selectedObj;
	public GameObject checkedObj;
	public GameObject disabledObj;
	public GameObject labelObj;
	private tk2dTextMesh label;
	public GameObject unknownObj;
	public GameObject anchor;
	#endregion

	#region PUBLIC_PROPERTIES
	public UnitModel unitModel { get { return unitCell == null ? null : unitCell.unitModel; } }
	public UnitMasterModel unitMasterModel { get { return unitCell == null ? null : unitCell.unitMasterModel; } }

	/// <summary>
	/// Starts true because the DeckedMark setter acts only when the value changes. That lets
	/// OnReset's DeckedMark = false really hide the mark on the first reset.
	/// </summary>
	private bool isDecked = true;
	public bool DeckedMark
	{
		set
		{
			// The setter also acts while the explore icon is showing, even if the value is the
			// same. Any DeckedMark assignment therefore clears the explore state and restores the
			// decked icon when value is true.
			if (isDecked != value || isExplore)
			{
				isDecked = value;
				isExplore = false;
				deckedMarkObj.SetActive(value);

				if (value)
				{
					deckedMark.spriteId = deckedMark.GetSpriteIdByName ("mmh_icon01");
				}
			}
		}
		
		get { return isDecked; }
	}

	private bool isExplore = false;
	public bool ExploreMark
	{
		set
		{
			// This setter shares the decked-mark object with DeckedMark; the explore icon
			// replaces the decked icon on the same sprite.
			if (isExplore != value)
			{
				isExplore = value;
				// isDecked follows the explore value, so DeckedMark reads true while the explore
				// icon is shown.
				isDecked = value;
				deckedMarkObj.SetActive(value);
				
				if (value)
				{
					deckedMark.spriteId = deckedMark.GetSpriteIdByName ("mmh_icon04");
				}
			}
		}
		
		get { return isExplore; }
	}

	public tk2dTextMesh Label { get { return label; } }
	public bool Selected
	{
		set
		{
			selectedObj.SetActive(value);
		}
		get { return selectedObj.activeSelf; }
	}
	public bool Checked
	{
		set
		{
			checkedObj.SetActive(value);
		}
		get { return checkedObj.activeSelf; }
	}
	public bool Disabled
	{
		set
		{
			disabledObj.SetActive(value);
		}
		get { return disabledObj.activeSelf; }
	}
	public bool UnknownMark
	{
		set
		{
			unknownObj.SetActive(value);
		}
		get { return unknownObj.activeSelf; }
	}
	/// <summary>
	/// Label scales: 0.6 for normal cells, 0.85 for album and unknown cells.
	/// </summary>
	public static readonly float DEFAULT_LABEL_SCALE = 0.6f;
	public static readonly float ALBUM_LABEL_SCALE = 0.85f;
	#endregion

	#region PUBLIC_PROPERTIES
	/// <summary>
	/// Forwards to the inner unit cell. It reads false and ignores writes when that cell is
	/// missing.
	/// </summary>
	public bool Favorite
	{
		get
		{
			if (unitCell)
			{
				return unitCell.Favorite;
			}

			return false;
		}

		set
		{
			if(unitCell)
			{
				unitCell.Favorite = value;
			}
		}
	}
	#endregion

	#region UNITY_CALLBACK
	void Awake()
	{
		if (unitCellObj != null)
		{
			unitCell = unitCellObj.GetComponent<UnitCellController>();
		}
		if (selectedObj != null)
		{
			selectedMark = selectedObj.GetComponent<tk2dSlicedSprite>();
		}
		if (labelObj != null)
		{
			label = labelObj.GetComponent<tk2dTextMesh>();
		}
		if (deckedMarkObj != null)
		{
			deckedMark = deckedMarkObj.GetComponent<tk2dSprite>();
			deckedBlinker = deckedMarkObj.GetComponent<DeckedBlinker>();
		}
		
		// OnReset runs after the lookups, so a fresh cell shows the unit and no marks, with the
		// label at default scale.
		OnReset();
	}
	#endregion

	#region PUBLIC_METHOD
	public void OnReset()
	{
		unitCellObj.SetActive(true);
		DeckedMark = false;
		Selected = false;
		Checked = false;
		Disabled = false;
		UnknownMark = false;
		label.scale = new Vector3(DEFAULT_LABEL_SCALE, DEFAULT_LABEL_SCALE, 1.0f);
		label.Commit();
	}

	/// <summary>
	/// Zeroing the timer makes Update skip the blink. The alpha stays where it was and the end
	/// callback does not run.
	/// </summary>
	public void OnDispose()
	{
		blinkTimer = 0.0f;
	}

	const float PI2 = Mathf.PI * 2.0f;
	/// <summary>
	/// While the timer runs and the cell is selected, alpha = cos(blinkRad) × 0.25 + 0.75, which
	/// ranges from 0.5 to 1.0. blinkRad advances 8 cycles per second, so the first frame starts at
	/// 1.0. When the timer reaches zero, alpha is set back to 1 and whenBlinkEnd is called.
	/// </summary>
	void Update()
	{
		if (0.0f < blinkTimer)
		{
			blinkTimer -= Time.deltaTime;
			if (0.0f < blinkTimer)
			{
				if (Selected)
				{
					float c = Mathf.Cos(blinkRad) * 0.25f + 0.75f;
					blinkRad += PI2 * Time.deltaTime * 8.0f;
					if(PI2 < blinkRad) blinkRad -= PI2;
					
					Color col = selectedMark.color;
					col.a = c;
					selectedMark.color = col;
				}
			}
			else
			{
				blinkTimer = 0.0f;

				Color col = selectedMark.color;
				col.a = 1.0f;
				selectedMark.color = col;

				if(whenBlinkEnd != null) whenBlinkEnd();
			}
		}
	}

	/// <summary>
	/// The explore lookup happens only for units that are not decked, so a decked unit always shows
	/// the decked icon. The blinker restarts whenever either icon is shown.
	/// </summary>
	public void Setup(UnitModel unitModel)
	{
		unitCell.Setup(unitModel);

		bool IsDecked = UserManager.Instance.User.IsDecked(unitModel.Uid);
		bool isExplore = false;
		DeckedMark = IsDecked;

		if(!IsDecked)
		{
			isExplore = MenuManager.Instance.IsExploring(unitModel.Uid);

			ExploreMark = isExplore;
		}

		if(IsDecked || isExplore)
		{
			if(deckedBlinker != null)
			{
				deckedBlinker.Reset ();
			}
		}
	}

	/// <summary>
	/// Album mode also enlarges and recolors the label and clears Favorite. Without album mode only
	/// the inner cell is filled and the label keeps its current scale.
	/// </summary>
	public void SetupMaster(UnitMasterModel model, bool isAlbum = false)
	{
		unitCell.SetupMaster(model);
		if (isAlbum)
		{
			label.scale = new Vector3(ALBUM_LABEL_SCALE, ALBUM_LABEL_SCALE, 1.0f);
			label.textureGradientX = 1;
			label.textureGradientY = 0;
			label.Commit();
			Favorite = false;
		}
	}

	/// <summary>
	/// Clears the inner cell before hiding it, so no unit data remains behind the unknown mark. The
	/// label uses the album scale.
	/// </summary>
	public void SetupUnknown()
	{
		UnknownMark = true;
		Favorite = false;
		unitCell.Clear();
		unitCellObj.SetActive(false);
		label.scale = new Vector3(ALBUM_LABEL_SCALE, ALBUM_LABEL_SCALE, 1.0f);
		label.textureGradientX = 1;
		label.textureGradientY = 0;
		label.Commit();
	}

	/// <summary>
	/// Forces the selection frame on and restarts the phase at zero. A new call replaces any
	/// earlier callback before that callback has run.
	/// </summary>
	public void Blink(float blinkTime, System.Action whenEnd = null)
	{
		Selected = true;
		blinkTimer = blinkTime;
		whenBlinkEnd = whenEnd;
		blinkRad = 0.0f;
	}
	#endregion

	#region PRIVATE_METHOD
	UnitCellController unitCell;
	tk2dSlicedSprite selectedMark;
	float blinkTimer = 0.0f;
	float blinkRad = 0.0f;
	System.Action whenBlinkEnd;
	#endregion
}
