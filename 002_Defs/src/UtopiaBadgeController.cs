/*
 * Slides a badge in and out depending on MenuManager's guerrilla attribute. Each frame
 * UpdateGuerrilla picks up attribute changes, then onOff eases toward 1 at five per second while
 * an attribute is set, or toward 0 at two per second when it is None. The hawk is placed by a
 * cosine interpolation between the origin and DisappearPosition. It is lowered by 40 while the
 * home notification shows.
 */
using UnityEngine;

/// <summary>
/// うとぴあデラックスバッジ.
/// </summary>
public class UtopiaBadgeController : MonoBehaviour
{
	/// <summary>
	/// 退却位置.
	/// </summary>
	private static readonly Vector3 DisappearPosition = new Vector3(100, 10, 0);

	/// <summary>
	/// ホーム通知.
	/// </summary>
	[SerializeField]
	private GameObject homeNotificationObj;
	private HomeNotificationController homeNotification;

	/// <summary>
	/// ホーク.
	/// </summary>
	private HawkController hawk;
	private float onOff = 0;

	/// <summary>
	/// ゲリラアトリビュート.
	/// </summary>
	GameUtility.Attr attr = GameUtility.Attr.None;

	public bool Visible => onOff > 0;

	#region Unity

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		homeNotification = homeNotificationObj.GetComponent<HomeNotificationController>();
		hawk = GetComponent<HawkController>();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{
		UpdateGuerrilla();

		if (attr == GameUtility.Attr.None)
		{
			if (0 < onOff)
			{
				hawk.SetReverse(true);
				onOff -= Time.deltaTime * 2;
				if (onOff <= 0)
				{
					onOff = 0;
					// Only once fully hidden is the hawk set up with None, so it keeps its old
					// look while sliding out.
					hawk.Setup(attr);
				}
			}
		}
		else
		{
			if (onOff < 1)
			{
				hawk.SetReverse(false);
				onOff += Time.deltaTime * 5;
				if (1 <= onOff)
				{
					onOff = 1;
				}
			}
		}
		// At onOff 0 the cosine is 1, so the position is DisappearPosition. At onOff 1 the cosine
		// is 0, so the position is the origin.
		Vector3 position = Vector3.Lerp(Vector3.zero, DisappearPosition, Mathf.Cos((onOff * Mathf.PI) / 2));
		if (homeNotification.Visible)
		{
			position.y -= 40;
		}
		hawk.SetPosition(position);
	}

	#endregion

	/// <summary>
	/// ゲリラ更新.
	/// </summary>
	private void UpdateGuerrilla()
	{
		GameUtility.Attr attr_ = MenuManager.Instance.GuerrillaAttr;
		if (attr_ != attr)
		{
			attr = attr_;
			if (attr != GameUtility.Attr.None)
			{
				// A change to None is left for Update to apply after the slide-out finishes.
				hawk.Setup(attr);
			}
		}
	}
}
