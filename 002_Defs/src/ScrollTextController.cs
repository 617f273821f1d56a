/*
 * Shows one long text in a list cell. Label falls back to the first child text mesh when none is
 * assigned, and Setup grows maxChars if needed before committing.
 */
using UnityEngine;

/// <summary>
/// スクロールするリストの一つのセルに長い文章を一つ出す（お知らせ、ガチャの説明、ギルドバトルのログ）。
/// 呼び出し側が Label の大きさからセルの高さを決める。
/// </summary>
public class ScrollTextController : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh label;

	public tk2dTextMesh Label
	{
		get
		{
			if (label == null)
			{
				label = GetComponentInChildren<tk2dTextMesh>();
			}
			return label;
		}
	}

	public void Setup(string text)
	{
		tk2dTextMesh mesh = Label;
		// 文章を切らずに出すため、文字数の上限を文章に合わせる
		if (mesh.maxChars < text.Length)
		{
			mesh.maxChars = text.Length;
		}
		mesh.text = text;
		mesh.Commit();
	}
}
