/*
 * Represents one slot of the deck being edited, which points to the list item placed in it.
 * SetUnit links an item: it shows the slot's own unit cell, marks the item as decked and disabled,
 * and raises onFill. Unreference undoes those marks on the item and raises onUnlink. Unlink does
 * the same and also hides the cell. SetAlpha fades every sprite and text mesh under the slot, and
 * Update scales the selection pulse by that same alpha.
 */
using System;
using UnityEngine;

public class UnitDeckSlotController : MonoBehaviour
{
	public int slot;

	public GameObject unitObj;

	private UnitCellController unit;

	public GameObject selectedMarkObj;

	private tk2dSlicedSprite selectedMark;

	public GameObject labelObj;

	private tk2dTextMesh label;

	private UnitDeckEditItemController reference;

	private float rad;

	private Action<UnitDeckSlotController> onFill;

	private Action<UnitDeckSlotController> onUnlink;

	/// <summary>
	/// Slot-wide opacity from SetAlpha, multiplied into the selection pulse.
	/// </summary>
	private float alpha = 1f;

	public bool Unit
	{
		get
		{
			return unitObj.activeSelf;
		}
		set
		{
			unitObj.SetActive(value);
		}
	}

	public bool SelectedMark
	{
		get
		{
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

	public UnitDeckEditItemController Reference
	{
		get
		{
			return reference;
		}
	}

	public bool Filled
	{
		get
		{
			return reference != null;
		}
	}

	public Action<UnitDeckSlotController> OnFill
	{
		set
		{
			onFill = value;
		}
	}

	public Action<UnitDeckSlotController> OnUnlink
	{
		set
		{
			onUnlink = value;
		}
	}

	/// <summary>
	/// All four GameObjects are used without null checks, so each must be assigned.
	/// </summary>
	private void Awake()
	{
		unit = unitObj.GetComponent<UnitCellController>();
		selectedMarkObj.SetActive(false);
		selectedMark = selectedMarkObj.GetComponent<tk2dSlicedSprite>();
		label = labelObj.GetComponent<tk2dTextMesh>();
	}

	private void Update()
	{
		if (SelectedMark)
		{
			// Pulse between 0.5 and 1.0, one cycle per second, scaled by the slot alpha. With
			// alpha 0.5, for example, the frame moves between 0.25 and 0.5.
			float alpha = Mathf.Cos(rad) * 0.25f + 0.75f;
			rad += 6.28318548f * UnityEngine.Time.deltaTime;
			Color color = selectedMark.color;
			color.a = alpha * this.alpha;
			selectedMark.color = color;
		}
	}

	/// <summary>
	/// If a reference already exists, onUnlink fires for it first, but its decked and disabled
	/// marks are left unchanged. Passing null clears reference before Unlink runs, so Unreference
	/// then finds nothing and only the unit cell is hidden.
	/// </summary>
	public void SetUnit(UnitDeckEditItemController reference_)
	{
		if (reference != null && onUnlink != null)
		{
			onUnlink(this);
		}
		reference = reference_;
		if (reference_ != null)
		{
			Unit = true;
			unit.Setup(reference_.unitModel);
			reference_.DeckedMark = true;
			reference_.Disabled = true;
			if (onFill != null)
			{
				onFill(this);
			}
		}
		else
		{
			Unlink();
		}
	}

	public void Unlink()
	{
		Unreference();
		Unit = false;
	}

	/// <summary>
	/// Only acts while a reference exists. Clearing the field last means onUnlink can still read
	/// Reference.
	/// </summary>
	public void Unreference()
	{
		if (reference != null)
		{
			reference.DeckedMark = false;
			reference.Disabled = false;
			if (onUnlink != null)
			{
				onUnlink(this);
			}
			reference = null;
		}
	}

	public void Clear()
	{
		unit.Clear();
	}

	/// <summary>
	/// Overwrites the alpha of every child sprite and text mesh, the selection frame included. Each
	/// text mesh is then committed so the new color shows.
	/// </summary>
	public void SetAlpha(float _alpha)
	{
		alpha = _alpha;
		tk2dBaseSprite[] sprites = null;
		sprites = base.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		foreach (tk2dBaseSprite sprite in sprites)
		{
			Color color = sprite.color;
			sprite.color = new Color(color.r, color.g, color.b, _alpha);
		}
		tk2dTextMesh[] textMeshes = null;
		textMeshes = base.gameObject.GetComponentsInChildren<tk2dTextMesh>();
		foreach (tk2dTextMesh textMesh in textMeshes)
		{
			Color textColor = textMesh.color;
			textMesh.color = new Color(textColor.r, textColor.g, textColor.b, _alpha);
			textMesh.Commit();
		}
	}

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

	public void SetLabelSpacing(int spacing)
	{
		if (label != null)
		{
			label.Spacing = spacing;
			label.Commit();
		}
	}
}
