/*
 * Moves and scales the map between its full view and a zoom on one point, blending over zoomTime
 * seconds. MoveTo records the start and target and resets timer, Update advances timer each frame,
 * and Apply lerps position and scale together. A move without animation sets timer to zoomTime, so
 * Apply lands on the target at once and Update does nothing more.
 */
using UnityEngine;

/// <summary>
/// ホームの背景の地図。フロア一覧を開くとダンジョンの位置（マスターの posX, posY）に寄り、閉じると全体に戻る。
/// </summary>
public class DungeonMapViewController : MonoBehaviour
{
	[SerializeField] private GameObject mapObj;
	[SerializeField] private float zoomScale = 2f;
	[SerializeField] private float zoomTime = 0.3f;

	private Vector3 fromPosition;
	private Vector3 fromScale;
	private Vector3 toPosition;
	private Vector3 toScale;
	private float timer = 0f;

	private Transform MapTransform
	{
		get { return (mapObj != null) ? mapObj.transform : transform; }
	}

	/// <summary>
	/// pos（地図の上の位置）を真ん中にして寄る
	/// </summary>
	public void OnZoom(Vector2 pos, bool animated)
	{
		// Example: pos (10, 5) with zoomScale 2 moves the map to (-20, -10) at scale 2, which puts
		// that point at the parent's origin; z is kept.
		MoveTo(new Vector3(-pos.x * zoomScale, -pos.y * zoomScale, MapTransform.localPosition.z), new Vector3(zoomScale, zoomScale, 1f), animated);
	}

	public void OffZoom(bool animated)
	{
		MoveTo(new Vector3(0f, 0f, MapTransform.localPosition.z), Vector3.one, animated);
	}

	private void MoveTo(Vector3 position, Vector3 scale, bool animated)
	{
		// Starting from the current transform lets a new zoom begin smoothly even while another is
		// still moving.
		fromPosition = MapTransform.localPosition;
		fromScale = MapTransform.localScale;
		toPosition = position;
		toScale = scale;
		timer = animated ? 0f : zoomTime;
		Apply();
	}

	private void Update()
	{
		if (timer >= zoomTime)
		{
			return;
		}
		timer += Time.deltaTime;
		Apply();
	}

	private void Apply()
	{
		// The zoomTime check avoids a divide by zero; Clamp01 stops the final frame from
		// overshooting the target.
		float t = (zoomTime > 0f) ? Mathf.Clamp01(timer / zoomTime) : 1f;
		MapTransform.localPosition = Vector3.Lerp(fromPosition, toPosition, t);
		MapTransform.localScale = Vector3.Lerp(fromScale, toScale, t);
	}
}
