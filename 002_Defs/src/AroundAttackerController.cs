/*
 * Shows or hides a ring of eight spikes from a bit mask and tints them all with one color. Work on
 * the spikes needs at least eight to be assigned.
 */
using UnityEngine;

public class AroundAttackerController : MonoBehaviour
{
	public GameObject[] spikes;

	void Start()
	{
	}

	void Update()
	{
	}

	public void Build( int areaBits ) {
		// The object stays on if any of the low eight bits is set, and spike i then follows bit
		// i+1, so 0x06 shows spikes 0 and 1 only.
		if( (areaBits & 0xff) > 0 )
		{
			UnityUtility.Active( base.gameObject );
		}
		else
		{
			UnityUtility.Deactive( base.gameObject );
			return;
		}

		if( spikes != null && spikes.Length >= 8 )
		{
			for ( int i = 0; i < 8; i++ ) {
				if( ( areaBits & ( 1 << ( 1 + i ) ) ) > 0 ) {
					UnityUtility.Active( spikes[ i ] );
				}
				else
				{
					UnityUtility.Deactive( spikes[ i ] );
				}
			}
		}
	}

	public void SetColor( Color col ) {
		if( spikes != null && spikes.Length >= 8 ) {
			tk2dCustomSprite back = base.GetComponent< tk2dCustomSprite >();
			if( back != null ) {
				back.color = col;

				for( int i = 0; i < 8; i++ ) {
					tk2dCustomSprite sprite = spikes[ i ].GetComponent< tk2dCustomSprite >();
					if( sprite != null ) {
						sprite.color = col;
					}
				}
			}
		}
	}
}
