/*
 * Drives one unit item in the sell list. It shows the unit cell plus selected, decked and favorite
 * marks by toggling their renderers, and a mask object that the mark setters switch on and off.
 */
using UnityEngine;

//! キャラセルリストアイテム
public class UnitSellItemController : MonoBehaviour
{
	public GameObject unitObj;
	UnitCellController unit;

	public GameObject selectedMarkObj;
	tk2dSprite selectedMark;
	
	public GameObject deckedMarkObj;
	tk2dSprite deckedMark;
				
	public GameObject maskObj;
	
	public GameObject favoriteObj;
	
	public GameObject labelObj;
	tk2dTextMesh label;

	private void Awake ()
	{
		unit = unitObj.GetComponent<UnitCellController>();
		selectedMark = selectedMarkObj.GetComponent<tk2dSprite>();
		deckedMark = deckedMarkObj.GetComponent<tk2dSprite>();
		maskObj.SetActive(false);

		if (labelObj != null) {
			label = labelObj.GetComponent<tk2dTextMesh>();
		}
	}

	public UnitModel unitModel { get { return unit.unitModel; } }

	public bool SelectedMark {
		get { return selectedMark.renderer.enabled; }
		set {
			selectedMarkObj.renderer.enabled = value;
			maskObj.SetActive(value);
		}
	}
	
	public bool DeckedMark {
		get { return deckedMark.renderer.enabled; }
		set {
			deckedMarkObj.renderer.enabled = value;
			maskObj.SetActive(value);
		}
	}

	public bool Favorite {
		get { return favoriteObj.renderer.enabled; }
		set {
			favoriteObj.renderer.enabled = value;
			// Unlike the other two setters, Favorite shows the mask when any of the three marks is
			// on, so a decked item stays masked after Favorite is set to false.
			maskObj.SetActive(value || DeckedMark || SelectedMark);
		}
	}

	public tk2dTextMesh Label {
		get { return label; }
	}
	
	public void Setup(UnitModel unitModel)
	{
		unit.Setup (unitModel);
		
		favoriteObj.renderer.enabled = false;
		
		selectedMarkObj.renderer.enabled = false;

		// DeckedMark is set before Favorite so the mask computed by Favorite includes the decked
		// state. The selected and favorite renderers are reset directly first so their old values
		// do not feed that mask.
		var decked = UserManager.Instance.User.IsDecked(unitModel.Uid);
		DeckedMark = decked;

		Favorite = MenuManager.Instance.FavoriteUnitContains(unitModel.Uid);
	}
}
