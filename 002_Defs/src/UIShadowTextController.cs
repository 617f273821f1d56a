/*
 * Keeps a tk2d text mesh and an optional shadow mesh in step: text, scale, anchor and alpha set
 * here go to both, and the shadow is updated only while its object is active. Awake caches both
 * meshes and their editor-set scales, which serve as bases that Scale multiplies. A text change
 * resets the scale to one and, if maxLineCount is set, shrinks the text until it fits. The shadow
 * copy has ^NN style codes removed when inline styling is on.
 */
using UnityEngine;

using System.Text.RegularExpressions;
[ExecuteInEditMode]
public class UIShadowTextController : MonoBehaviour
{
	/// <summary>
	/// Zero turns off the line-fit shrink in SetText.
	/// </summary>
	public int maxLineCount = 0;
	public GameObject textObject;
	tk2dTextMesh textMesh;
	public GameObject shadowObject;
	tk2dTextMesh shadowMesh;
	
	[SerializeField]
	string text = string.Empty;
	[SerializeField]
	bool inlineStyle = false;
	[SerializeField]
	Color _color = Color.white;
	
	// 編集画面からの設定値を保持しておく
	Vector3 textDefScale = Vector3.one;
	Vector3 shadowDefScale = Vector3.one;

	// 計算上のScale
	Vector3 scale = Vector3.one;

	/// <summary>
	/// Null is stored as empty, so the getter never returns null.
	/// </summary>
	public string Text
	{
		get { return this.text; }
		set
		{
			string cnv = value;
			if( cnv == null ) cnv = string.Empty;
			SetText( cnv );
		}
	}

	public Color color
	{
		get { return this._color; }
		set { SetColor( value ); }
	}

	public bool InlineStyle
	{
		get { return this.inlineStyle; }
		set
		{
			this.inlineStyle = value;
			if( this.textMesh != null )
			{
				this.textMesh.inlineStyling = value;
				this.textMesh.Commit();
			}
			if( this.shadowMesh != null && this.shadowObject.activeSelf )
			{
				this.shadowMesh.inlineStyling = value;
				this.shadowMesh.Commit();
			}
		}
	}

	void Awake()
	{
		if( this.textMesh == null && textObject != null )
		{
			this.textMesh = textObject.GetComponent<tk2dTextMesh>();
			this.textDefScale = this.textMesh.scale;
		}

		if( this.shadowMesh == null && shadowObject != null )
		{
			this.shadowMesh = shadowObject.GetComponent<tk2dTextMesh>();
			this.shadowDefScale = this.shadowMesh.scale;
		}
	}

	public Vector3 Scale
	{
		get
		{
			return this.scale;
		}
		set
		{
			// An equal value returns early and skips the Commit calls.
			if( value == this.scale ) return;
			this.scale = value;
			SetScale();
		}
	}

	public TextAnchor Anchor
	{
		get
		{
			if( this.textMesh == null ) return TextAnchor.UpperLeft;
			return this.textMesh.anchor;
		}
		set
		{
			if( this.textMesh != null ) this.textMesh.anchor = value;
			if( this.shadowMesh != null ) this.shadowMesh.anchor = value;
		}
	}
	/// <summary>
	/// Replaces the base scales rather than the multiplier, so later Scale changes multiply this
	/// value; the current multiplier is not applied here.
	/// </summary>
	public void SetScaleForce(Vector3 scale_)
	{
		this.textDefScale = scale_;
		this.shadowDefScale = scale_;
		if (this.textMesh != null)
		{
			textMesh.scale = scale_;
			textMesh.Commit();
		}
		if (this.shadowMesh != null && this.shadowObject.activeSelf)
		{
			shadowMesh.scale = scale_;
			shadowMesh.Commit();
		}
	}
	/// <summary>
	/// Each mesh gets its own base times the multiplier: base (2,2,1) with scale (0.9,0.9,1) gives
	/// (1.8,1.8,1).
	/// </summary>
	void SetScale()
	{
		if( this.textMesh != null )
		{
			this.textMesh.scale = new Vector3( textDefScale.x * scale.x , textDefScale.y * scale.y , textDefScale.z * scale.z );
			this.textMesh.Commit();
		}
		if( this.shadowMesh != null && this.shadowObject.activeSelf )
		{
			this.shadowMesh.scale = new Vector3( shadowDefScale.x * scale.x , shadowDefScale.y * scale.y , shadowDefScale.z * scale.z );
			this.shadowMesh.Commit();
		}
	}

	void SetText( string text )
	{
		if( this.text == text ) return;
		this.text = text;

		SetText();
	}

	void SetText()
	{
		bool isUpdated = false;
		if( this.textMesh != null && this.textMesh.text != this.text )
		{
			// Alpha is forced to 1 for the Commit and the saved colours are written back
			// afterwards, so a faded mesh still builds the new text.
			Color col = this.textMesh.color;
			Color col2 = this.textMesh.color2;
			this.textMesh.color = new Color( col.r , col.g , col.b , 1.0f );
			this.textMesh.color2 = new Color( col2.r , col2.g , col2.b , 1.0f );
			this.textMesh.text = this.text;
			this.textMesh.Commit();
			isUpdated = true;
			this.textMesh.color = new Color( col.r , col.g , col.b , col.a );
			this.textMesh.color2 = new Color( col2.r , col2.g , col2.b , col2.a );
		}
		if( this.shadowMesh != null && this.shadowObject.activeSelf )
		{
			var text = GetRegexText( this.text );
			if( this.shadowMesh.text != text )
			{
				Color col = this.shadowMesh.color;
				Color col2 = this.shadowMesh.color2;
				this.shadowMesh.color = new Color( col.r , col.g , col.b , 1.0f );
				this.shadowMesh.color2 = new Color( col2.r , col2.g , col2.b , 1.0f );
				this.shadowMesh.text = text;
				this.shadowMesh.Commit();
				this.shadowMesh.color = new Color( col.r , col.g , col.b , col.a );
				this.shadowMesh.color2 = new Color( col2.r , col2.g , col2.b , col2.a );
			}
		}
		// Only a changed main text triggers a refit; a shadow-only change leaves the scale alone.
		if( this.textMesh != null && isUpdated )
		{
			this.scale = Vector3.one;
			SetScale();
			// The fit runs only when BaseLineCount is within maxLineCount.
			if( this.maxLineCount > 0 && this.textMesh.BaseLineCount <= maxLineCount )
			{
				// Each pass takes 0.01 off x and y and recommits: with maxLineCount 2 and three
				// lines, the scale goes 0.99, 0.98 and so on until lineCount is 2 or less.
				while( this.textMesh.lineCount > maxLineCount )
				{
					Vector3 vec3 = this.scale;
					this.scale = new Vector3( vec3.x - 0.01f , vec3.y - 0.01f , vec3.z );
					SetScale();
				}
			}
		}
	}

	string GetRegexText( string str )
	{
		string out_ = str;
		if( this.inlineStyle )
		{
			// Removes every ^ followed by two digits, so "^14abc" becomes "abc".
			Regex reg = new Regex( "\\^[0-9][0-9]" );
			out_ = reg.Replace( str , string.Empty );
		}
		return out_;
	}

	/// <summary>
	/// Only the main mesh takes this color; the shadow keeps its own.
	/// </summary>
	void SetColor( Color col )
	{
		if( _color == col ) return;
		this._color = col;
		if( this.textMesh != null && this.textMesh.color != col )
		{
			this.textMesh.color = col;
			this.textMesh.Commit();
			this.textMesh.ForceBuild();
		}
	}

	/// <summary>
	/// Unlike SetColor, alpha goes to both meshes.
	/// </summary>
	public void SetAlpha( float alpha )
	{
		if( this.textMesh != null )
		{
			Color col = this.textMesh.color;
			this.textMesh.color = new Color( col.r , col.g , col.b , alpha );
			this.textMesh.Commit();
		}
		if( this.shadowMesh != null && this.shadowObject.activeSelf )
		{
			Color col = this.shadowMesh.color;
			this.shadowMesh.color = new Color( col.r , col.g , col.b , alpha );
			this.shadowMesh.Commit();
		}
	}

	public void SetGradient( int x , int y )
	{
		this.textMesh.textureGradientX = x;
		this.textMesh.textureGradientY = y;
		this.textMesh.Commit();
		this.textMesh.ForceBuild();
	}

	public void SetGradient( int idx )
	{
		// The index maps to an 8-column grid: 10 gives x 2, y 1.
		SetGradient( idx % 8 , idx / 8 );
	}

	public void OnShadow()
	{
		// Text and scale updates are skipped while the shadow is inactive, so activation syncs
		// both again.
		if( !this.shadowObject.activeSelf )
		{
			this.shadowObject.SetActive( true );
			SetText();
			SetScale();
		}
	}

	public void OffShadow()
	{
		if( this.shadowObject.activeSelf ) this.shadowObject.SetActive( false );
	}

	public Vector2 GetMeshDimensions
	{
		get
		{
			if( this.textMesh != null )
			{
				// Measured from the style-stripped text, so ^NN codes add no size.
				return this.textMesh.GetEstimatedMeshBoundsForString( GetRegexText( this.Text ) ).size;
			}
			else
			{
				return Vector2.zero;
			}
		}
	}

	public void SetAnchor( TextAnchor anchor )
	{
		if( this.textMesh != null )
		{
			this.textMesh.anchor = anchor;
			this.textMesh.Commit();
		}
		if( this.shadowMesh != null && this.shadowObject.activeSelf )
		{
			this.shadowMesh.anchor = anchor;
			this.shadowMesh.Commit();
		}
	}
}
