/*
 * Fades a group of tk2d sprites and text meshes in or out over time by scaling their alpha. Awake
 * collects every sprite and text mesh under the serialized roots, and SetObject can add more
 * later. StartAppear and StartDisappear arm a timer, and LateUpdate advances it each frame,
 * passing a 0–1 factor to SetAlpha and firing the end callback once the time is reached. Sprite
 * alpha is multiplied by each sprite's own captured original alpha, while text alpha is set
 * directly to the factor. Starting either animation calls Init, which cancels the other one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlphaAnimationController : MonoBehaviour
{
	#region SerializeField

	[SerializeField]
	private GameObject[]			alphaAnimationRoots		= null;

	#endregion

	#region Enable / Disable

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		// Disabling discards any running fade and its end callback without invoking it, and the
		// objects keep whatever alpha they last received.
		Init();
	}

	/// <summary>
	/// Resets both appear and disappear state, so starting one animation always cancels the other.
	/// </summary>
	private void Init()
	{
		appearEnd		= null;
		isAppearAnimation	= false;
		appearAnimationTime	= 0.0f;
		appearAnimationTimer	= 0.0f;
		disappearEnd		= null;
		isDisappearAnimation	= false;
		disappearAnimationTime	= 0.0f;
		disappearAnimationTimer	= 0.0f;
	}

	#endregion

	#region Implementation

	/// <summary>
	/// Receives the factor given to every SetAlpha call, whether it comes from an animation frame
	/// or a direct call.
	/// </summary>
	public System.Action<float> OnUpdate { set { onUpdate = value; } }

	#endregion

	#region MonoBehaviour implementation

	private void Awake()
	{
		if( alphaAnimationRoots != null )
		{
			for( int i = 0 ; i < alphaAnimationRoots.Length ; i++ )
			{
				GameObject go = alphaAnimationRoots[i];

				SetObject( go );
			}
		}
	}

	public void SetObject(GameObject obj)
	{
		if( obj == null ) return;

		// Sprites 一覧取得
		var sprites = obj.GetComponentsInChildren<tk2dBaseSprite>( true );
		if( sprites != null )
		{
			for( int i = 0 ; i < sprites.Length ; i++ )
			{
				tk2dBaseSprite sprite = sprites[i];
				// Inactive children are included. Calling SetObject twice on the same root adds
				// the same sprites again.
				alphaAnimationSprites.Add(sprite);
			}
		}

		// TextMesh 一覧取得
		var texts = obj.GetComponentsInChildren<tk2dTextMesh>( true );
		if( texts != null )
		{
			for( int i = 0 ; i < texts.Length ; i++ )
			{
				tk2dTextMesh tm = texts[i];
				alphaAnimationTexts.Add(tm);
			}
		}
	}

	#endregion

	private void LateUpdate()
	{
		// At most one of these does anything in a frame, because each start call clears the other
		// animation's flag through Init.
		SpriteAppearProduction();

		SpriteDisappearProduction();
	}

	#region Appear

	private void SetAppear( float _time, System.Action _whenEnd )
	{
		Init();

		isAppearAnimation = true;
		appearAnimationTimer = 0.0f;
		appearAnimationTime = _time;
		appearEnd			= _whenEnd;
	}

	private void SpriteAppearProduction()
	{
		if( !isAppearAnimation )
		{
			return ;
		}

		appearAnimationTimer += Time.deltaTime;

		if( appearAnimationTimer < appearAnimationTime )
		{
			// For example, with a time of 0.1 and a timer of 0.05 the rate is 0.5. A time of zero
			// or less goes straight to the else branch, so alpha jumps to 1 on the first frame.
			float rate = appearAnimationTimer / appearAnimationTime;
			SetAlpha( rate );
		}
		else
		{
			SetAlpha( 1.0f );

			isAppearAnimation = false;
			appearAnimationTimer = 0.0f;

			if( appearEnd != null )
			{
				// The callback is copied and cleared before it is invoked, so a callback that
				// starts a new animation keeps its new end callback instead of having it cleared
				// afterwards.
				System.Action onEnd = appearEnd;

				appearEnd = null;

				onEnd();
			}
		}
	}

	#endregion

	#region Disappear

	private void SetDisappear( float _time, System.Action _whenEnd )
	{
		Init();

		isDisappearAnimation = true;
		disappearAnimationTimer = 0.0f;
		disappearAnimationTime = _time;
		disappearEnd		= _whenEnd;
	}

	private void SpriteDisappearProduction()
	{
		if( !isDisappearAnimation )
		{
			return ;
		}

		disappearAnimationTimer += Time.deltaTime;

		if( disappearAnimationTimer < disappearAnimationTime )
		{
			float rate = disappearAnimationTimer / disappearAnimationTime;

			// For example, a rate of 0.25 gives an alpha of 0.75.
			float alpha = 1.0f - rate;

			SetAlpha( alpha );
		}
		else
		{
			SetAlpha( 0.0f );

			isDisappearAnimation = false;
			disappearAnimationTimer = 0.0f;

			if( disappearEnd != null )
			{
				System.Action onEnd = disappearEnd;

				disappearEnd = null;

				onEnd();
			}
		}
	}

	#endregion

	#region User call function

	/// <summary>
	/// Default duration in seconds for the overloads that take no time.
	/// </summary>
	private static readonly float		SpriteAppearProductionTime		= 0.1f;
	private static readonly float		SpriteDisappearProductionTime	= 0.1f;


	public void StartAppear( float time, System.Action whenEnd )
	{
		// Sets everything transparent at once, rather than waiting for the next LateUpdate.
		SetAlpha( 0.0f );

		SetAppear( time, whenEnd );
	}

	public void StartAppear( System.Action whenEnd )
	{
		SetAlpha( 0.0f );

		SetAppear( SpriteAppearProductionTime, whenEnd );
	}

	public void StartDisappear( float time, System.Action whenEnd )
	{
		// When the object is inactive in the hierarchy, nothing is scheduled and whenEnd is not
		// called. The overload without a time does not make this check.
		if( this.gameObject.activeInHierarchy ){
			SetDisappear( time, whenEnd );
		}
	}

	public void StartDisappear( System.Action whenEnd )
	{
		SetDisappear( SpriteDisappearProductionTime, whenEnd );
	}

	public void SetAlpha( float alpha )
	{
		// Original alphas are captured lazily for sprites added since the last call, which keeps
		// this list index-aligned with alphaAnimationSprites. An inactive sprite gets -1 as a
		// marker, and the marker is replaced by the sprite's alpha the first time it is seen
		// active.
		if( alphaAnimationSprites.Count > alphaAnimationSpritesOriginal.Count )
		{
			for( int i = alphaAnimationSpritesOriginal.Count ; i < alphaAnimationSprites.Count ; i++ )
			{
				tk2dBaseSprite sprite = alphaAnimationSprites[i];
				float a = (sprite.gameObject.activeInHierarchy)? sprite.color.a : -1.0f;
				alphaAnimationSpritesOriginal.Add( a );
			}
		}

		for( int i = 0 ; i < alphaAnimationSprites.Count ; i++ )
		{
			tk2dBaseSprite sprite = alphaAnimationSprites[i];

			if( sprite.gameObject.activeInHierarchy )
			{
				Color col = sprite.color;

				float a = alphaAnimationSpritesOriginal[i];
				if( a < 0.0f )
				{
					a = col.a;
					alphaAnimationSpritesOriginal[i] = a;
				}

				// For example, an original alpha of 0.8 at a factor of 0.5 becomes 0.4.
				sprite.color = new Color( col.r , col.g , col.b , a * alpha );
			}
		}

		for( int i = 0 ; i < alphaAnimationTexts.Count ; i++ )
		{
			tk2dTextMesh text = alphaAnimationTexts[i];

			Color col = text.color;

			if( text.gameObject.activeInHierarchy )
			{
				// Text alpha is not scaled by any original value, so at a factor of 1 every active
				// text becomes fully opaque. Commit rebuilds the mesh with the new colour.
				text.color = new Color( col.r , col.g , col.b , alpha );
				text.Commit();
			}
		}

		if( onUpdate != null )
		{
			onUpdate( alpha );
		}
	}

	#endregion

	#region User call NOT function

	private bool						isAppearAnimation = false;

	private float						appearAnimationTime = 0.0f;

	private float						appearAnimationTimer = 0.0f;

	private List<tk2dBaseSprite>		alphaAnimationSprites = new List<tk2dBaseSprite>();
	/// <summary>
	/// Index-aligned with alphaAnimationSprites, where -1 means the alpha has not been captured
	/// yet.
	/// </summary>
	private List<float>                 alphaAnimationSpritesOriginal = new List<float>();
	private List<tk2dTextMesh>			alphaAnimationTexts = new List<tk2dTextMesh>();


	private bool						isDisappearAnimation = false;

	private float						disappearAnimationTime = 0.0f;

	private float						disappearAnimationTimer = 0.0f;

	#endregion

	private System.Action<float>		onUpdate	= null;

	private System.Action				appearEnd   = null;

	private System.Action				disappearEnd = null;
}
