/*
 * Shows up to three ability icons and turns a touch on one of them into the id of the ability it
 * shows. Setup fills the ability list and the collider list in the same order, so OnUpdate can map
 * the index of a hit collider straight to an ability id. OnUpdate finds nothing until Setup has
 * added at least one ability, and the panel hides itself when Setup gets none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuAbilityController : MonoBehaviour
{
    public GameObject abilityIcon01Obj;
    public GameObject abilityIcon02Obj;
    public GameObject abilityIcon03Obj;

    /// <summary>
    /// Parallel to colliders: entry i is the ability whose icon owns colliders[i]. Both lists are
    /// cleared and refilled together in Setup.
    /// </summary>
    private List<int> abilitys = new List<int>();
    private List<BoxCollider> colliders = new List<BoxCollider>();

    public int Count
    {
        get
        {
            if (null == abilitys) return 0;
            return abilitys.Count;
        }
    }

    private void Awake()
    {
    }

    public bool OnUpdate(Camera viewCamera, Action<int> selectAction)
    {
        if (!this.gameObject.activeSelf || Count < 1) return false;

        if (TouchUtility.IsTouching())
        {
            // Returns without hit-testing when the camera's culling mask does not include this
            // object's layer, so a touch through a camera that cannot see the icons selects
            // nothing.
            if (0 == (1 << this.gameObject.layer & viewCamera.cullingMask)) return false;

            var ray = viewCamera.ScreenPointToRay(TouchUtility.GetPosition());
            RaycastHit hit;
            int idx = 0;
            foreach (var collider in colliders)
            {
                // Stops at the first collider the ray hits within 1e+08 units. The touch counts as
                // handled even when no callback is given.
                if (collider.Raycast(ray, out hit, 1e+08f))
                {
                    if(null != selectAction)
                        selectAction(abilitys[idx]);

                    return true;
                }
                idx++;
            }
        }

        return false;
    }

    public void Setup(int ability1, int ability2, int ability3)
    {
        abilitys.Clear();
        colliders.Clear();

        // The reversed order and the stack decide which icon each ability uses: the k-th present
        // ability of n ends on abilityIcons[n-1-k]. With only ability1 and ability3 set, icon03
        // then icon02 are pushed, so icon02 shows ability1 and icon03 shows ability3.
        GameObject[] abilityIcons = new GameObject[] { abilityIcon03Obj, abilityIcon02Obj, abilityIcon01Obj };
        Stack<GameObject> icons = new Stack<GameObject>();
        List<string> appearNames = new List<string>();

        int iconIndex = 0;

        // -1 marks an empty slot, which takes no icon and leaves no gap in the lists.
        if (-1 != ability1)
        {
            appearNames.Add(SpriteNameHelper.GetAbilityById(ability1));
            abilitys.Add(ability1);
            icons.Push(abilityIcons[iconIndex++]);
        }
        if (-1 != ability2)
        {
            appearNames.Add(SpriteNameHelper.GetAbilityById(ability2));
            abilitys.Add(ability2);
            icons.Push(abilityIcons[iconIndex++]);
        }
        if (-1 != ability3)
        {
            appearNames.Add(SpriteNameHelper.GetAbilityById(ability3));
            abilitys.Add(ability3);
            icons.Push(abilityIcons[iconIndex++]);
        }

        if (0 < Count)
        {
            UnityUtility.Active(this.gameObject);

            // All three icons are hidden first, so icons left over from an earlier Setup with more
            // abilities do not stay visible.
            foreach (var abilityIcon in abilityIcons)
            {
                UnityUtility.Deactive(abilityIcon);
            }

            for (int i = 0; i < Count; i++)
            {
                // Pops run in the same order as the abilities were added, so appearNames[i], the
                // icon and the collider added here all match abilitys[i].
                var icon = icons.Pop();
                UnityUtility.Active(icon);
                var sprite = icon.GetComponent<tk2dSprite>();
                sprite.spriteId = sprite.GetSpriteIdByName(appearNames[i]);
                colliders.Add(icon.GetComponent<BoxCollider>());
            }
        }
        else
        {
            UnityUtility.Deactive(this.gameObject);
        }
    }
}
