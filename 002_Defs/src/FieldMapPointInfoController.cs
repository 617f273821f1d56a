/*
 * Info popup for a map point: each time it is enabled it rebuilds its text on the next Update from
 * the point's terrain and the member who unlocked it, and it hides itself as soon as no touch is
 * held. Every frame it scales itself against the map's zoom.
 */
using UnityEngine;
using Ext;

public class FieldMapPointInfoController : MonoBehaviour
{
	[SerializeField] private FieldMapPointController parentPoint;
	[SerializeField] private UIShadowTextController label;

	//    UIが拡大していたらボタンのスケールとpositionを調整して
	//    操作しやすいかつ重ならないようにするために持っておく
	private UIDragViewController dragView;

	///<summary>初期化</summary>
	public void Setup(UIDragViewController dragView_)
	{
		dragView = dragView_;
	}

	private bool requestUpdate;
	/// <summary>
	/// Local y captured in Awake, before any zoom scaling changes it.
	/// </summary>
	private float defaultPosY;

	/// <summary>コンポーネントが有効になったときに呼ばれる</summary>
	private void OnEnable()
	{
		requestUpdate = true;
		UpdateZoom();
	}

	/// <summary>アップデートで呼ばれる</summary>
	private void Update()
	{
		if (requestUpdate)
		{
			SetupMessage();
			requestUpdate = false;
		}
		UpdateZoom();

		// "タッチしていない" 場合は非表示にします
		if (!TouchUtility.IsTouching()) {
			gameObject.SetActive(false);
		}
	}

	/// <summary>メッセージのセットアップ</summary>
	private void SetupMessage()
	{
		MpRtMapPointModel mapPoint = MenuManager.Instance.GetRtMapPoint(parentPoint.MapPathId);
		// 地形情報
		string terrainStrings = StringUtility.Menu.Coop.Info.GetTerrainInfo(
			parentPoint.Node.m_info.m_eTerrain
		);

		// ユーザー名
		string nameString = (mapPoint==null || mapPoint.unlocked_by==0)
			? StringUtility.Menu.Coop.Info.NobodyUser
			: MpUtility.GetMemberName(mapPoint.unlocked_by, StringUtility.Menu.Coop.Info.LeftUser);

		string message = string.Format(StringUtility.Menu.Coop.Info.InfoFormat, terrainStrings, nameString);
		UnityUtility.SetText(this.label, message);
	}

	/// <summary>画面拡大率に応じて位置を調整</summary>
	private void UpdateZoom()
	{
		if (dragView != null)
		{
			float zoom = dragView.GetZoom();
			float scale = 1.0f / zoom;  // ボタンの拡大率計算
			transform.localScale = new Vector3(scale, scale, 1.0f);
			// This works out to defaultPosY * scale: at zoom 2 the scale is 0.5 and y becomes half
			// the original, so the popup keeps its on-screen size and offset.
			transform.SetLocalPositionY(defaultPosY + (scale - 1.0f) * defaultPosY);
		}
	}

	private void Awake()
	{
		defaultPosY = transform.localPosition.y;
	}
}
