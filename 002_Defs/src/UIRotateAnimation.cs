/*
 * Spins the object one full turn about z, eased by SmoothStep; HideAnimation repeats
 * ShowAnimation, so hiding spins the same way.
 */
using UnityEngine;

// UIを回転させるアニメーション
public class UIRotateAnimation : MonoBehaviour, UIAnimation
{
    public void ShowAnimation(float normalizedTime)
    {
		Vector3 rot = new Vector3(0f, 0f, Mathf.SmoothStep(0, 360f, normalizedTime));
        transform.localRotation = UnityEngine.Quaternion.Euler(rot);
    }


    public void HideAnimation(float normalizedTime)
    {
        // ループ用
        ShowAnimation(normalizedTime);
    }
}
