/*
 * Tints the first tk2d sprite on this object or its children by blending its RGB from one colour
 * to another over time, keeping the sprite's alpha. StartChange runs the blend as a coroutine that
 * calls SetColor each frame. RevertColor restores the colour captured in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorAnimationController : MonoBehaviour
{
	private tk2dBaseSprite		sprite		= null;

	private System.Action<Color>		onUpdate	= null;

	private Color		originalColor = Color.white;

	#region Implementation

	public System.Action<Color> OnUpdate { set { onUpdate = value; } }

	#endregion

	#region MonoBehaviour implementation

	private void Awake()
	{
		sprite = gameObject.GetComponentInChildren<tk2dBaseSprite>();

		if( sprite != null ){
			// Captured once. RevertColor restores this colour, alpha included.
			originalColor = sprite.color;
		}
	}

	#endregion

	#region User call function

	public void StartChange( Color startColor , Color endColor , float time , System.Action whenEnd )
	{
		// Coroutines cannot start on an inactive object, so in that case nothing runs and whenEnd
		// is never called.
		if (this.gameObject.activeInHierarchy) {
			StartCoroutine( Production( startColor , endColor , time , whenEnd ) );
		}
	}

	public void SetColor( Color col )
	{
		// Only RGB is replaced, so the sprite keeps its current alpha.
		Color c = sprite.color;
		c.r = col.r;
		c.g = col.g;
		c.b = col.b;
		sprite.color = c;

		if (onUpdate != null)
		{
			// The listener gets the blended colour, whose alpha is 1 when it comes from
			// Production.
			onUpdate(col);
		}
	}

	public void RevertColor()
	{
		sprite.color = originalColor;
	}

	#endregion

	#region User call NOT function

	private IEnumerator Production( Color startColor , Color endColor , float productionTime , System.Action whenEnd )
	{
		float time = 0.0f;

		while( time < productionTime )
		{
			// For example, with a production time of 1 and a time of 0.25, the colour is 75% start
			// and 25% end.
			float val = time / productionTime;
			float val2 = 1.0f - val;

			Color color = new Color( startColor.r * val2 + endColor.r * val,
									 startColor.g * val2 + endColor.g * val,
									 startColor.b * val2 + endColor.b * val );

			SetColor( color );

			yield return null ;

			time += Time.deltaTime;
		}

		// The blend always finishes exactly on endColor. A time of zero or less skips the loop.
		SetColor( endColor );

		if( whenEnd != null ) whenEnd();
	}

	#endregion
}
