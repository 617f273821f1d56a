/*
 * Sets the object's local y from the screen height and the scaled margins, so it sits at the top
 * edge, bottom edge or middle of the usable area; x and z are kept.
 */
using UnityEngine;

public class UIAnchorFitController : MonoBehaviour
{
	public enum AnchorType
	{
		Top,
		Middle,
		Bottom,
		MiddleInverse
	}
	[SerializeField]
	private AnchorType anchorType = AnchorType.Middle;

	public AnchorType Anchor
	{
		get{ return anchorType; }
		set{ anchorType = value; }
	}

	/// <summary>
	/// Awake fits only once, so call this after changing Anchor; Unity's editor Reset message also
	/// runs it.
	/// </summary>
	public void Reset()
	{
		SetFit();
	}

	void Awake()
	{
		SetFit();
	}

	private void SetFit()
	{
		Vector2 screen = GameManager.Instance.GetScreenPixels();
		float ScaledMarginTop = GameManager.Instance.GetScaledMarginTop();
		float ScaledMarginBottom = GameManager.Instance.GetScaledMarginBottom();

		Vector3 pos = gameObject.transform.localPosition;
		switch(anchorType)
		{
		case AnchorType.Top:
			// For example, screen.y 1136 with a top margin of 40 gives y = 528.
			pos.y = screen.y / 2.0f - ScaledMarginTop;
			break;
		case AnchorType.Middle:
			pos.y = (ScaledMarginBottom - ScaledMarginTop) / 2.0f;

			break;
		case AnchorType.Bottom:
			pos.y = - screen.y / 2.0f + ScaledMarginBottom;
			break;
		case AnchorType.MiddleInverse:
			pos.y = (ScaledMarginTop - ScaledMarginBottom) / 2.0f;
			break;
		}
		gameObject.transform.localPosition = pos;
	}
}
