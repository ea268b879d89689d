/*
 * Draws a unit's card in guild lists from its model. The face comes from the unit's icon sprite
 * collection. The frame and attribute sprites are looked up by name in their own collections.
 */
using UnityEngine;

public class GuildUnitCardController : MonoBehaviour
{
    public GameObject faceObj;
    tk2dCustomSprite faceSprite;
    public GameObject attrObj;
    tk2dCustomSprite attrSprite;
    public GameObject frameObj;
    tk2dCustomSprite frameSprite;

    /// <summary>
    /// The three sprite references are cached here, so Build works only after Awake.
    /// </summary>
    void Awake()
    {
        faceSprite = faceObj.GetComponent<tk2dCustomSprite>();
        attrSprite = attrObj.GetComponent<tk2dCustomSprite>();
        frameSprite = frameObj.GetComponent<tk2dCustomSprite>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Build(UnitModel model)
    {
        // The face switches collections by unit id, while the frame and attribute only change the
        // sprite id within their current collection.
        faceSprite.SetSprite(UnitFactory.Instance.GetUnitIconSprite(model.Id),
                                            model.FaceFileName);
        frameSprite.spriteId = frameSprite.GetSpriteIdByName(
                                model.FrameFileName);
        attrSprite.spriteId = attrSprite.GetSpriteIdByName(
                                GameUtility.AttrFileName(model.Attr));

    }

    public void Show(GuildUnitCardHandler m)
    {
        
    }

    public delegate void GuildUnitCardHandler();
}
