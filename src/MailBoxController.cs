/*
 * Switches the mailbox sprite between two named frames, with and without a message part, on the
 * sprite fetched in Awake.
 */
using UnityEngine;

public class MailBoxController : MonoBehaviour
{
    private tk2dSprite sprite;

    private void Awake()
    {
        this.sprite = this.gameObject.GetComponent<tk2dSprite>();
    }

    /// <summary>
    /// メッセージ表示のオン/オフ
    /// </summary>
    private void EnableMessage(bool enable)
    {
        if (enable)
        {
            this.sprite.spriteId = this.sprite.GetSpriteIdByName("mg_mailpart");
        }
        else
        {
            this.sprite.spriteId = this.sprite.GetSpriteIdByName("mg_mail");
        }
    }
}
