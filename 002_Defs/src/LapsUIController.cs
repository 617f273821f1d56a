/*
 * Builds a right-aligned laps badge on Start. Starting from the laps label's X, it walks leftward,
 * subtracting the width of the label text, then the count text, then the icon, and places each
 * piece as it goes. Finally it widens the base sprite to cover the walked distance plus 12 units.
 * A laps value of 0 hides the badge.
 */
using System;
using UnityEngine;

public class LapsUIController : MonoBehaviour {
	[SerializeField] private tk2dSlicedSprite baseSprite;
	[SerializeField] private tk2dSprite lapsSprite;
	[SerializeField] private tk2dTextMesh lapsLabel;
	[SerializeField] private tk2dTextMesh countLabel;

	const float lapSpriteWidth = 52.0f;

	private void Start() {
		var laps = MpUtility.GetUserLaps();
		if( laps == 0 )	// LAPS1は非表示
		{
			gameObject.SetActive( false );
			return;
		}

		float startPos = lapsLabel.transform.localPosition.x;

		//文字幅
		UnityUtility.SetText( lapsLabel, StringUtility.Menu.Coop.Laps );
		float labelWidth = lapsLabel.GetCustomMeshDimensionsForString( lapsLabel.text ).x;
		startPos -= labelWidth;

		//周回数
		Vector3 pos = countLabel.transform.localPosition;
		pos.x = startPos;
		countLabel.transform.localPosition = pos;
		// The count shown is laps + 1, capped at Defs.Coop.LapsNumMax, so a laps value of 2
		// displays as 3.
		UnityUtility.SetText( countLabel, UnityUtility.NumString( Math.Min( laps + 1, Defs.Coop.LapsNumMax ) ) );
		float countLabelWidth = countLabel.GetCustomMeshDimensionsForString( countLabel.text ).x;
		startPos -= countLabelWidth;

		//レベルアイコン
		lapsSprite.SetSprite( SpriteNameHelper.Coop.GetLapsIconLarge( laps ) );
		pos = lapsSprite.transform.localPosition;
		// The icon is centred half its 52-unit width left of the current edge. Example: with
		// startPos at -100 the icon sits at -126, and startPos becomes -152.
		pos.x = startPos - lapSpriteWidth / 2.0f;
		lapsSprite.transform.localPosition = pos;
		startPos -= lapSpriteWidth;

		//拡張
		Vector2 dimensions = baseSprite.dimensions;
		// Abs treats the walked distance as positive, and the width is that distance plus a
		// 12-unit margin.
		dimensions.x = Mathf.Abs( startPos ) + 12.0f;
		baseSprite.dimensions = dimensions;
	}
}
