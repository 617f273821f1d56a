/*
 * Holds a button array and deactivates its own GameObject on Awake.
 */
using UnityEngine;

public class DialogButtonController : MonoBehaviour
{

    public GameObject[] Buttons;
    void Awake()
    {
        gameObject.SetActive(false);
    }

}
