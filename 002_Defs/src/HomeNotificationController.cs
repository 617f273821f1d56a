using System;
using UnityEngine;

/// <summary>
/// Pulses this object's renderer while the trade manager reports a released dungeon. Otherwise the
/// renderer is hidden. The renderer starts disabled in Start, and Update sets its visibility and
/// scale every frame once a menu manager exists.
/// </summary>
public class HomeNotificationController : MonoBehaviour
{
	private static readonly float PI2 = (float)Math.PI * 2f;

	private static readonly float EXPANSION_SCALE = 0.04f;

	/// <summary>
	/// One full sine cycle per second, since the counter advances 2π radians per second of frame
	/// time.
	/// </summary>
	private static readonly float SPEED = PI2;

	private MenuManager menuManager;

	private float counter;

	private Renderer rendererCache;

	public bool Visible
	{
		get
		{
			// Reports not visible until Start has cached the renderer.
			if (rendererCache == null)
			{
				return false;
			}
			return rendererCache.enabled;
		}
	}

	private void Awake()
	{
		menuManager = MenuManager.Instance;
	}

	private void Start()
	{
		rendererCache = GetComponent<Renderer>();
		rendererCache.enabled = false;
	}

	private void Update()
	{
		if (menuManager == null)
		{
			return;
		}
		bool hasReleasedDungeon = TradeManager.Instance.HasReleasedDungeon();
		rendererCache.enabled = hasReleasedDungeon;
		if (hasReleasedDungeon)
		{
			counter += Time.deltaTime * SPEED;
			// Wrapping keeps the counter within one cycle so the sine input stays small.
			if (PI2 <= counter)
			{
				counter -= PI2;
			}
			// The scale swings between 1.0 and 1.08 around 1.04: at sin 1 it is 1 + 0.04 + 0.04 =
			// 1.08, and at sin -1 it is 1.0.
			float scale = 1f + EXPANSION_SCALE + Mathf.Sin(counter) * EXPANSION_SCALE;
			base.transform.localScale = new Vector3(scale, scale, 1f);
		}
	}
}
