/*
 * Shifts this UI element sideways by a left or right offset, chosen from the game manager's
 * handedness flag, and re-applies it on enable if that flag changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHandController : MonoBehaviour
{
    [SerializeField] private float rightOffsetX;
    [SerializeField] private float leftOffsetX;

    Vector3 originalPosition;
    bool isLeft;

    private void Awake()
    {
        // Offsets are always added to this captured start position, so repeated Setup calls do not
        // accumulate.
        originalPosition = transform.localPosition;
        isLeft = GameManager.Instance.isLeftHand;

        Setup();
    }

    private void OnEnable()
    {
        if (isLeft != GameManager.Instance.isLeftHand)
        {
            isLeft = !isLeft;

            Setup();
        }
    }

    private void Setup()
    {
        transform.localPosition = new Vector3(originalPosition.x + (isLeft ? leftOffsetX : rightOffsetX), originalPosition.y, originalPosition.z);
    }
}
