/*
 * Colours a set of mark sprites so the one at the given formation position stands out from the
 * rest.
 */
using UnityEngine;

public class FormationItemController : MonoBehaviour
{
	public GameObject[] markObjs;

	private tk2dSprite[] marks;

	private static readonly Color POSITION_COLOR = new UnityEngine.Color32(byte.MaxValue, 36, 0, byte.MaxValue);

	private static readonly Color NON_POSITION_COLOR = new UnityEngine.Color32(byte.MaxValue, byte.MaxValue, 0, byte.MaxValue);

	private void Awake()
	{
		marks = new tk2dSprite[markObjs.Length];
		for (int i = 0; i < marks.Length; i++)
		{
			marks[i] = markObjs[i].GetComponent<tk2dSprite>();
		}
	}

	/// <summary>
	/// The mark at index position gets POSITION_COLOR and all others get NON_POSITION_COLOR; a
	/// position outside the array leaves every mark in the second colour.
	/// </summary>
	public void Setup(int position)
	{
		for (int i = 0; i < marks.Length; i++)
		{
			if (i == position)
			{
				marks[i].color = POSITION_COLOR;
			}
			else
			{
				marks[i].color = NON_POSITION_COLOR;
			}
		}
	}
}
