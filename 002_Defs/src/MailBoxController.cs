/*
 * Swaps its tk2dSprite between two sprites looked up by name, chosen by the flag passed to
 * EnableMessage.
 */
using UnityEngine;

public class MailBoxController : MonoBehaviour
{
    private tk2dSprite sprite;

    void Awake()
    {
        sprite = gameObject.GetComponent<tk2dSprite>();
    }

    void EnableMessage(bool enable)
    {
        if (enable)
        {
            sprite.spriteId = sprite.GetSpriteIdByName("mg_mailpart");
        }
        else
        {
            sprite.spriteId = sprite.GetSpriteIdByName("mg_mail");
        }
    }
}
