/*
 * Colors a map flag for one member id. Setup stores the id and calls Refresh, which asks MpManager
 * for that member's flag colors, falling back to fixed invalid colors, then tints the name label,
 * the body sprite and the pole's custom sprite. Refresh can be called again later for the same id.
 */
using UnityEngine;

public class MapFlagController : MonoBehaviour {
	[SerializeField] private tk2dTextMesh label;
	[SerializeField] private tk2dSprite bodySprite;

	tk2dCustomSprite poleSprite;

	int uid;

	private void Awake() {
		poleSprite = gameObject.GetComponent<tk2dCustomSprite>();
	}

	public void Setup( int uid_ ) {
		uid = uid_;
		Refresh();
	}

	public void Refresh() {
		var colorModel = MpManager.Instance.GetFlagColorModel( uid );
		Color colorHead, colorBottom;
		if( colorModel.IsValid ) {
			colorHead = colorModel.headColorTop;
			colorBottom = colorModel.bodyColorBottom;
		} else {
			colorHead = Defs.Colors.Menu.CoopAvatarInvalidHead;
			colorBottom = Defs.Colors.Menu.CoopAvatarInvalidBody;	
		}
		
		var name = MpUtility.GetMemberName( uid, string.Empty );

		label.color = colorHead;
		UnityUtility.SetText( label, name );
		bodySprite.color = colorBottom;

		// Vertices 0 and 1 take the bottom color and 2 and 3 the head color, giving the pole a
		// gradient. Commit pushes the vertex colors to the sprite.
		poleSprite.quadVertexColors[ 0 ] = poleSprite.quadVertexColors[ 1 ] = colorBottom;
		poleSprite.quadVertexColors[ 2 ] = poleSprite.quadVertexColors[ 3 ] = colorHead;
		poleSprite.Commit();
	}
}
