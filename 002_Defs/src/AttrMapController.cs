/*
 * Places the sprite at x = 16 or x = -16 according to the global left-hand setting.
 */
using UnityEngine;

public class AttrMapController : MonoBehaviour
{
    public GameObject sprite;
    bool isLeftHand;

    // Update is called once per frame
    void Update()
    {
        // The cached flag starts false, so the sprite is not moved until the global setting first
        // differs from false.
        if (isLeftHand != GameManager.Instance.isLeftHand)
        {
            isLeftHand = GameManager.Instance.isLeftHand;

            if (isLeftHand)
            {
                sprite.transform.localPosition = new Vector3(16, 0, 0);
            }
            else
            {
                sprite.transform.localPosition = new Vector3(-16, 0, 0);
            }
        }
    }
}
