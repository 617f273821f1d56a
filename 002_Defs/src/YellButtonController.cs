/*
 * Sets the icon to the sprite name MenuUtility gives for a yell type, within the sprite's current
 * collection.
 */
using UnityEngine;
using Ext;

public class YellButtonController : MonoBehaviour
{
    [SerializeField] private tk2dSprite icon = null;
    
    
    
    //============================================================
    // public methods
    //============================================================
    public void Setup(int yellType)
    {
        this.icon.SetSprite(MenuUtility.GetYellIconSpriteName(yellType));
    }
}
