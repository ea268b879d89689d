/*
 * Displays one unit icon cell, made of a face sprite, an attribute icon, a frame and a favourite
 * marker, from either an owned unit model or a master model. Awake caches the sprite components.
 * Setup and SetupMaster fill in and show the parts, and Clear hides them and drops both models.
 * Every part is optional, and a part whose object is unassigned is skipped.
 */
using UnityEngine;

public class UnitCellController : MonoBehaviour
{
    public GameObject unitSpriteObj;
    private tk2dSprite unitSprite;

    public GameObject attrObj;
    private tk2dSprite attr;

    public GameObject frameObj;
    private tk2dSlicedSprite frame;

    public GameObject favoriteObj;

    private UnitModel _unitModel;
    /// <summary>
    /// Each setup method overwrites only its own model field. Only Clear resets both, so after
    /// SetupMaster an earlier unitModel is still returned.
    /// </summary>
    public UnitModel unitModel {
        get
        {
            return _unitModel;
        }
    }

    private UnitMasterModel _unitMasterModel;
    public UnitMasterModel unitMasterModel {
        get
        {
            return _unitMasterModel;
        }
    }

    public bool Favorite
    {
        get
        {
            // Reading requires favoriteObj to be assigned, while the setter just skips when it is
            // not.
            return favoriteObj.renderer.enabled;
        }

        set
        {
            if (favoriteObj != null)
            {
                favoriteObj.renderer.enabled = value;
            }
        }
    }

    // ===========================================================
    // MonoBehaviour methods
    // ===========================================================
    void Awake()
    {
        // An unassigned object leaves its component null, and the setup methods then skip that
        // part.
        if (unitSpriteObj != null)
        {
            unitSprite = unitSpriteObj.GetComponent<tk2dSprite>();
        }
        if (attrObj != null)
        {
            attr = attrObj.GetComponent<tk2dSprite>();
        }
        if (frameObj != null)
        {
            frame = frameObj.GetComponent<tk2dSlicedSprite>();
        }
    }

    // ===========================================================
    // Methods
    // ===========================================================
    /// <summary>
    /// ユニットデータを使用して情報を構築する
    /// </summary>
    /// <param name="model"></param>
    public void Setup(UnitModel model)
    {
        _unitModel = model;

        // A null model clears only the stored reference. The visible parts keep their previous
        // state, and Clear is what hides them.
        if (model != null)
        {
            if (unitSprite != null)
            {
                unitSpriteObj.SetActive(true);
                // The icon sprite collection is chosen by unit id, and the sprite inside it by the
                // face file name.
                unitSprite.SetSprite(UnitFactory.Instance.GetUnitIconSprite(model.Id), model.FaceFileName);
            }
            if (attr != null)
            {
                attrObj.SetActive(true);
                attr.spriteId = attr.GetSpriteIdByName(GameUtility.AttrFileName(model.Attr));
            }
            if (frame != null)
            {
                frameObj.SetActive(true);
                frame.spriteId = frame.GetSpriteIdByName(model.FrameFileName);
            }

            // The favourite marker follows MenuManager's favourite list, looked up by the unit's
            // Uid.
            Favorite = MenuManager.Instance.FavoriteUnitContains(model.Uid);
        }
    }

    /// <summary>
    /// ユニットマスタデータを使用して情報を構築する
    /// </summary>
    /// <param name="model"></param>
    public void SetupMaster(UnitMasterModel model)
    {
        _unitMasterModel = model;

        if (model != null)
        {
            if (unitSprite != null)
            {
                unitSpriteObj.SetActive(true);
                unitSprite.SetSprite(UnitFactory.Instance.GetUnitIconSprite(model.id), model.FaceFileName);
            }
            if (attr != null)
            {
                attrObj.SetActive(true);
                attr.spriteId = attr.GetSpriteIdByName(GameUtility.AttrFileName(model.attr));
            }
            if (frame != null)
            {
                frameObj.SetActive(true);
                frame.spriteId = frame.GetSpriteIdByName(model.FrameFileName);
            } 

            // Master units are always shown as not favourite.
            Favorite = false;
        }
    }

    /// <summary>
    /// ユニットデータをクリアする
    /// </summary>
    public void Clear()
    {
        // The favourite marker is left as it is.
        _unitModel = null;
        _unitMasterModel = null;

        if (unitSpriteObj != null)
        {
            unitSpriteObj.SetActive(false);
        }
        if (attrObj != null)
        {
            attrObj.SetActive(false);
        }
        if (frameObj != null)
        {
            frameObj.SetActive(false);
        }

    }
}
