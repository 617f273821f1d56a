/*
 * Plays a full-screen slash effect in stages driven by Update, after Init has measured the usable
 * screen, turned the slash angle into a direction and found where that line meets the screen
 * border. A Filter quad first darkens the screen. When that fade ends, a table of frame-keyed
 * animations (AnimData entries grouped per object in AnimCtrl) moves, scales and colours the slash
 * objects, and attribute-tinted particles spawn. After a short wait CaptureEfc cuts the captured
 * screen along the slash line, and the piece chosen by getDivMeshTop nudges, pauses, then slides
 * away while every piece fades. On low spec, while a dialog shows, or when capture returns
 * nothing, a white flash replaces the split; Update does nothing until Init has run, and IsEnd
 * reports the End state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component that owns the whole effect; a caller calls Init once, then polls IsEnd or Flow while
/// Update advances the stages.
/// </summary>
public class SkillZantetuken : MonoBehaviour
{
	/// <summary>
	/// States walked by Update. Capture through SplitMove form the split branch and
	/// FlashFadeIn/FlashFadeOut the fallback branch; both finish in End.
	/// </summary>
	public enum eFlow
	{
		Fade = 0,
		Slash,
		SlashWait,
		Capture,
		SplitInit,
		SplitWait,
		SplitMove,
		FlashFadeIn,
		FlashFadeOut,
		End,
	}

	/// <summary>
	/// Colour index for the per-attribute tables. The order Fire, Water, Wood, Holy, Dark, None
	/// must stay as is, because the m_pt00/m_pt01 colour arrays and m_ps_col_data are indexed by
	/// it; Max is not a valid row.
	/// </summary>
	public enum eAttr
	{
		Fire = 0,
		Water,
		Wood,
		Holy,
		Dark,
		None,

		Max
	}

	/// <summary>
	/// Slots of m_ps; the particle systems returned by GetComponentsInChildren fill them in order,
	/// and the PsColor arrays use the same order.
	/// </summary>
	private enum eParticle
	{
		Root = 0,
		Pt0,
		Pt1,

		Max
	}

	/// <summary>
	/// Indexes into m_gObj and m_anim_ctrl, which must stay aligned so that controller i animates
	/// object i. None is -1 and never indexes either array.
	/// </summary>
	private enum eHierarchy
	{
		None = -1,

		Root = 0,
		Anchor,
		PosScl,
		Pt00,
		Pt01,

		Max
	}

	/// <summary>
	/// Property an AnimData entry drives in updateAnimSub. POS, DEG and SCL entries read ValFloat
	/// values and COL reads ValCol, while the ST_ and ED_ entries take their targets from the
	/// computed slash endpoints.
	/// </summary>
	private enum eParamType
	{
		None = -1,

		POS_X = 0,
		POS_Y,
		DEG_Z,
		SCL_X,
		SCL_Y,
		COL,

		// 回転斬り線用
		ST_POS_X,
		ST_POS_Y,
		ED_POS_X,

		Max
	}

	/// <summary>
	/// Kind tag stored on ValBase, telling whether the value is a single float or a colour table.
	/// </summary>
	private enum eValType
	{
		FLOAT = 0,
		COL,
	}

	/// <summary>
	/// Converts m_animTimer seconds into frame numbers for AnimData; 20 frames is one third of a
	/// second.
	/// </summary>
	private const float FPS = 60.0f;

	/// <summary>
	/// Played when the slash animation begins; left null it is skipped.
	/// </summary>
	public AudioClip m_seSlash = null;
	/// <summary>
	/// Played when the split starts moving, or when the flash fallback starts; null skips it.
	/// </summary>
	public AudioClip m_seSplit = null;

	/// <summary>
	/// Scene objects indexed by eHierarchy and set from the inspector. Root hosts the filter mesh
	/// and is centred on screen; Anchor is rotated to the slash angle and kept hidden until the
	/// fade ends.
	/// </summary>
	public GameObject[] m_gObj = new GameObject[(int)eHierarchy.Max];
	/// <summary>
	/// Latched on in Init from EnableSimpleEffect; makes SlashWait take the flash branch instead of
	/// capturing.
	/// </summary>
	private bool m_lowSpec = false;

	private eFlow m_flow = eFlow.Fade;
	/// <summary>
	/// Guards Init against a second call and keeps Update idle until Init has finished.
	/// </summary>
	private bool m_init = false;

	private eAttr m_attr = eAttr.Fire;

	/// <summary>
	/// Slash angle in degrees, clamped to 0–359 in Init; 0 points straight up and larger values
	/// turn clockwise.
	/// </summary>
	private float m_slashAngle = 42.0f;

	/// <summary>
	/// Timer reused by each stage: animation time in Slash, wait time in SlashWait and SplitWait,
	/// and lerp time in SplitInit and SplitMove. It is reset at each stage change that needs a
	/// fresh count.
	/// </summary>
	private float m_animTimer = 0.0f;
	/// <summary>
	/// Set by initAnim; isEndAnim reports false until it is.
	/// </summary>
	private bool m_animAct = false;
	/// <summary>
	/// The four screen border edges built in Init, used only to find where the slash line leaves
	/// the screen.
	/// </summary>
	private DivLine[] m_line = new DivLine[4];
	/// <summary>
	/// Centre of the clamped scaled screen; places the root object and the particle effect.
	/// </summary>
	private Vector3 m_cPos = Vector3.zero;
	/// <summary>
	/// Slash direction from the screen centre, with the scaled screen height as its length.
	/// </summary>
	private Vector3 m_dir = Vector3.zero;
	/// <summary>
	/// Point where the slash line from the centre meets the border in the m_dir direction, relative
	/// to the centre.
	/// </summary>
	private Vector3 m_stSlashPos = Vector3.zero;
	/// <summary>
	/// Border point in the -m_dir direction; its distance to m_stSlashPos is the slash length used
	/// by ED_POS_X and by the split distances.
	/// </summary>
	private Vector3 m_edSlashPos = Vector3.zero;

	/// <summary>
	/// Capture singleton cached in Init; its StartCapture produces m_divMeshRoot in the Capture
	/// stage.
	/// </summary>
	private CaptureEfc m_cap = null;
	/// <summary>
	/// Particle effect object spawned in initParticle at m_cPos.
	/// </summary>
	private GameObject m_psObj = null;
	private ParticleSystem[] m_ps = new ParticleSystem[(int)eParticle.Max];

	/// <summary>
	/// Screen tint quad that darkens the screen at the start and drives the flash. It is destroyed
	/// and nulled once capture succeeds, which is why OnDestroy checks it.
	/// </summary>
	private Filter m_filter = new Filter();

	/// <summary>
	/// Cut pieces returned by the capture; m_meshList holds every piece that fades out in
	/// SplitMove.
	/// </summary>
	private DivMeshRoot m_divMeshRoot = null;
	/// <summary>
	/// The single piece moved during SplitInit and SplitMove.
	/// </summary>
	private DivMesh m_divMeshTop = null;
	/// <summary>
	/// Start of the current lerp for m_divMeshTop; moved to the old end when SplitInit hands over
	/// to SplitMove.
	/// </summary>
	private Vector3 m_divStPos = Vector3.zero;
	/// <summary>
	/// End of the current lerp; first set to the short initial offset, then to the far end of the
	/// full move.
	/// </summary>
	private Vector3 m_divEdPos = Vector3.zero;

	// --------------------------------------------------
	// 
	// Flow
	// 
	// --------------------------------------------------
	public eFlow Flow { get { return m_flow; } }

	// --------------------------------------------------
	// 
	// IsEnd
	// 
	// --------------------------------------------------
	public bool IsEnd
	{
		get
		{
			if (m_flow == eFlow.End)
			{
				return true;
			}

			return false;
		}
	}

	// --------------------------------------------------
	// 
	// Start
	// 
	// --------------------------------------------------
	private void Start()
	{
	}

	// --------------------------------------------------
	// 
	// OnDestroy
	// 
	// --------------------------------------------------
	private void OnDestroy()
	{
		// Frees the filter's material and components and the captured pieces. Either may already
		// be null, since the Capture stage destroys the filter and capture may never run.
		if (m_filter != null)
		{
			m_filter.Destroy();
			m_filter = null;
		}

		if (m_divMeshRoot != null)
		{
			m_divMeshRoot.Destroy();
			m_divMeshRoot = null;
		}
	}

	// --------------------------------------------------
	// 
	// Init
	// 
	// --------------------------------------------------
	public void Init(GameUtility.UnitStand _stand, float _slashAngle, GameUtility.Attr _attr = GameUtility.Attr.Fire, int _flip = 1)
	{
		// Runs once per component; later calls keep the first setup.
		if (m_init)
		{
			return;
		}

		if (GamePlayManager.Instance.EnableSimpleEffect)
		{
			// Only ever switched on here, never cleared.
			m_lowSpec = true;
		}

		// 反転する場合
		if (GamePlayManager.IsBattle && _flip == 0 && UnityUtility.isEnemy(_stand))
		{
			// Mirrors the angle for an enemy-side unit in battle when _flip is 0; for example 42
			// becomes 318.
			_slashAngle = 360.0f - _slashAngle;
		}

		// Restart the sequence at the darkening fade.
		m_flow = eFlow.Fade;
		m_slashAngle = _slashAngle;

		// The local attribute index picks every colour row used below and in the animations.
		m_attr = attrCnv(_attr);

		// scaledScreen is reduced below so it never goes past the target resolution in the
		// limiting dimension.
		Vector2 scaledScreen = GameManager.Instance.GetScaledScreen();
		Vector2 sreenSize = GameManager.Instance.GetScreen();

		// Status bar offset, removed from the screen height before the aspect ratios are compared.
		float diff = UIDeviceStatusBarHelper.Offset;

		// aspB is the target height-to-width ratio and aspA the device ratio without the status
		// bar.
		float aspB = GameManager.Instance.targetResolution.y / GameManager.Instance.targetResolution.x;
		// ステータスバー分を除く
		float y = sreenSize.y - diff;
		// 比率
		float aspA = y / sreenSize.x;

		// Relatively wider device: cap the height at the target height, then the width at the
		// target height scaled by the device ratio. Example: target 640x1136 (aspB 1.775), screen
		// 1536x2048 with no offset (aspA 1.333): height is capped at 1136 and width at
		// 1136/2048*1536 = 852.
		if(aspA <= aspB)
		{
			// 高さはみ出し
			if(scaledScreen.y > GameManager.Instance.targetResolution.y)
			{
				// はみ出し分を戻す
				float dif = scaledScreen.y - GameManager.Instance.targetResolution.y;
				scaledScreen.y -= dif;
			}

			// 比率から横幅を測定
			float cmpWidth = (GameManager.Instance.targetResolution.y / sreenSize.y) * sreenSize.x;

			// 横幅がはみ出し
			if(scaledScreen.x > cmpWidth)
			{
				// はみ出し分を戻す
				float dif = scaledScreen.x - cmpWidth;
				scaledScreen.x -= dif;
			}
		}
		else
		{
			// 横幅はみ出し
			if(scaledScreen.x > GameManager.Instance.targetResolution.x)
			{
				// はみ出し分を戻す
				float dif = scaledScreen.x - GameManager.Instance.targetResolution.x;
				// Relatively taller device: the mirror image of the branch above, capping width at
				// the target width first, then height at the target width scaled by the device
				// ratio.
				scaledScreen.x -= dif;
			}

			// 比率から高さを測定
			float cmpWidth = (GameManager.Instance.targetResolution.x / sreenSize.x) * sreenSize.y;

			// 高さがはみ出し
			if(scaledScreen.y > cmpWidth)
			{
				// はみ出し分を戻す
				float dif = scaledScreen.y - cmpWidth;
				scaledScreen.y -= dif;
			}
		}

		// Screen centre; the root sits there at z 50.
		m_cPos = new Vector3(scaledScreen.x / 2.0f, scaledScreen.y / 2.0f, 0.0f);
		m_gObj[(int)eHierarchy.Root].transform.position = new Vector3(m_cPos.x, m_cPos.y, 50.0f);

		// Kept for the Capture stage.
		m_cap = CaptureEfc.Instance;

		// 線準備
		Vector3 lb = new Vector3(-(scaledScreen.x / 2.0f), scaledScreen.y / 2.0f, 0.0f);
		Vector3 lu = new Vector3(scaledScreen.x / 2.0f, scaledScreen.y / 2.0f, 0.0f);
		Vector3 rb = new Vector3(-(scaledScreen.x / 2.0f), -(scaledScreen.y / 2.0f), 0.0f);
		Vector3 ru = new Vector3(scaledScreen.x / 2.0f, -(scaledScreen.y / 2.0f), 0.0f);
		// Four edges of a rectangle the size of the clamped screen, centred on the origin and
		// chained corner to corner, so they share the origin-relative space of m_dir.
		m_line[0] = new DivLine(lb, lu);
		m_line[1] = new DivLine(lu, ru);
		m_line[2] = new DivLine(ru, rb);
		m_line[3] = new DivLine(rb, lb);

		// dir
		m_dir = new Vector3(0.0f, 1.0f, 0.0f) * scaledScreen.y;
		// Clamp after the flip so the angle stays within 0–359; for example a flipped 0 becomes
		// 360 and is clamped to 359.
		if (m_slashAngle < 0.0f)
		{
			m_slashAngle = 0.0f;
		}
		else if (m_slashAngle > 359.0f)
		{
			m_slashAngle = 359.0f;
		}
		// Rotates the upward vector clockwise by the angle: 0 keeps it pointing up, 90 turns (0,
		// h) into (h, 0), pointing right.
		m_dir = Quaternion.Euler(0.0f, 0.0f, -m_slashAngle) * m_dir;
		// Turns the anchor by 90 minus the angle, which points its local +X axis along m_dir.
		m_gObj[(int)eHierarchy.Anchor].transform.rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f - m_slashAngle);

		// 回転斬りの線設定
		Vector3 crosPos = new Vector3(0.0f, 0.0f, 0.0f);
		// The first border edge for which IsCollisionLine reports a hit, testing from the centre
		// along m_dir, supplies the start point. If none reports a hit, m_stSlashPos keeps its
		// earlier value.
		for(int i = 0; i < m_line.Length; i++)
		{
			bool isCollision = DivMeshGenerator.IsCollisionLine(Vector3.zero, m_dir, m_line[i].m_stPos, m_line[i].m_edPos, out crosPos);
			if(isCollision)
			{
				m_stSlashPos = crosPos;
				break;
			}
		}
		Vector3 crosPos2 = new Vector3(0.0f, 0.0f, 0.0f);
		// Same search along -m_dir for the opposite border point.
		for (int i = 0; i < m_line.Length; i++)
		{
			bool isCollision = DivMeshGenerator.IsCollisionLine(Vector3.zero, -m_dir, m_line[i].m_stPos, m_line[i].m_edPos, out crosPos2);
			if (isCollision)
			{
				m_edSlashPos = crosPos2;
				break;
			}
		}

		// アニメ初期化
		initAnim();

		// フィルター
		m_filter.CreateMesh(m_gObj[(int)eHierarchy.Root], 0.0f);
		// Fade from clear to 30% black over 0.2 s, then hold for 0.6 s, so Fade reports done after
		// about 0.8 s in total.
		m_filter.SetUp(new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(0.0f, 0.0f, 0.0f, 0.3f), 0.2f, 0.6f);

		m_init = true;
	}

	// --------------------------------------------------
	// 
	// Update
	// 
	// --------------------------------------------------
	private void Update()
	{
		// Nothing runs until Init has set up the filter, lines and animations.
		if (!m_init)
		{
			return;
		}

		switch (m_flow)
		{
			// Flow : フェード処理
			case eFlow.Fade:
				{
					// Filter.Update returns true only after both the fade and the wait time have
					// passed.
					bool isEnd = m_filter.Update();
					if (isEnd)
					{
						// Shows the anchor and runs the first animation step in the same frame,
						// then spawns the particles and plays the slash sound.
						m_gObj[(int)eHierarchy.Anchor].SetActive(true);
						updateAnim();
						initParticle();
						if (m_seSlash != null)
						{
							SoundManager.Instance.PlayOneShot(m_seSlash);
						}

						m_flow = eFlow.Slash;
					}
				}
				break;

			// Flow : 十字斬り発動処理
			case eFlow.Slash:
				{
					// Stays here until every AnimData entry has passed its end frame, 20 frames
					// (1/3 s) with the current tables.
					updateAnim();
					if (isEndAnim())
					{
						m_flow = eFlow.SlashWait;
						// Reset so the wait below counts from zero.
						m_animTimer = 0.0f;
					}
				}
				break;

			// Flow : 十字斬り待機処理
			case eFlow.SlashWait:
				{
					m_animTimer += Time.deltaTime;
					// Holds the finished slash for 0.6 s before cutting the screen.
					if (m_animTimer > 0.6f)
					{
						m_flow = eFlow.Capture;

						// Skips capture: the flash goes from 30% black to opaque white over 0.2 s
						// with no hold, and the split sound plays here instead of at the split.
						if (m_lowSpec || DialogManager.Instance.IsShowDialog)
						{
							m_filter.SetUp(new Color(0.0f, 0.0f, 0.0f, 0.3f), new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.2f, 0.0f);
							m_flow = eFlow.FlashFadeIn;
							if (m_seSplit != null)
							{
								SoundManager.Instance.PlayOneShot(m_seSplit);
							}
						}
					}
				}
				break;

			// Flow : キャプチャー処理
			case eFlow.Capture:
				{
					// A single cut line through the screen centre, from m_dir to -m_dir.
					DivLine[] line = new DivLine[1];
					line[0] = new DivLine(m_dir, -m_dir);
					m_divMeshRoot = m_cap.StartCapture(line, gameObject);
					// With no captured pieces, use the same flash fallback as low spec; the return
					// skips the split setup below.
					if (m_divMeshRoot == null)
					{
						m_filter.SetUp(new Color(0.0f, 0.0f, 0.0f, 0.3f), new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.2f, 0.0f);
						m_flow = eFlow.FlashFadeIn;
						if (m_seSplit != null)
						{
							SoundManager.Instance.PlayOneShot(m_seSplit);
						}
						return;
					}

					// The captured pieces replace the darkened screen, so the filter's mesh,
					// material and components are released here; the split stages never use it.
					m_filter.Destroy();
					m_filter = null;

					// The piece that moves; the others only fade.
					m_divMeshTop = getDivMeshTop();
					// Split distances from the slash length: 4% for the quick initial nudge and
					// the rest for the main move. For example a length of 1000 gives 40, then 960.
					float a = Vector3.Distance(m_stSlashPos, m_edSlashPos);
					m_splitInitLen = a * 0.04f;
					m_splitMoveLen = a - m_splitInitLen;

					Vector3 stPos = new Vector3(0.0f, 0.0f, 0.0f);
					Vector3 edPos = new Vector3(0.0f, 0.0f, 0.0f);
					// For angles strictly between 90 and 270 the piece moves from the end point
					// toward the start point; otherwise from start toward end, so at 42 degrees it
					// travels along -m_dir.
					if (m_slashAngle > 90.0f && m_slashAngle < 270.0f)
					{
						m_divMovDir = (m_stSlashPos - m_edSlashPos);
						m_divMovDir.Normalize();
						stPos = m_divMeshTop.m_obj.transform.position;
						edPos = stPos + (m_divMovDir * m_splitInitLen);
					}
					else
					{
						m_divMovDir = (m_edSlashPos - m_stSlashPos);
						m_divMovDir.Normalize();
						stPos = m_divMeshTop.m_obj.transform.position;
						edPos = stPos + (m_divMovDir * m_splitInitLen);
					}
					// Endpoints of the initial nudge, from the piece's current world position.
					m_divStPos = new Vector3(stPos.x, stPos.y, stPos.z);
					m_divEdPos = new Vector3(edPos.x, edPos.y, edPos.z);

					// SplitInit times its lerp from zero.
					m_animTimer = 0.0f;

					m_flow = eFlow.SplitInit;
				}
				break;

			// Flow : 回転分裂初期化処理
			case eFlow.SplitInit:
				{
					// Linear nudge over m_divInitTime seconds.
					m_animTimer += Time.deltaTime;
					if (m_animTimer < m_divInitTime)
					{
						float rate = m_animTimer / m_divInitTime;
						Vector3 res = Vector3.Lerp(m_divStPos, m_divEdPos, rate);
						m_divMeshTop.m_obj.transform.position = new Vector3(res.x, res.y, res.z);
					}
					else
					{
						// Snap exactly to the nudge end, then set the next leg to start there and
						// run m_splitMoveLen further in the same direction.
						m_divMeshTop.m_obj.transform.position = new Vector3(m_divEdPos.x, m_divEdPos.y, m_divEdPos.z);
						m_divStPos = new Vector3(m_divEdPos.x, m_divEdPos.y, m_divEdPos.z);
						Vector3 ans = m_divStPos + (m_divMovDir * m_splitMoveLen);
						m_divEdPos = new Vector3(ans.x, ans.y, ans.z);

						// SplitWait counts its pause from zero.
						m_animTimer = 0.0f;

						if (m_seSplit != null)
						{
							SoundManager.Instance.PlayOneShot(m_seSplit);
						}

						m_flow = eFlow.SplitWait;
					}
				}
				break;

			// Flow : 回転分裂待機処理
			case eFlow.SplitWait:
				{
					m_animTimer += Time.deltaTime;
					// Pause 0.4 s before the main move.
					if (m_animTimer > 0.4f)
					{
						m_animTimer = 0.0f;
						m_flow = eFlow.SplitMove;
					}
				}
				break;

			// Flow : 回転分裂移動処理
			case eFlow.SplitMove:
				{
					// Progress of the move, reused below for the fade.
					float t = 0.0f;
					m_animTimer += Time.deltaTime;
					if (m_animTimer < m_divMoveTime)
					{
						float rate = m_animTimer / m_divMoveTime;
						// Cubic ease-in from m_divStPos toward m_divEdPos, slow at first and
						// fastest at the end.
						m_divMeshTop.m_obj.transform.position = slashMoveEaseIn(rate, m_divStPos, m_divEdPos - m_divStPos); ;
						t = rate;
					}
					else
					{
						// Finish exactly on the end position and end the sequence after this
						// frame's fade is applied.
						m_divMeshTop.m_obj.transform.position = slashMoveEaseIn(1.0f, m_divStPos, m_divEdPos - m_divStPos);
						t = 1.0f;
						m_flow = eFlow.End;
					}

					// カラー設定
					float included = 0.0f;
					// Alpha is 1 - t³, easing out with the move: t = 0.5 gives 0.875 and t = 1
					// gives 0.
					included = slashMoveEaseIn(t, 1.0f, -1.0f);

					// Every captured piece fades, the moving one included.
					for (int i = 0; i < m_divMeshRoot.m_meshList.Count; i++)
					{
						DivMesh dm = m_divMeshRoot.m_meshList[i];
						dm.SetColor(new Color(1.0f, 1.0f, 1.0f, included));
					}
				}
				break;

			// Flow : フラッシュ
			case eFlow.FlashFadeIn:
				{
					// Once the flash reaches white, swap to a 1 s fade from white back to clear.
					bool isEnd = m_filter.Update();
					if (isEnd)
					{
						m_filter.SetUp(new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.0f, 0.0f);
						m_flow = eFlow.FlashFadeOut;
					}
				}
				break;
			// Flow : フラッシュ
			case eFlow.FlashFadeOut:
				{
					bool isEnd = m_filter.Update();
					if (isEnd)
					{
						// The flash branch ends once the fade-out is done.
						m_flow = eFlow.End;
					}
				}
				break;
			// Flow : 終了
			case eFlow.End:
				{
				}
				// Stays here; the caller reads IsEnd or Flow.
				break;

		}
	}

	/// <summary>
	/// Cubic ease-in: start + delta * (t / tw)³. With tw 1 and t 0.5, a 960 move covers 120.
	/// </summary>
	private Vector3 slashMoveEaseIn(float _t, Vector3 _stPos, Vector3 _sabun, float _tw = 1.0f)
	{
		_t /= _tw;
		return (_sabun * _t * _t * _t) + _stPos;
	}

	/// <summary>
	/// Float form of the same curve; Update calls it with start 1 and delta -1 to get a fading
	/// alpha.
	/// </summary>
	private float slashMoveEaseIn(float _t, float _st, float _sabun, float _tw = 1.0f)
	{
		_t /= _tw;
		return (_sabun * _t * _t * _t) + _st;
	}

	/// <summary>
	/// Base for keyframe values; the AnimData type decides which subclass updateAnimSub casts it
	/// to.
	/// </summary>
	private class ValBase
	{
		public eValType m_type = eValType.FLOAT;

		public ValBase(eValType _type)
		{
			m_type = _type;
		}
	}

	/// <summary>
	/// Single float value for POS, DEG, SCL and the start of ED_POS_X.
	/// </summary>
	private class ValFloat : ValBase
	{
		public float m_val = 0.0f;

		public ValFloat(float _val) : base(eValType.FLOAT)
		{
			m_val = _val;
		}
	}

	/// <summary>
	/// One colour per attribute row; updateAnimSub picks the row at m_attr.
	/// </summary>
	private class ValCol : ValBase
	{
		public Color[] m_col = null;

		public ValCol(Color[] _col) : base(eValType.COL)
		{
			m_col = _col;
		}
	}

	/// <summary>
	/// Zero-length entries at frame 0 that put the anchor on m_stSlashPos and finish on their first
	/// update; their values are null because the ST_ cases ignore them.
	/// </summary>
	private static AnimData[] m_anchor_anim =
	{
		new AnimData(eParamType.ST_POS_X, 0.0f, 0.0f, null, null),
		new AnimData(eParamType.ST_POS_Y, 0.0f, 0.0f, null, null),
	};

	/// <summary>
	/// Over frames 0–20 the object slides along local X from 0 to minus (slash length + 240). Its X
	/// scale goes 1 to 4 by frame 10, then 4 to 0 by frame 20, and its Y scale goes 0.5 to 0.7 to
	/// 1. The ED_POS_X end value is null because that case computes it.
	/// </summary>
	private static AnimData[] m_posscl_anim =
	{
		new AnimData(eParamType.ED_POS_X, 0.0f, 20.0f, new ValFloat(0.0f), null),
		new AnimData(eParamType.SCL_X, 0.0f, 10.0f, new ValFloat(1.0f), new ValFloat(4.0f)),
		new AnimData(eParamType.SCL_X, 10.0f, 20.0f, new ValFloat(4.0f), new ValFloat(0.0f)),
		new AnimData(eParamType.SCL_Y, 0.0f, 10.0f, new ValFloat(0.5f), new ValFloat(0.7f)),
		new AnimData(eParamType.SCL_Y, 10.0f, 20.0f, new ValFloat(0.7f), new ValFloat(1.0f)),
	};

	/// <summary>
	/// Opaque colour rows in eAttr order.
	/// </summary>
	private static Color[] m_pt00_col_0 =
	{
		new Color(232.0f / 255.0f, 22.0f / 255.0f, 66.0f / 255.0f, 1.0f),
		new Color(15.0f / 255.0f, 111.0f / 255.0f, 218.0f / 255.0f, 1.0f),
		new Color(48.0f / 255.0f, 183.0f / 255.0f, 48.0f / 255.0f, 1.0f),
		new Color(196.0f / 255.0f, 194.0f / 255.0f, 38.0f / 255.0f, 1.0f),
		new Color(132.0f / 255.0f, 18.0f / 255.0f, 204.0f / 255.0f, 1.0f),
		new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 1.0f),
	};
	/// <summary>
	/// Same colours as the start table, so the first leg holds steady.
	/// </summary>
	private static Color[] m_pt00_col_10 =
	{
		new Color(232.0f / 255.0f, 22.0f / 255.0f, 66.0f / 255.0f, 1.0f),
		new Color(15.0f / 255.0f, 111.0f / 255.0f, 218.0f / 255.0f, 1.0f),
		new Color(48.0f / 255.0f, 183.0f / 255.0f, 48.0f / 255.0f, 1.0f),
		new Color(196.0f / 255.0f, 194.0f / 255.0f, 38.0f / 255.0f, 1.0f),
		new Color(132.0f / 255.0f, 18.0f / 255.0f, 204.0f / 255.0f, 1.0f),
		new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 1.0f),
	};
	/// <summary>
	/// Same colours with zero alpha, so the second leg fades out.
	/// </summary>
	private static Color[] m_pt00_col_20 =
	{
		new Color(232.0f / 255.0f, 22.0f / 255.0f, 66.0f / 255.0f, 0.0f),
		new Color(15.0f / 255.0f, 111.0f / 255.0f, 218.0f / 255.0f, 0.0f),
		new Color(48.0f / 255.0f, 183.0f / 255.0f, 48.0f / 255.0f, 0.0f),
		new Color(196.0f / 255.0f, 194.0f / 255.0f, 38.0f / 255.0f, 0.0f),
		new Color(132.0f / 255.0f, 18.0f / 255.0f, 204.0f / 255.0f, 0.0f),
		new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 0.0f),
	};

	/// <summary>
	/// Pt00 colour holds through frames 0–10 and fades out over frames 10–20.
	/// </summary>
	private static AnimData[] m_pt00_anim =
	{
		new AnimData(eParamType.COL, 0.0f, 10.0f,
					 new ValCol(m_pt00_col_0),
					 new ValCol(m_pt00_col_10)),
		new AnimData(eParamType.COL, 10.0f, 20.0f,
					 new ValCol(m_pt00_col_10),
					 new ValCol(m_pt00_col_20)),
	};

	/// <summary>
	/// Lighter colour rows for Pt01, in the same eAttr order.
	/// </summary>
	private static Color[] m_pt01_col_0 =
	{
		new Color(255 / 255.0f, 188 / 255.0f, 216 / 255.0f, 1.0f),
		new Color(176 / 255.0f, 252 / 255.0f, 255 / 255.0f, 1.0f),
		new Color(221 / 255.0f, 255 / 255.0f, 176 / 255.0f, 1.0f),
		new Color(255 / 255.0f, 254 / 255.0f, 176 / 255.0f, 1.0f),
		new Color(224 / 255.0f, 176 / 255.0f, 255 / 255.0f, 1.0f),
		new Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f, 1.0f),
	};
	private static Color[] m_pt01_col_10 =
	{
		new Color(255 / 255.0f, 188 / 255.0f, 216 / 255.0f, 1.0f),
		new Color(176 / 255.0f, 252 / 255.0f, 255 / 255.0f, 1.0f),
		new Color(221 / 255.0f, 255 / 255.0f, 176 / 255.0f, 1.0f),
		new Color(255 / 255.0f, 254 / 255.0f, 176 / 255.0f, 1.0f),
		new Color(224 / 255.0f, 176 / 255.0f, 255 / 255.0f, 1.0f),
		new Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f, 1.0f),
	};
	private static Color[] m_pt01_col_20 =
	{
		new Color(255 / 255.0f, 188 / 255.0f, 216 / 255.0f, 0.0f),
		new Color(176 / 255.0f, 252 / 255.0f, 255 / 255.0f, 0.0f),
		new Color(221 / 255.0f, 255 / 255.0f, 176 / 255.0f, 0.0f),
		new Color(255 / 255.0f, 254 / 255.0f, 176 / 255.0f, 0.0f),
		new Color(224 / 255.0f, 176 / 255.0f, 255 / 255.0f, 0.0f),
		new Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f, 0.0f),
	};

	/// <summary>
	/// Same timing as Pt00: hold, then fade out.
	/// </summary>
	private static AnimData[] m_pt01_anim =
	{
		new AnimData(eParamType.COL, 0.0f, 10.0f,
					 new ValCol(m_pt01_col_0),
					 new ValCol(m_pt01_col_10)),
		new AnimData(eParamType.COL, 10.0f, 20.0f,
					 new ValCol(m_pt01_col_10),
					 new ValCol(m_pt01_col_20)),
	};

	/// <summary>
	/// One keyframe span that moves a property from m_stVal to m_edVal between two frame numbers,
	/// counted with FPS.
	/// </summary>
	private class AnimData
	{
		public eParamType m_type = eParamType.None;

		public float m_stFrm = 0.0f;
		public float m_edFrm = 0.0f;
		public ValBase m_stVal = null;
		public ValBase m_edVal = null;

		public AnimData(eParamType _type, float _stFrm, float _edFrm, ValBase _stVal, ValBase _edVal)
		{
			m_type = _type;
			m_stFrm = _stFrm;
			m_edFrm = _edFrm;
			m_stVal = _stVal;
			m_edVal = _edVal;
		}
	}

	/// <summary>
	/// Animation entries for one object, with m_end as a parallel flag array set once each entry
	/// passes its end frame.
	/// </summary>
	private class AnimCtrl
	{
		public AnimData[] m_data = null;
		public bool[] m_end = null;

		public AnimCtrl(AnimData[] _data)
		{
			m_data = _data;
			m_end = null;
		}
	}

	/// <summary>
	/// Index matches eHierarchy, and Root has no controller. Because this array is static, the
	/// m_end flags are shared by every instance of this component, and any instance's initAnim
	/// resets them.
	/// </summary>
	private static AnimCtrl[] m_anim_ctrl =
	{
		null,
		new AnimCtrl(m_anchor_anim),	// Anchor
		new AnimCtrl(m_posscl_anim),	// PosScl
		new AnimCtrl(m_pt00_anim),		// Pt00
		new AnimCtrl(m_pt01_anim),		// Pt01
	};
	/// <summary>
	/// Reallocates each controller's end flags as all false, resets the timer, marks the animation
	/// active and hides the anchor.
	/// </summary>
	private void initAnim()
	{
		for (int i = 0; i < m_anim_ctrl.Length; i++)
		{
			AnimCtrl anim_ctrl = m_anim_ctrl[i];
			if (anim_ctrl == null)
			{
				continue;
			}

			anim_ctrl.m_end = new bool[anim_ctrl.m_data.Length];
			for (int n = 0; n < anim_ctrl.m_end.Length; n++)
			{
				anim_ctrl.m_end[n] = false;
			}
		}

		m_animTimer = 0.0f;
		m_animAct = true;

		UnityUtility.Deactive(m_gObj[(int)eHierarchy.Anchor]);
	}

	/// <summary>
	/// Spawns the effect at the screen centre and recolours its particle systems with the current
	/// attribute's start colour range and lifetime gradient.
	/// </summary>
	private void initParticle()
	{
		m_psObj = GameFactory.Instance.CreateEffect(GameEffect.MeshDev);
		m_psObj.transform.position = new Vector3(m_cPos.x, m_cPos.y, m_cPos.z);

		// Children are gathered depth first, including the effect root's own system if it has one;
		// index n lines up with eParticle and the PsColor arrays.
		ParticleSystem[] ps = m_psObj.GetComponentsInChildren<ParticleSystem>();
		PsColData psColData = m_ps_col_data[(int)m_attr];
		for (int n = 0; n < ps.Length; n++)
		{
			ParticleSystem src = ps[n];
			if (src == null)
			{
				continue;
			}
			m_ps[n] = src;

			// Entry 0 of each attribute array is null, so the first system keeps its own colours.
			PsColor psCol = psColData.m_psCol[n];
			if (psCol == null)
			{
				continue;
			}

			// Start colour picked at random between two colours per particle.
			var col = new ParticleSystem.MinMaxGradient();
			col.mode = ParticleSystemGradientMode.TwoColors;
			col.colorMin = psCol.m_stColMin;
			col.colorMax = psCol.m_stColMax;
			var table = src.main;
			table.startColor = col;

			// Lifetime colour uses the attribute's blended gradient keys.
			var co = src.colorOverLifetime;
			co.enabled = true;
			Gradient gradient = new Gradient();
			gradient.mode = GradientMode.Blend;
			gradient.SetKeys(psCol.m_gColor, psCol.m_gAlpha);
			co.color = gradient;
		}
	}

	/// <summary>
	/// Plays only the first stored system and does nothing if none was stored.
	/// </summary>
	private void playParticle()
	{
		if (m_ps[0] == null)
		{
			return;
		}

		m_ps[0].Play();
	}

	/// <summary>
	/// Advances the timer, converts it to a frame number and runs every unfinished entry of
	/// controller i on m_gObj[i]. Entries run in array order, so when two overlap on the same
	/// property the later one's write wins in that frame.
	/// </summary>
	private void updateAnim()
	{
		m_animTimer += Time.deltaTime;
		float frm = m_animTimer * FPS;
		for (int i = 0; i < m_anim_ctrl.Length; i++)
		{
			AnimCtrl anim_ctrl = m_anim_ctrl[i];
			if (anim_ctrl == null || anim_ctrl.m_data == null)
			{
				continue;
			}

			for (int n = 0; n < anim_ctrl.m_data.Length; n++)
			{
				AnimData data = anim_ctrl.m_data[n];
				if (data == null)
				{
					continue;
				}

				// アニメ終了
				if (anim_ctrl.m_end[n])
				{
					continue;
				}

				// An entry stops being evaluated once it reports its end frame reached.
				anim_ctrl.m_end[n] = updateAnimSub(data, m_gObj[i], frm);
			}
		}
	}
	/// <summary>
	/// Does nothing before the start frame. Otherwise t = (frame - start) / (end - start); for
	/// example frame 15 in a 10–20 span gives 0.5. Mathf.Lerp and Color.Lerp clamp t to 0–1, so the
	/// first frame past the end lands exactly on the end value. Returns true once the frame reaches
	/// the end.
	/// </summary>
	private bool updateAnimSub(AnimData _data, GameObject _gObj, float _frm)
	{
		if (_frm >= _data.m_stFrm)
		{
			float t = (_frm - _data.m_stFrm) / (_data.m_edFrm - _data.m_stFrm);

			switch (_data.m_type)
			{
				// 座標X
				case eParamType.POS_X:
					{
						Vector3 lp = new Vector3(_gObj.transform.localPosition.x, _gObj.transform.localPosition.y, _gObj.transform.localPosition.z);
						float st = ((ValFloat)_data.m_stVal).m_val;
						float ed = ((ValFloat)_data.m_edVal).m_val;
						lp.x = Mathf.Lerp(st, ed, t);
						_gObj.transform.localPosition = new Vector3(lp.x, lp.y, lp.z);
					}
					break;

				// 座標Y
				case eParamType.POS_Y:
					{
						Vector3 lp = new Vector3(_gObj.transform.localPosition.x, _gObj.transform.localPosition.y, _gObj.transform.localPosition.z);
						float st = ((ValFloat)_data.m_stVal).m_val;
						float ed = ((ValFloat)_data.m_edVal).m_val;
						lp.y = Mathf.Lerp(st, ed, t);
						_gObj.transform.localPosition = new Vector3(lp.x, lp.y, lp.z);
					}
					break;

				// 回転z
				case eParamType.DEG_Z:
					{
						float r = _gObj.transform.rotation.eulerAngles.z;
						float st = ((ValFloat)_data.m_stVal).m_val;
						float ed = ((ValFloat)_data.m_edVal).m_val;
						r = Mathf.Lerp(st, ed, t);
						// Sets the world rotation, not the local one.
						_gObj.transform.rotation = Quaternion.Euler(0.0f, 0.0f, r);
					}
					break;

				// 拡縮X
				case eParamType.SCL_X:
					{
						Vector3 ls = new Vector3(_gObj.transform.localScale.x, _gObj.transform.localScale.y, _gObj.transform.localScale.z);
						float st = ((ValFloat)_data.m_stVal).m_val;
						float ed = ((ValFloat)_data.m_edVal).m_val;
						ls.x = Mathf.Lerp(st, ed, t);
						_gObj.transform.localScale = new Vector3(ls.x, ls.y, ls.z);
					}
					break;

				// 拡縮Y
				case eParamType.SCL_Y:
					{
						Vector3 ls = new Vector3(_gObj.transform.localScale.x, _gObj.transform.localScale.y, _gObj.transform.localScale.z);
						float st = ((ValFloat)_data.m_stVal).m_val;
						float ed = ((ValFloat)_data.m_edVal).m_val;
						ls.y = Mathf.Lerp(st, ed, t);
						_gObj.transform.localScale = new Vector3(ls.x, ls.y, ls.z);
					}
					break;

				// カラー
				case eParamType.COL:
					{
						Color c = new Color(1.0f, 1.0f, 1.0f, 1.0f);
						// COL only affects objects with a tk2dSprite; others are left unchanged.
						tk2dSprite tk2d = _gObj.GetComponent<tk2dSprite>();
						if (tk2d != null)
						{
							c = new Color(tk2d.color.r, tk2d.color.g, tk2d.color.b, tk2d.color.a);
							Color[] st = ((ValCol)_data.m_stVal).m_col;
							Color[] ed = ((ValCol)_data.m_edVal).m_col;
							// Blends between the rows for the current attribute.
							c = Color.Lerp(st[(int)m_attr], ed[(int)m_attr], t);
							tk2d.color = new Color(c.r, c.g, c.b, c.a);
						}
					}
					break;

				// 線指定用
				// 開始座標X
				case eParamType.ST_POS_X:
					{
						Vector3 lp = new Vector3(_gObj.transform.localPosition.x, _gObj.transform.localPosition.y, _gObj.transform.localPosition.z);
						// Start and end are both the slash start point, so the object sits there
						// whatever t is.
						float st = m_stSlashPos.x;
						float ed = m_stSlashPos.x;
						lp.x = Mathf.Lerp(st, ed, t);
						_gObj.transform.localPosition = new Vector3(lp.x, lp.y, lp.z);
					}
					break;

				// 開始座標Y
				case eParamType.ST_POS_Y:
					{
						Vector3 lp = new Vector3(_gObj.transform.localPosition.x, _gObj.transform.localPosition.y, _gObj.transform.localPosition.z);
						float st = m_stSlashPos.y;
						float ed = m_stSlashPos.y;
						lp.y = Mathf.Lerp(st, ed, t);
						_gObj.transform.localPosition = new Vector3(lp.x, lp.y, lp.z);
					}
					break;

				// 終了座標X
				case eParamType.ED_POS_X:
					{
						Vector3 lp = new Vector3(_gObj.transform.localPosition.x, _gObj.transform.localPosition.y, _gObj.transform.localPosition.z);
						float st = ((ValFloat)_data.m_stVal).m_val;
						// End is minus (slash length + 240); for example a length of 1000 gives
						// -1240.
						float ed = -1.0f * (Vector3.Distance(m_stSlashPos, m_edSlashPos) + 240.0f);	// 余分移動距離追加
						lp.x = Mathf.Lerp(st, ed, t);
						_gObj.transform.localPosition = new Vector3(lp.x, lp.y, lp.z);
					}
					break;
			}
		}

		// The end flag is set on the first update whose frame reaches the end frame.
		if (_frm >= _data.m_edFrm)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// True only after initAnim has run and every flag of every controller is set; controllers
	/// without flags are skipped.
	/// </summary>
	private bool isEndAnim()
	{
		if (!m_animAct)
		{
			return false;
		}

		for (int i = 0; i < m_anim_ctrl.Length; i++)
		{
			AnimCtrl anim_ctrl = m_anim_ctrl[i];
			if (anim_ctrl == null || anim_ctrl.m_end == null)
			{
				continue;
			}

			for (int n = 0; n < anim_ctrl.m_end.Length; n++)
			{
				if (!anim_ctrl.m_end[n])
				{
					// アニメ未終了
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Scans the pieces for the highest world Y. max starts at 0, so only pieces above Y 0 can be
	/// chosen and the result is null if there are none. Equal heights go to the tie-breaker, and a
	/// null from it keeps the current choice.
	/// </summary>
	private DivMesh getDivMeshTop()
	{
		float max = 0.0f;
		DivMesh ans = null;
		for (int i = 0; i < m_divMeshRoot.m_meshList.Count; i++)
		{
			float tmp = m_divMeshRoot.m_meshList[i].m_obj.transform.position.y;
			if(tmp > max)
			{
				ans = m_divMeshRoot.m_meshList[i];
				max = tmp;
			}
			else if(tmp == max)
			{
				DivMesh tDiv = getDivMeshTop(ans, m_divMeshRoot.m_meshList[i]);
				if(tDiv != null)
				{
					ans = tDiv;
					max = tmp;
				}
			}
		}

		return ans;
	}

	// 2つが同じ座標の場合
	private DivMesh getDivMeshTop(DivMesh _a, DivMesh _b)
	{
		List<Vector3> a = new List<Vector3>();
		List<Vector3> b = new List<Vector3>();
		for (int k = 0; k < _a.m_vtx.Length; k++)
		{
			a.Add(_a.m_vtx[k]);
		}
		for (int k = 0; k < _b.m_vtx.Length; k++)
		{
			b.Add(_b.m_vtx[k]);
		}

		// ねんのため整列
		a.Sort(vecSortY);
		b.Sort(vecSortY);

		// 最も高いY座標が同じだった場合
		if (Mathf.Approximately(a[0].y, b[0].y))
		{
			// aは3つ同じだった
			if(Mathf.Approximately(a[0].y, a[1].y))
			{
				// bも3つ同じだった
				if (Mathf.Approximately(b[0].y, b[1].y))
				{
					// 長辺と短辺を比較して長辺が上にあったら採用
					float as_s = Vector3.Distance(a[0], a[1]);
					float bs_s = Vector3.Distance(b[0], b[1]);
					if(as_s > bs_s)
					{
						return _b;
					}
					else if(as_s < bs_s)
					{
						return _a;
					}
					// 同じので最後勝ち
					return _b;
				}
			}
			// aは3つ同じだった
			if(Mathf.Approximately(a[0].y, a[1].y))
			{
				// bは違った
				if(!Mathf.Approximately(b[0].y, b[1].y))
				{
					return _b;
				}
			}
			// aは違った
			if (!Mathf.Approximately(a[0].y, a[1].y))
			{
				// bは3つ同じだった
				if (Mathf.Approximately(b[0].y, b[1].y))
				{
					return _a;
				}
			}

			// aもbも違った
			return null;
		}
		
		// 一括で比較
		if(a[0].y < b[0].y)
		{
			return _b;
		}

		return _a;
	}

	/// <summary>
	/// Ascending order by Y: y 3 against y 1 returns 1, so 3 sorts after 1.
	/// </summary>
	private static int vecSortY(Vector3 a, Vector3 b)
	{
		if (a.y > b.y)
		{
			return 1;
		}
		else if (a.y < b.y)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Lifetime gradient keys at fixed times with white at the midpoint, one table per attribute.
	/// </summary>
	private static GradientColorKey[] m_ps_grdcol_dark =
	{
		new GradientColorKey(new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), 0.0f),
		new GradientColorKey(new Color(62.0f / 255.0f, 0.0f / 255.0f, 126.0f / 255.0f), 0.088f),
		new GradientColorKey(new Color(157.0f / 255.0f, 0.0f / 255.0f, 255.0f / 255.0f), 0.295f),
		new GradientColorKey(new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f), 0.5f),	// 中央
		new GradientColorKey(new Color(167.0f / 255.0f, 0.0f / 255.0f, 255.0f / 255.0f), 0.545f),
		new GradientColorKey(new Color(92.0f / 255.0f, 0.0f / 255.0f, 160.0f / 255.0f), 0.802f),
		new GradientColorKey(new Color(12.0f / 255.0f, 0.0f / 255.0f, 32.0f / 255.0f), 1.0f),
	};
	private static GradientColorKey[] m_ps_grdcol_fire =
	{
		new GradientColorKey(new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), 0.0f),
		new GradientColorKey(new Color(126.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), 0.088f),
		new GradientColorKey(new Color(255.0f / 255.0f, 0.0f, 0.0f), 0.295f),
		new GradientColorKey(new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f), 0.5f),	// 中央
		new GradientColorKey(new Color(255.0f / 255.0f, 0.0f, 0.0f), 0.545f),
		new GradientColorKey(new Color(160.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), 0.802f),
		new GradientColorKey(new Color(32.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), 1.0f),
	};

	private static GradientColorKey[] m_ps_grdcol_holy =
	{
		new GradientColorKey(new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), 0.0f),
		new GradientColorKey(new Color(126.0f / 255.0f, 117.0f / 255.0f, 0.0f / 255.0f), 0.088f),
		new GradientColorKey(new Color(255.0f / 255.0f, 248.0f / 255.0f, 0.0f / 255.0f), 0.295f),
		new GradientColorKey(new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f), 0.5f),	// 中央
		new GradientColorKey(new Color(241.0f / 255.0f, 255.0f / 255.0f, 0.0f / 255.0f), 0.545f),
		new GradientColorKey(new Color(160.0f / 255.0f, 156.0f / 255.0f, 0.0f / 255.0f), 0.802f),
		new GradientColorKey(new Color(32.0f / 255.0f, 30.0f / 255.0f, 0.0f / 255.0f), 1.0f),
	};

	private static GradientColorKey[] m_ps_grdcol_none =
	{
		new GradientColorKey(new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), 0.0f),
		new GradientColorKey(new Color(122.0f / 255.0f, 122.0f / 255.0f, 122.0f / 255.0f), 0.088f),
		new GradientColorKey(new Color(210.0f / 255.0f, 210.0f / 255.0f, 210.0f / 255.0f), 0.295f),
		new GradientColorKey(new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f), 0.5f),	// 中央
		new GradientColorKey(new Color(210.0f / 255.0f, 210.0f / 255.0f, 210.0f / 255.0f), 0.545f),
		new GradientColorKey(new Color(148.0f / 255.0f, 148.0f / 255.0f, 148.0f / 255.0f), 0.802f),
		new GradientColorKey(new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), 1.0f),
	};

	private static GradientColorKey[] m_ps_grdcol_water =
	{
		new GradientColorKey(new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), 0.0f),
		new GradientColorKey(new Color(0.0f, 74.0f / 255.0f, 126.0f / 255.0f), 0.088f),
		new GradientColorKey(new Color(0.0f / 255.0f, 149.0f / 255.0f, 255.0f / 255.0f), 0.295f),
		new GradientColorKey(new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f), 0.5f),		// 中央
		new GradientColorKey(new Color(0.0f / 255.0f, 181.0f / 255.0f, 255.0f / 255.0f), 0.545f),
		new GradientColorKey(new Color(0.0f / 255.0f, 54.0f / 255.0f, 160.0f / 255.0f), 0.802f),
		new GradientColorKey(new Color(0.0f / 255.0f, 3.0f / 255.0f, 32.0f / 255.0f), 1.0f),
	};

	private static GradientColorKey[] m_ps_grdcol_wood =
	{
		new GradientColorKey(new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f), 0.0f),
		new GradientColorKey(new Color(0.0f, 126.0f / 255.0f, 1.0f / 255.0f), 0.088f),
		new GradientColorKey(new Color(0.0f / 255.0f, 255.0f / 255.0f, 33.0f / 255.0f), 0.295f),
		new GradientColorKey(new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f), 0.5f),		// 中央
		new GradientColorKey(new Color(0.0f / 255.0f, 255.0f / 255.0f, 12.0f / 255.0f), 0.545f),
		new GradientColorKey(new Color(12.0f / 255.0f, 160.0f / 255.0f, 0.0f / 255.0f), 0.802f),
		new GradientColorKey(new Color(4.0f / 255.0f, 32.0f / 255.0f, 0.0f / 255.0f), 1.0f),
	};

	/// <summary>
	/// Alpha keys for the lifetime gradient; every attribute's table holds the same keys.
	/// </summary>
	private static GradientAlphaKey[] m_ps_grdalpha_dark =
	{
		new GradientAlphaKey(1.0f, float.NaN),
		new GradientAlphaKey(1.0f, 1.0f),
	};

	/// <summary>
	/// Start colour range and lifetime gradient for one particle system.
	/// </summary>
	private class PsColor
	{
		public Color m_stColMin = Color.white;
		public Color m_stColMax = Color.white;
		public GradientColorKey[] m_gColor = null;
		public GradientAlphaKey[] m_gAlpha = null;

		public PsColor(Color _stColMin, Color _stColMax, GradientColorKey[] _gColor, GradientAlphaKey[] _gAlpha)
		{
			m_stColMin = _stColMin;
			m_stColMax = _stColMax;
			m_gColor = _gColor;
			m_gAlpha = _gAlpha;
		}
	}

	/// <summary>
	/// Per-attribute set of PsColor entries, indexed like eParticle.
	/// </summary>
	private class PsColData
	{
		public PsColor[] m_psCol = null;

		public PsColData(PsColor[] _psCol)
		{
			m_psCol = _psCol;
		}
	}

	/// <summary>
	/// Index 0 is null so the first particle system keeps its own colours; the other two slots
	/// share the same values.
	/// </summary>
	private static PsColor[] m_ps_col_dark =
	{
		null,
		new PsColor(
			new Color(233.0f / 255.0f, 204.0f / 255.0f, 255.0f / 255.0f),
			new Color(175.0f / 255.0f, 120.0f / 255.0f, 255.0f / 255.0f),
			m_ps_grdcol_dark,
			m_ps_grdalpha_dark
		),
		new PsColor(
			new Color(233.0f / 255.0f, 204.0f / 255.0f, 255.0f / 255.0f),
			new Color(175.0f / 255.0f, 120.0f / 255.0f, 255.0f / 255.0f),
			m_ps_grdcol_dark,
			m_ps_grdalpha_dark
		),
	};
	private static GradientAlphaKey[] m_ps_grdalpha_fire =
	{
		new GradientAlphaKey(1.0f, float.NaN),
		new GradientAlphaKey(1.0f, 1.0f),
	};
	private static PsColor[] m_ps_col_fire =
	{
		null,
		new PsColor(
			new Color(255.0f / 255.0f, 204.0f / 255.0f, 204.0f / 255.0f),
			new Color(255.0f / 255.0f, 120.0f / 255.0f, 120.0f / 255.0f),
			m_ps_grdcol_fire,
			m_ps_grdalpha_fire
		),
		new PsColor(
			new Color(255.0f / 255.0f, 204.0f / 255.0f, 204.0f / 255.0f),
			new Color(255.0f / 255.0f, 120.0f / 255.0f, 120.0f / 255.0f),
			m_ps_grdcol_fire,
			m_ps_grdalpha_fire
		),
	};
	private static GradientAlphaKey[] m_ps_grdalpha_holy =
	{
		new GradientAlphaKey(1.0f, float.NaN),
		new GradientAlphaKey(1.0f, 1.0f),
	};
	private static PsColor[] m_ps_col_holy =
	{
		null,
		new PsColor(
			new Color(254.0f / 255.0f, 255.0f / 255.0f, 204.0f / 255.0f),
			new Color(255.0f / 255.0f, 246.0f / 255.0f, 120.0f / 255.0f),
			m_ps_grdcol_holy,
			m_ps_grdalpha_holy
		),
		new PsColor(
			new Color(254.0f / 255.0f, 255.0f / 255.0f, 204.0f / 255.0f),
			new Color(255.0f / 255.0f, 246.0f / 255.0f, 120.0f / 255.0f),
			m_ps_grdcol_holy,
			m_ps_grdalpha_holy
		),
	};
	private static GradientAlphaKey[] m_ps_grdalpha_none =
	{
		new GradientAlphaKey(1.0f, float.NaN),
		new GradientAlphaKey(1.0f, 1.0f),
	};
	private static PsColor[] m_ps_col_none =
	{
		null,
		new PsColor(
			new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f),
			new Color(221.0f / 255.0f, 221.0f / 255.0f, 221.0f / 255.0f),
			m_ps_grdcol_none,
			m_ps_grdalpha_none
		),
		new PsColor(
			new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f),
			new Color(221.0f / 255.0f, 221.0f / 255.0f, 221.0f / 255.0f),
			m_ps_grdcol_none,
			m_ps_grdalpha_none
		),
	};
	private static GradientAlphaKey[] m_ps_grdalpha_water =
	{
		new GradientAlphaKey(1.0f, float.NaN),
		new GradientAlphaKey(1.0f, 1.0f),
	};
	private static PsColor[] m_ps_col_water =
	{
		null,
		new PsColor(
			new Color(204.0f / 255.0f, 225.0f / 255.0f, 255.0f / 255.0f),
			new Color(120.0f / 255.0f, 188.0f / 255.0f, 255.0f / 255.0f),
			m_ps_grdcol_water,
			m_ps_grdalpha_water
		),
		new PsColor(
			new Color(204.0f / 255.0f, 225.0f / 255.0f, 255.0f / 255.0f),
			new Color(120.0f / 255.0f, 188.0f / 255.0f, 255.0f / 255.0f),
			m_ps_grdcol_water,
			m_ps_grdalpha_water
		),
	};
	private static GradientAlphaKey[] m_ps_grdalpha_wood =
	{
		new GradientAlphaKey(1.0f, float.NaN),
		new GradientAlphaKey(1.0f, 1.0f),
	};
	private static PsColor[] m_ps_col_wood =
	{
		null,
		new PsColor(
			new Color(204.0f / 255.0f, 255.0f / 255.0f, 204.0f / 255.0f),
			new Color(125.0f / 255.0f, 255.0f / 255.0f, 120.0f / 255.0f),
			m_ps_grdcol_wood,
			m_ps_grdalpha_wood
		),
		new PsColor(
			new Color(204.0f / 255.0f, 225.0f / 255.0f, 204.0f / 255.0f),
			new Color(125.0f / 255.0f, 255.0f / 255.0f, 120.0f / 255.0f),
			m_ps_grdcol_wood,
			m_ps_grdalpha_wood
		),
	};

	/// <summary>
	/// Row order must match eAttr, since initParticle indexes this by m_attr.
	/// </summary>
	private static PsColData[] m_ps_col_data =
	{
		new PsColData(m_ps_col_fire),
		new PsColData(m_ps_col_water),
		new PsColData(m_ps_col_wood),
		new PsColData(m_ps_col_holy),
		new PsColData(m_ps_col_dark),
		new PsColData(m_ps_col_none),
	};

	/// <summary>
	/// Any attribute not listed maps to None, which uses the white and grey tables.
	/// </summary>
	private eAttr attrCnv(GameUtility.Attr _attr)
	{
		eAttr attr = eAttr.Fire;
		switch (_attr)
		{
			case GameUtility.Attr.Fire:
				attr = eAttr.Fire;
				break;
			case GameUtility.Attr.Water:
				attr = eAttr.Water;
				break;
			case GameUtility.Attr.Wood:
				attr = eAttr.Wood;
				break;
			case GameUtility.Attr.Holy:
				attr = eAttr.Holy;
				break;
			case GameUtility.Attr.Dark:
				attr = eAttr.Dark;
				break;
			default:
				attr = eAttr.None;
				break;
		}
		return attr;
	}

	/// <summary>
	/// Full-screen coloured quad attached to a given object that fades between two colours and then
	/// waits. CreateMesh must run before SetUp and Update, and Destroy frees the material it
	/// creates.
	/// </summary>
	private class Filter
	{
		private GameObject m_gObj = null;
		private Vector3[] m_vtxBuf = null;
		private int[] m_idxBuf = null;
		private Color[] m_colBuf = null;
		private MeshRenderer m_renderer = null;
		private Mesh m_mesh = null;
		private MeshFilter m_meshFilter = null;

		private float m_posZ = 0.0f;

		private float m_fadeTimer = 0.0f;
		private float m_fadeTime = 0.2f;

		private float m_waitTime = 0.6f;

		private Color m_stCol = Color.white;
		private Color m_edCol = Color.white;

		public Filter()
		{
		}

		/// <summary>
		/// Adds a MeshRenderer and MeshFilter to _obj and builds a quad the size of the scaled
		/// screen at local depth _posZ.
		/// </summary>
		public void CreateMesh(GameObject _obj, float _posZ)
		{
			m_gObj = _obj;
			m_posZ = _posZ;
			m_vtxBuf = new Vector3[4];
			m_idxBuf = new int[6];
			m_colBuf = new Color[4];

			m_renderer = m_gObj.AddComponent<MeshRenderer>();
			// A fresh material per filter; its "_Color" property carries the fade colour set by
			// Update.
			m_renderer.material = new Material(Shader.Find("BM/SimpleColor"));
			m_renderer.material.color = Color.white;
			m_renderer.material.mainTexture = null;
			m_renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			m_renderer.receiveShadows = false;
			m_renderer.useLightProbes = false;
			m_renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

			// カメラを元に算出
			Vector2 scaledScreen = GameManager.Instance.GetScaledScreen();

			// 左上
			m_vtxBuf[0] = new Vector3(-(scaledScreen.x / 2.0f), scaledScreen.y / 2.0f, m_posZ);
			// 右上
			m_vtxBuf[1] = new Vector3(scaledScreen.x / 2.0f, scaledScreen.y / 2.0f, m_posZ);
			// 右下
			m_vtxBuf[2] = new Vector3(scaledScreen.x / 2.0f, -(scaledScreen.y / 2.0f), m_posZ);
			// 左下
			m_vtxBuf[3] = new Vector3(-(scaledScreen.x / 2.0f), -(scaledScreen.y / 2.0f), m_posZ);

			// Two triangles, 0-1-3 and 1-2-3, cover the quad.
			m_idxBuf[0] = 0;
			m_idxBuf[1] = 1;
			m_idxBuf[2] = 3;

			m_idxBuf[3] = 1;
			m_idxBuf[4] = 2;
			m_idxBuf[5] = 3;

			// Vertex colours start fully transparent black.
			m_colBuf[0] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			m_colBuf[1] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			m_colBuf[2] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			m_colBuf[3] = new Color(0.0f, 0.0f, 0.0f, 0.0f);

			m_mesh = new Mesh();
			m_mesh.name = "filter";
			m_mesh.vertices = m_vtxBuf;
			m_mesh.triangles = m_idxBuf;
			m_mesh.uv = null;
			m_mesh.colors = m_colBuf;

			m_meshFilter = m_gObj.AddComponent<MeshFilter>();
			m_meshFilter.sharedMesh = m_mesh;

			// 初期カラー適用
			m_renderer.material.SetColor("_Color", new Color(0.0f, 0.0f, 0.0f, 0.0f));
		}

		/// <summary>
		/// Starts a new fade leg from _stCol to _edCol and restarts the timer, so one filter can
		/// run several legs in turn.
		/// </summary>
		public void SetUp(Color _stCol, Color _edCol, float _fadeTime, float _waitTime)
		{
			m_stCol = _stCol;
			m_edCol = _edCol;
			m_fadeTime = _fadeTime;
			m_waitTime = _waitTime;
			m_fadeTimer = 0.0f;
		}

		/// <summary>
		/// Lerps the material colour during the fade, then holds the end colour. Returns true only
		/// once the timer is strictly past fade plus wait; with fade 1 and wait 0 that is the first
		/// frame after 1 s.
		/// </summary>
		public bool Update()
		{
			m_fadeTimer += Time.deltaTime;
			if (m_fadeTimer < m_fadeTime)
			{
				float t = m_fadeTimer / m_fadeTime;
				Color c = Color.Lerp(m_stCol, m_edCol, t);
				m_renderer.material.SetColor("_Color", c);
			}
			else
			{
				m_renderer.material.SetColor("_Color", m_edCol);
				if (m_fadeTimer > m_fadeTime + m_waitTime)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Clears the mesh and destroys the material at once, while the two components are removed
		/// through Object.Destroy.
		/// </summary>
		public void Destroy()
		{
			if (m_mesh != null)
			{
				m_mesh.Clear();
			}

			if (m_renderer != null)
			{
				DestroyImmediate(m_renderer.material);
			}

			UnityEngine.Object.Destroy(m_renderer);
			UnityEngine.Object.Destroy(m_meshFilter);

			m_gObj = null;
			m_vtxBuf = null;
			m_idxBuf = null;
			m_colBuf = null;
			m_renderer = null;
			m_mesh = null;
			m_meshFilter = null;
		}
	}

	/// <summary>
	/// Set in the Capture stage to 4% of the slash length.
	/// </summary>
	private float m_splitInitLen = 0.0f;	// 初期移動距離
	/// <summary>
	/// Set in the Capture stage to the remaining 96% of the slash length.
	/// </summary>
	private float m_splitMoveLen = 0.0f;	// 移動距離
	/// <summary>
	/// Unit vector set in the Capture stage, shared by both split legs.
	/// </summary>
	private Vector3 m_divMovDir = Vector3.zero;	// 移動方向

	/// <summary>
	/// In seconds, measured with Time.deltaTime.
	/// </summary>
	private float m_divInitTime = 0.1f;	// 分裂初期化時間
	/// <summary>
	/// In seconds; also sets how long the pieces take to fade.
	/// </summary>
	private float m_divMoveTime = 1.0f;	// 分裂移動にかかる時間
}
