/*
 * Shows one material slot either as a unit cell with an owned-count text or as an unknown
 * placeholder, with a mask over it when disabled; Clear hides the slot.
 */
using UnityEngine;

public class UnitMaterialSlotController : MonoBehaviour
{
    public GameObject unitObj;
	private UnitCellController unit;
    public GameObject ownedLabelObj;
    private UIShadowTextController ownedLabel;
    public GameObject unknownUnit;
    public GameObject maskObj;

    private void Awake()
    {
        unit = unitObj.GetComponent<UnitCellController>();
        ownedLabel = ownedLabelObj.GetComponent<UIShadowTextController>();
    }

    /// <summary>
    /// Write-only: true hides the mask and false shows it.
    /// </summary>
    public bool Enable {
        set { maskObj.SetActive(!value); }
    }

    public void Setup(UnitModel model, bool enable, string ownedText)
    {
        gameObject.SetActive(true);
        Enable = enable;

        unitObj.SetActive(true);
        unknownUnit.SetActive(false);
        ownedLabelObj.SetActive(true);

        unit.Setup(model);
        ownedLabel.Text = ownedText;
    }

    /// <summary>
    /// Does not activate the slot itself, so after Clear it stays hidden until Setup runs; the mask
    /// is always turned off here.
    /// </summary>
    public void SetUnknown(string unknownText)
    {
        unitObj.SetActive(false);
        unknownUnit.SetActive(true);
        ownedLabelObj.SetActive(true);
        maskObj.SetActive(false);

        ownedLabel.Text = unknownText;
    }

    public void Clear()
    {
        gameObject.SetActive(false);
    }
}
