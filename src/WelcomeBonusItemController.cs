/*
 * Displays one day's cell in the welcome-bonus row. SetupGot, Setup and SetupLocked give the
 * dimmed, current and hidden states, each storing the model that SetupItem reads. StartGet
 * animates the stamp onto the cell. StartReveal turns a locked cell into a visible one, fading and
 * spinning the rarity cover away. Each animation ends by calling the given callback.
 */
using UnityEngine;

public class WelcomeBonusItemController : MonoBehaviour
{
    public GameObject itemObj;
    private tk2dSprite item;
    private UnitCellController unit;
    public GameObject raritySpriteObj;
    private tk2dSprite raritySprite;
    public GameObject getSpriteObj;
    private tk2dSprite getSprite;
    public GameObject bgSpriteObj;
    private tk2dSprite bgSprite;
    public GameObject dayTextObj;
    private tk2dTextMesh dayText;

    private WelcomeBonusModel model;

    private void Awake()
    {
        this.item = this.itemObj.GetComponent<tk2dSprite>();
        // May be null when the cell has no unit child; SetupItem checks for this.
        this.unit = GetComponentInChildren<UnitCellController>();
        this.raritySprite = this.raritySpriteObj.GetComponent<tk2dSprite>();
        this.getSprite = this.getSpriteObj.GetComponent<tk2dSprite>();
        this.bgSprite = this.bgSpriteObj.GetComponent<tk2dSprite>();
        this.dayText = this.dayTextObj.GetComponent<tk2dTextMesh>();
    }

    /// <summary>
    /// Four fixed type codes select an icon sprite by name. Any other code is looked up as a unit
    /// master id and shown through the unit cell, which hides the icon. An unknown code without a
    /// unit child leaves the icon unchanged.
    /// </summary>
    private void SetupItem()
    {
        int bonusType = this.model.bonusType;
        int cnt = this.model.cnt;
        if (bonusType == 400)
        {
            this.item.spriteId = this.item.GetSpriteIdByName("mbh_ico18");
        }
        else if (bonusType == 700)
        {
            this.item.spriteId = this.item.GetSpriteIdByName("mbh_ico19");
        }
        else if (bonusType == 800)
        {
            this.item.spriteId = this.item.GetSpriteIdByName("msh_stone");
        }
        else if (bonusType == 500)
        {
            this.item.spriteId = this.item.GetSpriteIdByName("mbh_ico20");
        }

        else if (unit != null)
        {
            UnitMasterModel um = MasterManager.Instance.GetUnit(bonusType);
            this.unit.SetupMaster(um);
            this.itemObj.SetActive(false);
            return;
        }

        // Reached only for icon rewards, so the unit cell is hidden in favour of the icon.
        if (this.unit != null)
        {
            this.unit.gameObject.SetActive(false);
        }
    }

    private void SetupRarity(int rarity)
    {
        // With rarity 1, 4 - 1 gives the name "login_panel03".
        this.raritySprite.spriteId = this.raritySprite.GetSpriteIdByName("login_panel0" + (4 - rarity));
    }

    public void SetupGot(WelcomeBonusModel _model)
    {
        this.model = _model;
        this.raritySpriteObj.SetActive(false);
        this.SetupItem();

        Color color = this.dayText.color;
        color.a = 0.5f;
        this.dayText.color = color;
        this.dayText.Commit();

        // Half-transparent white dims the icon and background of a day already collected.
        color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        this.item.color = color;
        this.bgSprite.color = color;
    }

    /// <summary>
    /// The reward stays hidden behind the rarity sprite until StartReveal.
    /// </summary>
    public void SetupLocked(WelcomeBonusModel _model)
    {
        this.model = _model;
        this.itemObj.SetActive(false);
        this.getSpriteObj.SetActive(false);
        this.SetupRarity(this.model.rarity);
    }

    public void Setup(WelcomeBonusModel _model)
    {
        this.model = _model;
        this.raritySpriteObj.SetActive(false);
        this.getSpriteObj.SetActive(false);
        this.SetupItem();
    }

    public void StartGet(System.Action whenEnd)
    {
        this.getSpriteObj.SetActive(true);
        AlphaAnimationController ac = this.getSpriteObj.GetComponent<AlphaAnimationController>();
        ac.StartAppear(0.1f);

        ScaleController sc = this.getSpriteObj.GetComponent<ScaleController>();
        // The stamp drops from 2.1 to 0.95 scale in 0.3 s and then settles at 1 in 0.02 s. whenEnd
        // runs at the end of the second step.
        sc.StartScaling(new Vector3(2.1f, 2.1f, 1f), new Vector3(0.95f, 0.95f, 1f), 0.3f, delegate ()
        {
            sc.StartScaling(new Vector3(0.95f, 0.95f, 1f), Vector3.one, 0.02f, whenEnd);
        });
    }

    public void StartReveal(System.Action whenEnd)
    {
        this.itemObj.SetActive(true);
        this.SetupItem();

        AlphaAnimationController ac = this.raritySpriteObj.GetComponent<AlphaAnimationController>();
        // The callback is tied to the 0.5 s fade, which runs alongside the rotation and cut-out of
        // the same length.
        ac.StartDisappear(0.5f, whenEnd);
        RotationController rc = this.raritySpriteObj.GetComponent<RotationController>();
        rc.StartRotation(360);

        CutinController cc = this.raritySpriteObj.GetComponent<CutinController>();
        cc.StartCutout(new Vector3(40f, 50f, -0.3f), 0.5f);
    }
}
