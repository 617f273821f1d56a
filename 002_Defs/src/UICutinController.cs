/*
 * Slides this object between its Awake-time local position and that position plus offset:
 * ShowAnimation moves it in from the offset point, and HideAnimation moves it back out. With
 * offset (100,0,0) and time 0.25, ShowAnimation puts it 75 units right of home.
 */
using UnityEngine;

// カットインアニメーション

public class UICutinController : MonoBehaviour, UIAnimation
{
    [SerializeField] private Vector3 offset;

    private Vector3 originalLocalPosition;
	
	//==========================================================================
	public void Setup(Vector3 offset_)
	{
		offset = offset_;
	}

	public void ShowAnimation(float normalizedTime)
	{
		transform.localPosition = Vector3.Lerp(originalLocalPosition + offset, originalLocalPosition, normalizedTime);
    }
	
	public void HideAnimation(float normalizedTime)
	{
		transform.localPosition = Vector3.Lerp(originalLocalPosition, originalLocalPosition + offset, normalizedTime);
    }
    
    void Awake()
    {
        this.originalLocalPosition = transform.localPosition;
    }
}
