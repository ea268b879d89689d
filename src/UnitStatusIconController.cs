/*
 * Shows a status icon with a counter: Build picks the sprite and text colour gradient for a
 * BuffType by its lowest set bit, and Count keeps the number text in step with the value. Both use
 * the child sprite and text found in Awake, so Awake must run first.
 */
using UnityEngine;

public class UnitStatusIconController : MonoBehaviour
{
    tk2dCustomSprite sprite;
    tk2dTextMesh text;
    int count;

    //====================================================================================
    // Sprite名とテキストカラーテクスチャのインデックス
    //====================================================================================
    static readonly string[] UnitStatusIconName = new string[]
    {
        "ico_st05",
        "ico_st06",
        "ico_st03",
        "ico_st04",
        "ico_st09",
        "ico_st10",
        "ico_st02",
        "ico_st01",
        "ico_st07",
        "ico_st11",
        "ico_st08",
        "ico_st08",
    };

    /// <summary>
    /// Indexed the same as UnitStatusIconName; the value is written to the text's textureGradientX.
    /// </summary>
    static readonly int[] UnitStatusIconColorIndex = new int[]
    {
                5,
                6,
                5,
                6,
                5,
                6,
                5,
                5,
                5,
                6,
                5,
                5,
    };

    //====================================================================================
    // プロパティ
    //====================================================================================
    public int Count
    {
        get
        {
            return count;
        }
        set
        {
            // An equal value skips the text update, so setting 0 on a fresh icon leaves the text
            // as it was; a negative value is stored and shown as 0, so -3 shows "0".
            if(count == value)
            {
                return;
            }
            count = value;
            if(count < 0)
            {
                count = 0;
            }
            text.text = count.ToString();
            text.Commit();
        }
    }

    void Awake()
    {
        sprite = gameObject.GetComponentInChildren<tk2dCustomSprite>();
        text = gameObject.GetComponentInChildren<tk2dTextMesh>();
    }

    public void Build(BuffType type)
    {
        for(int i = 0;i < 17;i++ )
        {
            // The lowest set bit wins: a type with bits 2 and 5 set picks "ico_st03" and gradient
            // index 5.
            if((((int)type & (1<<i)) > 0))
            {
                sprite.spriteId = sprite.GetSpriteIdByName(UnitStatusIconName[i]);
                text.textureGradientX = UnitStatusIconColorIndex[i];
                break;
            }
         }
    }
}
