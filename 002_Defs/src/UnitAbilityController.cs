/*
 * Shows up to three ability icons, each with a matching highlight mask sprite, and animates them
 * per frame. SetAbility must run after Awake and before anything else: it hides every slot, clears
 * the id lookups and animation list, then fills slots in order for each id that is not -1.
 * SetBlink and SetAddScale create or update one cAddInfo per ability id, and Update walks that
 * list each frame, unless paused. It runs a colour blink that swings back and forth and a 0.35 s
 * shrinking scale pop, writing results through the id-keyed dictionaries. ResetAddInfo and
 * StopBlink stop an entry and undo its pop but leave it in the list for reuse.
 */
using System.Collections.Generic;

using UnityEngine;

public class UnitAbilityController:MonoBehaviour
{
	[SerializeField]
	public GameObject ab1Obj = null;
	[SerializeField]
	public GameObject ab2Obj = null;
	[SerializeField]
	public GameObject ab3Obj = null;
	
	[SerializeField]
	public GameObject ab1maskObj = null;
	[SerializeField]
	public GameObject ab2maskObj = null;
	[SerializeField]
	public GameObject ab3maskObj = null;
	
	/// <summary>
	/// Slot sprites in fixed display order; the index is the slot position, not an ability id.
	/// </summary>
	private tk2dSprite[] abs;
	private tk2dSprite[] absMask;
	
	/// <summary>
	/// Ability id to slot sprite, rebuilt by SetAbility; every per-id method looks icons up here.
	/// </summary>
	private Dictionary<int, tk2dSprite> icons;
	private Dictionary<int, tk2dSprite> iconsMask;
	
	//--------------------------------
	// ポーズ管理.
	//--------------------------------
	private bool isPause = false;
	
	//--------------------------------
	// アビリティ別加算情報.
	//--------------------------------
	private class cAddInfo
	{
		/// <summary>
		/// Stays -1 until Set is called; getAddInfo matches entries on this value.
		/// </summary>
		public int abid = -1;
		/// <summary>
		/// Bit set of eFLAG values; zero means Update has no blink or pop work for this entry.
		/// </summary>
		public uint flag = 0;
		
		// 点滅.
		public Color nowCol = Color.white;
		
		/// <summary>
		/// The blink moves between strCol and endCol.
		/// </summary>
		public Color strCol = Color.white;
		
		public Color endCol = Color.white;
		
		/// <summary>
		/// Progress through the current blink half, from 0 to 1, advanced by deltaTime times
		/// blinkRate.
		/// </summary>
		public float animTimer = 0f;
		
		/// <summary>
		/// Speed multiplier for the blink; for example 2 makes each half last 0.5 s.
		/// </summary>
		public float blinkRate = 1f;
		
		// エモート.
		public float emAddScale = 0f;
		
		/// <summary>
		/// Seconds elapsed in the 0.35 s scale pop.
		/// </summary>
		public float emAnimTimer = 0f;
		
		// ダメージマスクフラグ.
		public bool flash = false;
		
		/// <summary>
		/// Overwrites every field and restarts both timers, so a caller that wants to keep a
		/// running pop must save and restore emAnimTimer, as SetBlink does.
		/// </summary>
		public void Set(
			int _abid,
			Color _nowCol,
			Color _strCol,
			Color _endCol,
			uint _flag,
			float _blinkRate = 1f,
			float _emAddScale = 0f,
			bool _flash = false)
		{
			abid = _abid;
			nowCol = _nowCol;
			strCol = _strCol;
			endCol = _endCol;
			flag = _flag;
			
			animTimer = 0f;
			
			blinkRate = _blinkRate;
			
			emAddScale = _emAddScale;
			
			emAnimTimer = 0f;
			
			flash = _flash;
		}
		
		/// <summary>
		/// abid is kept, so the entry stays findable by getAddInfo and is reused instead of
		/// duplicated.
		/// </summary>
		public void Reset()
		{
			nowCol = Color.white;
			strCol = Color.white;
			endCol = Color.white;
			flag = 0;
			
			animTimer = 0f;
			
			blinkRate = 1f;
			
			emAddScale = 0f;
			
			emAnimTimer = 0f;
			
			flash = false;
		}
		
		public bool IsFlag( eFLAG eFlag )
		{
			// True if the given bit is set.
			if ( (flag & (uint)eFlag) != 0 )
				return true;
			
			return false;
		}
		
		/// <summary>
		/// Sets the bit when bOn is true and clears it otherwise, leaving the other bits alone.
		/// </summary>
		public void SetFlag( eFLAG eFlag, bool bOn = true )
		{
			if ( bOn )
				flag |= (uint)eFlag;
			else
				flag &= ~((uint)eFlag);
		}
	
		/// <summary>
		/// Blink enables the colour animation; CmnOnOff records which blink half is running (clear
		/// means strCol to endCol, set means endCol to strCol); EmScale enables the scale pop.
		/// </summary>
		public enum eFLAG
		{
			Blink		= (1 << 0),
			CmnOnOff	= (1 << 1),
			EmScale		= (1 << 2),
		}
	}
	
	/// <summary>
	/// Holds at most one entry per ability id, because both SetBlink and SetAddScale look an entry
	/// up before adding one; only SetAbility empties it.
	/// </summary>
	private List<cAddInfo> pAddInfoList = new List<cAddInfo>();
	
	/// <summary>
	/// While paused, Update returns at once, so timers, colours and scales all freeze.
	/// </summary>
	public void Pause( bool flag )
	{
		isPause = flag;
	}
	
	// Use this for initialization
	void Awake()
	{
		// Each of the six slot objects must be assigned and carry a tk2dSprite, since the
		// GetComponent results are used directly.
		abs = new tk2dSprite[]
		{
			ab1Obj.GetComponent<tk2dSprite>(),
			ab2Obj.GetComponent<tk2dSprite>(),
			ab3Obj.GetComponent<tk2dSprite>(),
		};
		
		absMask = new tk2dSprite[]
		{
			ab1maskObj.GetComponent<tk2dSprite>(),
			ab2maskObj.GetComponent<tk2dSprite>(),
			ab3maskObj.GetComponent<tk2dSprite>(),
		};
		
		// Every slot starts hidden until SetAbility assigns ids.
		foreach( tk2dSprite go in abs )
		{
			go.gameObject.SetActive(false);
		}
		
		foreach( tk2dSprite go in absMask )
		{
			go.gameObject.SetActive(false);
		}
		
		icons = new Dictionary<int, tk2dSprite>( UnityUtility.IntComparer );
		
		iconsMask = new Dictionary<int, tk2dSprite>( UnityUtility.IntComparer );
	}
	
	//------------------------------------------------
	// アビリティIDをセットする
	//------------------------------------------------
	public void SetAbility( int abi1, int abi2, int abi3 )
	{
		// Activates this object first so the slots can be shown.
		if ( gameObject.activeSelf != true )
		{
			UnityUtility.Active( gameObject );
		}
		
		// The next free slot; ids of -1 leave no gap. Example: (-1, 5, 9) puts id 5 in slot 0 as
		// mmi_nicon06 and id 9 in slot 1 as mmi_nicon10, and slot 2 stays hidden.
		int nPos = 0;
		
		for( int k = 0; k < abs.Length; k++ )
		{
			UnityUtility.Deactive( abs[k].gameObject );
		}
		
		for( int k = 0; k < absMask.Length; k++ )
		{
			UnityUtility.Deactive( absMask[k].gameObject );
		}
		
		icons.Clear();
		
		iconsMask.Clear();
		
		pAddInfoList.Clear();
		
		if ( abi1 != -1 )
		{
			UnityUtility.Active( abs[nPos].gameObject );
			
			// The sprite name uses id+1 with at least two digits, so id 4 gives mmi_nicon05.
			abs[nPos].spriteId = abs[nPos].GetSpriteIdByName( string.Format("mmi_nicon{0:D2}",abi1+1) );
			abs[nPos].color = Color.white;
			abs[nPos].transform.localScale = Vector3.one;
			// If two arguments share an id, the later slot replaces the earlier one in the
			// dictionary, and the earlier slot stays visible but can no longer be reached by id.
			icons[abi1] = abs[nPos];
			
			// The mask is prepared but stays hidden; only SetAddScale with flash shows it.
			absMask[nPos].spriteId = absMask[nPos].GetSpriteIdByName( "mmi_nicon_light" );
			absMask[nPos].color = Color.white;
			absMask[nPos].transform.localScale = Vector3.one;
			iconsMask[abi1] = absMask[nPos];
			
			nPos++;
		}
		
		if ( abi2 != -1 )
		{
			UnityUtility.Active( abs[nPos].gameObject );
			
			abs[nPos].spriteId = abs[nPos].GetSpriteIdByName( string.Format("mmi_nicon{0:D2}",abi2+1) );
			abs[nPos].color = Color.white;
			abs[nPos].transform.localScale = Vector3.one;
			icons[abi2] = abs[nPos];
			
			absMask[nPos].spriteId = absMask[nPos].GetSpriteIdByName( "mmi_nicon_light" );
			absMask[nPos].color = Color.white;
			absMask[nPos].transform.localScale = Vector3.one;
			iconsMask[abi2] = absMask[nPos];
			
			nPos++;
		}
		
		if ( abi3 != -1 )
		{
			UnityUtility.Active( abs[nPos].gameObject );
			
			abs[nPos].spriteId = abs[nPos].GetSpriteIdByName( string.Format("mmi_nicon{0:D2}",abi3+1) );
			abs[nPos].color = Color.white;
			abs[nPos].transform.localScale = Vector3.one;
			icons[abi3] = abs[nPos];
			
			absMask[nPos].spriteId = absMask[nPos].GetSpriteIdByName( "mmi_nicon_light" );
			absMask[nPos].color = Color.white;
			absMask[nPos].transform.localScale = Vector3.one;
			iconsMask[abi3] = absMask[nPos];
			
			nPos++;
		}
	}
	
	//------------------------------------------------
	// アビリティの色を設定する
	//------------------------------------------------
	public void SetColor( int abid, Color color )
	{
		// An unknown id or a hidden icon is silently ignored.
		tk2dSprite pTmp = UnityUtility.GetValue<int,tk2dSprite>( icons, abid, null );
		
		if ( pTmp != null && pTmp.gameObject.activeSelf == true )
		{
			pTmp.color = color;
		}
	}
	
	public void SetColorMask( int abid, Color color )
	{
		tk2dSprite pTmp = UnityUtility.GetValue<int,tk2dSprite>( iconsMask, abid, null );
		
		if ( pTmp != null && pTmp.gameObject.activeSelf == true )
		{
			pTmp.color = color;
		}
	}
	
	/// <summary>
	/// Scales the icon at once to 1 plus addScale; for example, 0.5 gives 1.5. From the next
	/// Update, updateEm drives emAddScale along its own curve from 1 down to 0, so addScale only
	/// sets this first frame's size.
	/// </summary>
	public void SetAddScale( int abid, Color strCol, Color endCol, float addScale, bool toOff = false, bool flash = false )
	{
		tk2dSprite icon = UnityUtility.GetValue<int,tk2dSprite>( icons, abid, null );
		tk2dSprite iconMask = UnityUtility.GetValue<int,tk2dSprite>( iconsMask, abid, null );
		
		if ( icon != null && icon.gameObject.activeSelf == true )
		{
			icon.transform.localScale = Vector3.one + Vector3.one*addScale;
			
			// toOff undoes an active pop and clears EmScale; on the next Update, updateEm's no-pop
			// branch returns the icon scale to 1.
			if ( toOff == true )
			{
				cAddInfo pInfo = getAddInfo( abid );
				
				if ( pInfo != null )
				{
					restoreEm( pInfo );
					pInfo.SetFlag( cAddInfo.eFLAG.EmScale, false );
				}
				
				addScale = 0f;
			}
			else
			{
				cAddInfo pInfo = getAddInfo( abid );
				
				if ( pInfo != null )
				{
					// An existing entry keeps its blink colours, rate and other flags, but Set
					// restarts its blink half timer.
					pInfo.Set( abid, icon.color, pInfo.strCol, pInfo.endCol, pInfo.flag | (uint)cAddInfo.eFLAG.EmScale, pInfo.blinkRate, addScale, flash );
				}
				else
				{
					pInfo = new cAddInfo();
					
					// New entries start with blinkRate 1; strCol and endCol only matter if
					// SetBlink later adds the Blink flag.
					pInfo.Set( abid, icon.color, strCol, endCol, (uint)cAddInfo.eFLAG.EmScale, 1f, addScale, flash );
					
					pAddInfoList.Add( pInfo );
				}
				
				// The mask is shown only for a flashing pop, and restoreEm or updateEm hides it
				// again when the pop ends.
				if ( flash == true )
				{
					UnityUtility.Active( iconMask.gameObject );
				}
			}
		}
	}
	
	/// <summary>
	/// Clears all flags, so Update stops animating this entry. The icon's colour is not changed, so
	/// it keeps its last blink colour.
	/// </summary>
	public void ResetAddInfo( int abid )
	{
		cAddInfo pInfo = getAddInfo( abid );
		
		if ( pInfo != null )
		{
			restoreEm( pInfo );
			pInfo.Reset();
		}
	}
	
	/// <summary>
	/// Does nothing unless a pop is running. It returns the icon and mask to z 0 and hides the
	/// mask, but leaves the icon scale for updateEm to reset.
	/// </summary>
	private void restoreEm( cAddInfo pInfo )
	{
		if ( pInfo.IsFlag( cAddInfo.eFLAG.EmScale ) != true )
		{
			return;
		}
		
		tk2dSprite icon = UnityUtility.GetValue<int,tk2dSprite>( icons, pInfo.abid, null );
		
		if ( icon != null )
		{
			Vector3 v = icon.transform.localPosition;
			
			icon.transform.localPosition = new Vector3( v.x, v.y, 0f );
		}
		
		if ( pInfo.flash == true )
		{
			tk2dSprite iconMask = UnityUtility.GetValue<int,tk2dSprite>( iconsMask, pInfo.abid, null );
			
			if ( iconMask != null )
			{
				iconMask.transform.localScale = Vector3.one;
				
				Vector3 v = iconMask.transform.localPosition;
				
				iconMask.transform.localPosition = new Vector3( v.x, v.y, 0f );
				
				UnityUtility.Deactive( iconMask.gameObject );
			}
		}
	}
	
	/// <summary>
	/// Only ids 23, 24 and 61 can blink; any other id returns without change.
	/// </summary>
	public void SetBlink( int abid, Color strCol, Color endCol, float blinkRate = 1f  )
	{
		tk2dSprite pTmp = UnityUtility.GetValue<int,tk2dSprite>( icons, abid, null );
		
		if ( pTmp == null )
		{
			return;
		}
		
		switch( abid )
		{
			case 23:
			case 24:
			case 61:
			{
				cAddInfo pInfo = getAddInfo( abid );
				
				if ( pInfo != null )
				{
					// Set zeroes emAnimTimer, so it is saved and put back to keep a running pop on
					// time.
					float emTimer = pInfo.emAnimTimer;
					pInfo.Set( abid, pTmp.color, strCol, endCol, pInfo.flag | (uint)cAddInfo.eFLAG.Blink, blinkRate, pInfo.emAddScale, pInfo.flash );
					pInfo.emAnimTimer = emTimer;
				}
				else
				{
					pInfo = new cAddInfo();
					
					// New blink entries start with no pop and no flash.
					pInfo.Set( abid, pTmp.color, strCol, endCol, (uint)cAddInfo.eFLAG.Blink, blinkRate );
					
					pAddInfoList.Add( pInfo );
				}
			}
			break;
			
		}
	}
	
	public void StopBlink( int abid )
	{
		ResetAddInfo( abid );
	}
	
	// Update is called once per frame
	public void Update ()
	{
		if ( isPause == true )
		{
			return;
		}
		
		// cAddInfo is a class, so changes made through pInfo land in the stored entry; the ref
		// only affects the local variable.
		for( int k = 0; k < pAddInfoList.Count; k++ )
		{
			cAddInfo pInfo = pAddInfoList[k];
			
			updateBlink( ref pInfo );
			
			updateEm( ref pInfo );
		}
	}
	
	private void updateBlink( ref cAddInfo pInfo )
	{
		if ( pInfo.IsFlag( cAddInfo.eFLAG.Blink ) != true )
		{
			return;
		}
		
		// Example with blinkRate 2 and a 0.1 s frame: animTimer gains 0.2 per frame, and the half
		// ends when it reaches 1. At that point fRate is forced to 1 and CmnOnOff flips, so a full
		// cycle from strCol to endCol and back takes 2 / blinkRate seconds.
		float fRate = 0f;
		
		if ( pInfo.IsFlag( cAddInfo.eFLAG.CmnOnOff ) != true )
		{
			if ( pInfo.animTimer < 1f )
			{
				fRate = pInfo.animTimer / 1f;
				
				pInfo.animTimer += Time.deltaTime*pInfo.blinkRate;;
			}
			else
			{
				pInfo.SetFlag( cAddInfo.eFLAG.CmnOnOff, true );
				
				pInfo.animTimer = 0f;
				
				fRate = 1f;
			}
			
			pInfo.nowCol = Color.Lerp( pInfo.strCol, pInfo.endCol, fRate );
		}
		else
		{
			if ( pInfo.animTimer < 1f )
			{
				fRate = pInfo.animTimer / 1f;
				
				pInfo.animTimer += Time.deltaTime*pInfo.blinkRate;;
			}
			else
			{
				pInfo.SetFlag( cAddInfo.eFLAG.CmnOnOff, false );
				
				pInfo.animTimer = 0f;
				
				fRate = 1f;
			}
			
			pInfo.nowCol = Color.Lerp( pInfo.endCol, pInfo.strCol, fRate );
		}
		
		// Goes through SetColor, so a hidden icon keeps its colour.
		SetColor( pInfo.abid, pInfo.nowCol );
	}
	
	void updateEm( ref cAddInfo pInfo )
	{
		// With no pop running, the icon scale is forced back to 1 every frame; this is what undoes
		// the size set by SetAddScale.
		if ( pInfo.IsFlag( cAddInfo.eFLAG.EmScale ) != true )
		{
			if ( pInfo != null )
			{
				tk2dSprite icon = UnityUtility.GetValue<int,tk2dSprite>( icons, pInfo.abid, null );
				
				if ( icon != null && icon.gameObject.activeSelf == true )
				{
					icon.transform.localScale = ( Vector3.one );
				}
			}

			return;
		}
		
		float fRate = 0f;
		
		// Every pop lasts 0.35 s no matter what scale was requested.
		float fAnimTime = 0.35f;
		
		bool bReseted = false;
		
		if ( pInfo.IsFlag(cAddInfo.eFLAG.EmScale) == true )
		{
			if ( pInfo.emAnimTimer < fAnimTime )
			{
				// emAddScale becomes 1 minus the elapsed fraction; at 0.175 s it is 0.5, giving
				// scale 1.5. The pop therefore starts at scale 2 and shrinks toward 1.
				fRate = pInfo.emAnimTimer / fAnimTime;
				
				pInfo.emAnimTimer += Time.deltaTime;
			}
			else
			{
				// When time is up, the flag is cleared and bReseted makes the block below restore
				// the icon in this same frame.
				pInfo.SetFlag( cAddInfo.eFLAG.EmScale, false );
				
				pInfo.emAnimTimer = 0f;
				
				fRate = 0f;
				
				bReseted = true;
			}
			
			pInfo.emAddScale = Mathf.Lerp( 1f, 0f, fRate );
		}
		
		if ( pInfo != null )
		{
			tk2dSprite icon = UnityUtility.GetValue<int,tk2dSprite>( icons, pInfo.abid, null );
			
			if ( icon != null && icon.gameObject.activeSelf == true )
			{
				float fScale = 1f + pInfo.emAddScale;
				
				icon.transform.localScale = new Vector3( fScale, fScale, fScale );
				
				Vector3 v = icon.transform.localPosition;
				
				// During the pop the icon moves to z -1 and the mask to -1.1, off the resting
				// depth of 0; both go back to 0 when the pop ends.
				icon.transform.localPosition = new Vector3( v.x, v.y, -1f );
				
				if ( pInfo.flash == true )
				{
					tk2dSprite iconMask = UnityUtility.GetValue<int,tk2dSprite>( iconsMask, pInfo.abid, null );
					
					iconMask.transform.localScale = new Vector3( fScale, fScale, fScale );
					
					v = iconMask.transform.localPosition;
					
					iconMask.transform.localPosition = new Vector3( v.x, v.y, -1.1f );
					
					// The mask alpha follows emAddScale, so the flash fades from 1 to 0 as the
					// icon shrinks.
					SetColorMask( pInfo.abid, new Color(1f,1f,1f,pInfo.emAddScale) );
				}
			}

			// Runs once, on the frame the pop ends, returning scale, depth and pop values to rest
			// and hiding the flash mask.
			if ( bReseted == true )
			{
				icon = UnityUtility.GetValue<int,tk2dSprite>( icons, pInfo.abid, null );
				
				icon.transform.localScale = Vector3.one;
				
				Vector3 v = icon.transform.localPosition;
				
				icon.transform.localPosition = new Vector3( v.x, v.y, 0f );
				
				pInfo.emAddScale = 0f;
				
				pInfo.emAnimTimer = 0f;
				
				if ( pInfo.flash == true )
				{
					tk2dSprite iconMask = UnityUtility.GetValue<int,tk2dSprite>( iconsMask, pInfo.abid, null );
					
					iconMask.transform.localScale = Vector3.one;
					
					v = iconMask.transform.localPosition;
					
					iconMask.transform.localPosition = new Vector3( v.x, v.y, 0f );
					
					UnityUtility.Deactive( iconMask.gameObject );
				}
			}
		}
	}
	
	/// <summary>
	/// Linear search that returns the first entry with this id, or null.
	/// </summary>
	private cAddInfo getAddInfo( int abid )
	{
		for( int k = 0; k < pAddInfoList.Count; k++ )
		{
			if ( pAddInfoList[k].abid == abid )
			{
				return pAddInfoList[k];
			}
		}
		
		return null;
	}
}
