/*
 * Drives a two-sprite marker animation as a small state machine. Play requests a state, Update
 * switches to it on the next frame and restarts the clock, and update samples that state's
 * keyframe table each frame. Each sprite's rotation, scale and color are linearly interpolated
 * between keys, and the rotation is offset by the object's z rotation captured at Play. When its
 * table finishes, In hands over to Idle, Idle and Gray loop by restarting their clock, and Out or
 * GrayOut call Hide. m_state, m_nextState, m_animTime and m_isEndAnim are shared by all these
 * steps, and any request made during an exit is refused until Hide returns the mark to None.
 */
using UnityEngine;

public class AwkUiWeaknessMark : MonoBehaviour {
	/// <summary>
	/// Values double as indices into m_stateKeyTbl, so their order must match that table; Num is a
	/// count and has no table entry.
	/// </summary>
	public enum eSTATE : int {
		None = 0,
		In,
		Idle,
		Gray,
		Out,
		GrayOut,

		Num,
	}

	//=========================================================================
	// メンバー変数
	//=========================================================================
	private eSTATE m_nextState = eSTATE.None;
	/// <summary>
	/// m_nextState above holds the requested state; Update copies it into m_state and restarts the
	/// clock whenever the two differ.
	/// </summary>
	private eSTATE m_state = eSTATE.None;

	/// <summary>
	/// Seconds elapsed in the current state's table; init resets it to 0, and update advances it
	/// after each frame's sample.
	/// </summary>
	private float m_animTime = 0.0f;
	/// <summary>
	/// Set once the clock reaches the last key of the table; update reacts to it for each state,
	/// and setNextState reads it to hold back Idle while In is still playing.
	/// </summary>
	private bool m_isEndAnim = false;

	//=========================================================================
	// パブリック変数
	//=========================================================================
	public GameObject[]	m_markObj = new GameObject[MARK_SPR_NUM];

	//=========================================================================
	// プライベート変数
	//=========================================================================
	private tk2dCustomSprite[]	m_sprObj = new tk2dCustomSprite[MARK_SPR_NUM];
	/// <summary>
	/// Object's world z rotation at the last Play, added to every interpolated rotZ so the sprites
	/// turn relative to it.
	/// </summary>
	private float m_baseRotZ = 0.0f;
	/// <summary>
	/// Must stay above the static key tables: static fields initialize in text order, and cKeyInfo
	/// reads this value to size its array, so if it were declared below the tables it would still
	/// be 0 while they are built and key[0] would be out of range.
	/// </summary>
	private static int MARK_SPR_NUM = 2;

	private GameUtility.UnitStand	m_stand = GameUtility.UnitStand.None;

	/// <summary>
	/// One sprite's pose at a key: z rotation in degrees relative to m_baseRotZ, a scale of which
	/// only x is applied (to both axes), and a color with alpha.
	/// </summary>
	public struct stKey {
		public float rotZ;
		public Vector2 scale;
		public Color col;
		public stKey(float _rotZ, Vector2 _scale, Color _col) {
			rotZ  = _rotZ;
			scale = _scale;
			col   = _col;
		}
	}

	/// <summary>
	/// A point on a state's timeline: time in seconds plus one stKey per sprite. The constructor
	/// takes exactly two keys, so it must change together with MARK_SPR_NUM.
	/// </summary>
	public class cKeyInfo {
		public float time;
		public stKey[] key;
		public cKeyInfo(float _time, stKey _key0, stKey _key1) {
			key = new stKey[MARK_SPR_NUM];
			time   = _time;
			key[0] = _key0;
			key[1] = _key1;
		}
	}

	/// <summary>
	/// Reused output buffer of getNowKeyInfo; each call overwrites it, so a returned reference
	/// holds its values only until the next call.
	/// </summary>
	private cKeyInfo m_retInfo = new cKeyInfo(0.0f,
		new stKey(0.0f, new Vector2(0.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f)),
		new stKey(0.0f, new Vector2(0.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f))
	);

	/// <summary>
	/// In: both sprites start at alpha 0 and enlarged, with sprite 1 turned 90 degrees, and settle
	/// to full alpha and 0.85 scale at 0.33 s; the later keys step the color every few hundredths
	/// of a second at scale 1 until the table ends at 0.77 s.
	/// </summary>
	private static cKeyInfo[] m_keyDataIn = new cKeyInfo[]{
		new cKeyInfo(0.0f,
			new stKey(0.0f, new Vector2(1.3f, 1.3f), new Color(0.0f, 65 / 255.0f , 255 / 255.0f, 0.0f)),
			new stKey(90.0f,  new Vector2(2.0f, 2.0f), new Color(0.0f, 65 / 255.0f, 255 / 255.0f, 0.0f))
		),

		new cKeyInfo(0.33f,
			new stKey(0.0f, new Vector2(0.85f, 0.85f), new Color(255 / 255.0f, 3 / 255.0f, 67 / 255.0f, 1.0f)), 
			new stKey(6.6f,  new Vector2(0.85f, 0.85f), new Color(255 / 255.0f, 3 / 255.0f, 67 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.40f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 58 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 58 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.43f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(230 / 255.0f, 255 / 255.0f, 0 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(230 / 255.0f, 255 / 255.0f, 0 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.47f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(0 / 255.0f, 213 / 255.0f, 0 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(0 / 255.0f, 213 / 255.0f, 0 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.50f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 237 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 237 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.53f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(0 / 255.0f, 255 / 255.0f, 76 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(0 / 255.0f, 255 / 255.0f, 76 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.57f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 69 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.60f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 58 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 58 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.63f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(230 / 255.0f, 255 / 255.0f, 0 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(230 / 255.0f, 255 / 255.0f, 0 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.67f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(0 / 255.0f, 213 / 255.0f, 255 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(0 / 255.0f, 213 / 255.0f, 255 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.70f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 237 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 237 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.73f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(0 / 255.0f, 255 / 255.0f, 76 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(0 / 255.0f, 255 / 255.0f, 76 / 255.0f, 1.0f))
		),
		new cKeyInfo(0.77f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 69 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0 / 255.0f, 69 / 255.0f, 1.0f))
		),
	};

	/// <summary>
	/// Idle: sprite 0 holds still while sprite 1 turns about 9 degrees per 0.1 s in bursts, pulsing
	/// to 0.9 scale on alternate keys. It ends near a full turn (360.9 degrees) at 4 s, so the loop
	/// restarting from 0 lands close to where it stopped.
	/// </summary>
	private static cKeyInfo[] m_keyDataIdle = new cKeyInfo[]{
		new cKeyInfo( 0.00f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 0.17f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(15.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 0.27f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(23.9f, new Vector2(0.9f, 0.9f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 0.37f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(32.9f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 0.47f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(41.9f, new Vector2(0.9f, 0.9f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 0.57f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(50.9f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 1.17f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(104.9f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 1.27f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(113.9f, new Vector2(0.9f, 0.9f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 1.37f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(123.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 1.47f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(132.0f, new Vector2(0.9f, 0.9f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 1.57f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(141.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 2.17f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(195.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 2.27f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(204.0f, new Vector2(0.9f, 0.9f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 2.37f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(213.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 2.47f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(222.0f, new Vector2(0.9f, 0.9f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 2.57f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(231.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 3.17f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(285.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 3.27f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(294.0f, new Vector2(0.9f, 0.9f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 3.37f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(302.9f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 3.47f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(311.9f, new Vector2(0.9f, 0.9f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 3.57f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(320.9f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 4.00f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey(360.9f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
	};

	/// <summary>
	/// Gray: the same turn as Idle in a single gray tint, without the scale pulse, ending at 360
	/// degrees at 4 s.
	/// </summary>
	private static cKeyInfo[] m_keyDataGray = new cKeyInfo[]{
		new cKeyInfo( 0.0f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(0.0f,  new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 0.17f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(15.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 0.37f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(32.9f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 0.57f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(50.9f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 1.17f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(104.9f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 1.37f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(122.9f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 1.57f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(140.9f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 2.17f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(194.9f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 2.37f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(212.9f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 2.57f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(231.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 3.17f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(284.9f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 3.37f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(302.9f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 3.57f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(320.9f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 4.00f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(360.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
	};

	/// <summary>
	/// Out: over 0.33 s both sprites fade to alpha 0 while growing, sprite 0 to 1.5 and sprite 1 to
	/// 2.0, and sprite 1 turns back 180 degrees.
	/// </summary>
	private static cKeyInfo[] m_keyDataOut = new cKeyInfo[]{
		new cKeyInfo( 0.0f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f)), 
			new stKey( 0.0f,  new Vector2(1.0f, 1.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 1.0f))
		),
		new cKeyInfo( 0.33f,
			new stKey(0.0f, new Vector2(1.5f, 1.5f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 0.0f)), 
			new stKey( - 180.0f,  new Vector2(2.0f, 2.0f), new Color(255 / 255.0f, 0.0f, 69 / 255.0f, 0.0f))
		),
	};

	/// <summary>
	/// GrayOut: the Out motion in the gray tint. Play chooses it when Out is requested during Gray,
	/// so the exit keeps the gray color.
	/// </summary>
	private static cKeyInfo[] m_keyDataGrayOut = new cKeyInfo[]{
		new cKeyInfo( 0.0f,
			new stKey(0.0f, new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f)), 
			new stKey(0.0f,  new Vector2(1.0f, 1.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 1.0f))
		),
		new cKeyInfo( 0.33f,
			new stKey(0.0f, new Vector2(1.5f, 1.5f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 0.0f)), 
			new stKey( - 180.0f,  new Vector2(2.0f, 2.0f), new Color(200 / 255.0f, 200 / 255.0f, 200 / 255.0f, 0.0f))
		),
	};

	/// <summary>
	/// Indexed by (int)m_state. The entry for None is null, so getNowKeyInfo must never run in
	/// None, and update returns early in that state.
	/// </summary>
	private static cKeyInfo[][] m_stateKeyTbl = new cKeyInfo[][] {
		null,
		m_keyDataIn,
		m_keyDataIdle,
		m_keyDataGray,
		m_keyDataOut,
		m_keyDataGrayOut,
	};

	//=========================================================================
	// プライベート関数
	//=========================================================================
	private void setState(eSTATE _eState)
	{
		// Sets the state directly, skipping both the checks in setNextState and the clock reset
		// that Update does; Hide uses it to leave Out or GrayOut.
		m_state = _eState;
	}

	private bool setNextState( eSTATE _eState )
	{
		// Once an exit has started, every request is refused until Hide puts m_state back to None.
		if( m_state == eSTATE.Out || m_state == eSTATE.GrayOut ){
			return false;
		}

		// Idle may not cut the In animation short; update itself requests Idle once In reaches its
		// last key and m_isEndAnim is true.
		if( _eState == eSTATE.Idle
		&&  m_state == eSTATE.In
		&& ! m_isEndAnim ){
			return false;
		}

		// Only records the request; the switch happens on the next Update.
		m_nextState = _eState;

		return true;
	}

	private void Awake()
	{
		// Requires m_markObj to hold at least MARK_SPR_NUM objects, each with a tk2dCustomSprite
		// component; Play and update use these references every frame.
		for( int i = 0; i < MARK_SPR_NUM; i++ ){
			m_sprObj[i] = m_markObj[i].GetComponent<tk2dCustomSprite>();
		}
	}
	private void Start()
	{
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;

		// The None check resets a hidden mark's clock again on every frame. A differing
		// m_nextState means Play asked for a new state, so the clock restarts at 0 for it.
		if( m_state == eSTATE.None
		||  m_nextState != m_state ){
			m_state = m_nextState;
			init();
		}

		// Runs after the switch, so the first frame of a new state samples that state's time-0
		// key.
		update( deltaTime );
	}

	public void Show()
	{
		UnityUtility.Active( gameObject );
	}

	public void Hide()
	{
		UnityUtility.Deactive( gameObject );
		// setState must come first. setNextState refuses while m_state is Out or GrayOut, which is
		// the state update is in when it calls Hide, so without this m_nextState would keep the
		// exit state and Update would start that exit again.
		setState( eSTATE.None );
		setNextState( eSTATE.None );
		init();
	}

	private void setPos( eSTATE _state )
	{
		// Only the local z changes: -10 for In, Out and GrayOut and -2 for Idle and Gray, while
		// None leaves the position untouched.
		switch( _state ){
			case eSTATE.In:
			case eSTATE.Out:
			case eSTATE.GrayOut:
				transform.localPosition = new Vector3(
					transform.localPosition.x,
					transform.localPosition.y,
					-10.0f
				);
				break;

			case eSTATE.Idle:
			case eSTATE.Gray:
				transform.localPosition = new Vector3(
					transform.localPosition.x,
					transform.localPosition.y,
					-2.0f
				);
				break;
		}
	}

	public void Play(eSTATE _state)
	{
		// A refused request leaves everything as it is: no Show, no position change and no clock
		// reset.
		if( setNextState( _state ) == false ){
			return;
		}

		// m_state is still the running state here, because the switch waits for Update; so an Out
		// request made during Gray becomes GrayOut.
		if( _state == eSTATE.Out && m_state == eSTATE.Gray ){
			m_nextState = eSTATE.GrayOut;
		}

		Show();
		// Uses the requested state; Out and GrayOut share the same z, so the Gray substitution
		// above needs no change here.
		setPos( _state );

		// Starts In fully transparent, so the sprites don't show their previous colors before the
		// next Update applies the In table, whose first key also has alpha 0.
		if( _state == eSTATE.In ){
			for( int i = 0; i < MARK_SPR_NUM; i++ ){
				m_sprObj[i].color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
			}
		}

		// Captured once per Play, not per frame: the table rotZ values are added to this angle for
		// the whole state.
		m_baseRotZ = gameObject.transform.rotation.eulerAngles.z;

		// The clock is reset here and again in Update when the state actually switches.
		init();
	}

	private void init()
	{
		m_animTime = 0.0f;
		m_isEndAnim = false;
	}

	private cKeyInfo getNowKeyInfo(float _animTime)
	{
		// The caller must ensure m_state is not None (a null entry) and is below Num.
		cKeyInfo[] nowKeyInfo = m_stateKeyTbl[(int)m_state];

		// Fewer than two keys leave no segment to interpolate, so no pose is produced.
		if( nowKeyInfo.Length < 2 ){
			return null;
		}

		// Looks for the segment whose start key is at or before _animTime and whose next key is
		// after it; because key times rise through each table, at most one segment matches.
		for( int i = 0; i < nowKeyInfo.Length - 1; i++ ){
			if( _animTime >= nowKeyInfo[i+0].time
			&&  _animTime <  nowKeyInfo[i+1].time ){
				for( int j = 0; j < MARK_SPR_NUM; j++ ){
					float diffTime = nowKeyInfo[i+1].time - nowKeyInfo[i+0].time;
					float localTime = _animTime - nowKeyInfo[i+0].time;
					// Example: In at 0.165 s falls in the segment from 0 to 0.33 s, so t = 0.5.
					// Sprite 1 then gets rotZ = base + lerp(90, 6.6) = base + 48.3, scale
					// lerp(2.0, 0.85) = 1.425 and alpha 0.5.
					float t = localTime / diffTime;
					float[] rotZ = new float[2];

					// The base angle is added to both ends before lerping, so the result follows
					// the object's rotation at Play.
					rotZ[0] = m_baseRotZ + nowKeyInfo[i+0].key[j].rotZ;
					rotZ[1] = m_baseRotZ + nowKeyInfo[i+1].key[j].rotZ;

					m_retInfo.time = _animTime;
					// Assigning through the array element writes into m_retInfo's own stKey,
					// because stKey is a struct stored in the array.
					m_retInfo.key[j].rotZ  = Mathf.Lerp   ( rotZ[0], rotZ[1], t );
					m_retInfo.key[j].scale = Vector2.Lerp ( nowKeyInfo[i+0].key[j].scale, nowKeyInfo[i+1].key[j].scale, t );
					m_retInfo.key[j].col   = Color.Lerp   ( nowKeyInfo[i+0].key[j].col,   nowKeyInfo[i+1].key[j].col,   t );
				}

				return m_retInfo;
			}
		}

		// At or past the last key, the pose stays at that key's values and the table counts as
		// finished; update then loops, advances or hides depending on the state.
		if( _animTime >= nowKeyInfo[nowKeyInfo.Length - 1].time ){
			for( int j = 0; j < MARK_SPR_NUM; j++ ){
				m_retInfo.time = _animTime;
				m_retInfo.key[j].rotZ  = nowKeyInfo[nowKeyInfo.Length - 1].key[j].rotZ;
				m_retInfo.key[j].scale = nowKeyInfo[nowKeyInfo.Length - 1].key[j].scale;
				m_retInfo.key[j].col   = nowKeyInfo[nowKeyInfo.Length - 1].key[j].col;

				m_isEndAnim = true;
			}

			return m_retInfo;
		}

		// Reached only when _animTime is below the first key's time.
		return null;
	}

	private void update(float deltaTime)
	{
		// There is nothing to sample in None, and m_stateKeyTbl has no table for it.
		if( m_state == eSTATE.None ){
			return;
		}

		cKeyInfo nowKeyInfo = getNowKeyInfo( m_animTime );

		// A null pose leaves the sprites as they were for this frame.
		if( nowKeyInfo != null ){
			for( int j = 0; j < MARK_SPR_NUM; j++ ){
				m_sprObj[j].color = new Color ( nowKeyInfo.key[j].col.r, nowKeyInfo.key[j].col.g, nowKeyInfo.key[j].col.b, nowKeyInfo.key[j].col.a );
				// Only scale.x is used, for both x and y, and the sprite's own z scale is kept;
				// the tables always give equal x and y.
				m_sprObj[j].scale = new Vector3( nowKeyInfo.key[j].scale.x, nowKeyInfo.key[j].scale.x, m_sprObj[j].scale.z );
				// Sets the world rotation, which is why m_baseRotZ was added into rotZ.
				m_sprObj[j].transform.rotation = Quaternion.Euler( 0.0f, 0.0f, nowKeyInfo.key[j].rotZ );
			}
		}

		switch( m_state ){
			case eSTATE.In:
				// Play sees In with m_isEndAnim set, so setNextState accepts Idle here; the actual
				// switch happens on the next Update.
				if( m_isEndAnim ){
					Play( eSTATE.Idle );
				}
				break;

			case eSTATE.Idle:
				if( m_isEndAnim ){
					// Restarting the clock loops the table, and the final keys near 360 degrees
					// keep the restart close to seamless.
					init();
				}
				break;

			case eSTATE.Gray:
				if( m_isEndAnim ){
					init();
				}
				break;

			case eSTATE.Out:
			case eSTATE.GrayOut:
				if( m_isEndAnim ){
					// Hide returns the mark to None, which ends the exit and lets Play requests be
					// accepted again.
					Hide();
				}
				break;
		}

		// Advanced after sampling, so the first frame of each state shows its time-0 key.
		m_animTime += deltaTime;
	}

	/// <summary>
	/// Takes channel values from 0 to 255; sprite 0 gets the in color and sprite 1 the out color,
	/// both with alpha 1 from the three-argument Color constructor.
	/// </summary>
	private void setColor( float inR, float inG, float inB, float outR, float outG, float outB )
	{
		m_sprObj[0].color = new Color( inR / 255.0f, inG / 255.0f, inB / 255.0f );
		m_sprObj[1].color = new Color( outR / 255.0f, outG / 255.0f, outB / 255.0f );
	}
}
