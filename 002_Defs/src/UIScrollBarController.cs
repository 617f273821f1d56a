/*
 * Draws a vertical scroll indicator from two sliced sprites: barA is the track and spans the view
 * height, and barB is the thumb, sized to the visible share of the content. Awake must run before
 * Initialize, which sizes both bars and records the thumb's resting position and size. Move uses
 * that recorded position and size to slide the thumb, or shrink it when the offset runs past
 * either end of the track. The Disable setter and OnEnable keep a disabled bar inactive whatever
 * the sizes say. With isVflick false, neither Initialize nor Move changes any geometry.
 */
using UnityEngine;


public class UIScrollBarController : MonoBehaviour {
	
	static private string TAG = "UIScrollBarController";
	
	bool isVflick;
	
	public GameObject barAObject;
	public GameObject barBObject;
	
	tk2dSlicedSprite barA;
	tk2dSlicedSprite barB;
	
	Vector3 viewSize;
	float contentsLength;
	Vector3 defaultPosition = Vector3.zero;
	Vector2 defaultDimensions = Vector2.zero;
	
	bool disable;
	
	readonly float borderMax = 3f;
	
	void OnActive(bool enable = true)
	{
		if(enable == true){
			UnityUtility.Active(gameObject);
			Color colorA = barA.color;
			Color colorB = barB.color;
			
			barA.color = new Color(colorA.r,colorA.g,colorA.b,1f);
			barB.color = new Color(colorB.r,colorB.g,colorB.b,1f);
		} else {
			UnityUtility.Deactive(gameObject);
		}
	}
	public bool Disable
	{
		set {
			disable = value;
			OnActive(!disable);
		}
	}
	
	void Awake()
	{
		barA = barAObject.GetComponent<tk2dSlicedSprite>();
		barB = barBObject.GetComponent<tk2dSlicedSprite>();
	}
	
	void OnEnable()
	{
		if(disable == true){
			UnityUtility.Deactive(gameObject);
		} else {
			// Shows the bar only when the content is at least as tall as the view; before
			// Initialize both values are zero, so 0 <= 0 shows it.
			OnActive((viewSize.y <= contentsLength));
		}
	}
	
	public void Initialize(Vector3 viewSize, float contentsLength, bool isVflick)
	{
		this.isVflick = isVflick;
		this.viewSize = viewSize;
		
		this.contentsLength = contentsLength;
		
		if(this.isVflick == true){
			if(viewSize.y > contentsLength){
				OnActive(false);
			} else {
				
				OnActive(true);
				
				float contentsSizeY = 0;
				
				// Thumb height is the view's share of the content times the track height: view 400
				// and content 1000 give 0.4 * 400 = 160. It is floored at the sprite height times
				// the top-plus-bottom border fraction, so the sliced caps still fit.
				contentsSizeY = Mathf.Max( (viewSize.y / contentsLength) * viewSize.y , barB.GetCurrentSpriteDef().GetBounds().size.y * ( barB.borderTop + barB.borderBottom ));
				
				barA.dimensions = new Vector2(barA.dimensions.x , viewSize.y);
				barB.dimensions = new Vector2(barB.dimensions.x , contentsSizeY);
				
				// Puts the bar against the view's right edge: half the view width minus half the
				// bar width, with the bar centred vertically.
				gameObject.transform.localPosition = new Vector3(viewSize.x * 0.5f - barA.dimensions.x * 0.5f, 0f,0f);
				
				// y at half the view height is the top of the track, because the bar object itself
				// sits at y = 0.
				barBObject.transform.localPosition = new Vector3(barBObject.transform.localPosition.x, viewSize.y * 0.5f,barBObject.transform.localPosition.z);
				
				defaultPosition = barBObject.transform.localPosition;
				defaultDimensions = barB.dimensions;
				
				// With an upper anchor, later size changes grow or shrink the thumb downward from
				// its top edge.
				barB.anchor = tk2dBaseSprite.Anchor.UpperCenter;
			}
			
		}
		
		if(disable == true){
			UnityUtility.Deactive(gameObject);
		}
	}
	
	void Start()
	{
		SetSpriteBorder(barA);
		SetSpriteBorder(barB);
	}

	void SetSpriteBorder(tk2dSlicedSprite sprite){
		if(sprite == null){
			return;
		}
		
		tk2dSpriteDefinition def = sprite.GetCurrentSpriteDef();
		Vector3 itemSize = def.boundsData[1];
		
		// Converts the sprite bounds into texel counts, so that 3 texels of border can be
		// expressed as a fraction of the texture height.
		Vector3 texSize = new Vector3( ( itemSize.x / def.texelSize.x ) , (itemSize.y  / def.texelSize.y ), 1.0f );
		
		sprite.borderTop	 = borderMax / texSize.y;
		sprite.borderBottom   = borderMax / texSize.y;
		sprite.borderLeft	 = 0.0f / texSize.x;
		sprite.borderRight  	 = 0.0f / texSize.x;
	}
	
	
	void Update()
	{
		
	}
	
	public void Move(float moveLength)
	{
		// An inactive bar, whether hidden for short content or disabled, ignores scroll offsets.
		if(gameObject.activeSelf == false){
			return;
		}
		
		float moveLengthRStation = 0;
		
		if(this.isVflick == true){
			// Maps content scroll distance onto track distance: a move of 100 with content 1000
			// and view 400 gives 100 / 1000 * 400 = 40.
			moveLengthRStation = (moveLength / contentsLength ) * viewSize.y;
			
			if(moveLengthRStation > 0.0f){
				
				// A positive offset shrinks the thumb from below while its top stays pinned at the
				// resting position. The floor is borderMax * 2 = 6, so the thumb never gets
				// smaller than its two borders.
				float newSizeY = defaultDimensions.y - moveLengthRStation;
				
				if(newSizeY < borderMax * 2 ){
					newSizeY = borderMax * 2;
				}
				
				barB.anchor = tk2dBaseSprite.Anchor.UpperCenter;
				barB.dimensions = new Vector2( barB.dimensions.x , newSizeY  );
				barBObject.transform.localPosition = defaultPosition;
				
			} else if(moveLengthRStation < -(viewSize.y - defaultDimensions.y)){
				
				// The thumb would pass the bottom of the track, so the overshoot shrinks it
				// instead. With view 400, thumb 160 and offset -260, the limit is -240 and the new
				// height is 160 + (-260 + 240) = 140.
				float newSizeY = defaultDimensions.y + (moveLengthRStation + (viewSize.y - defaultDimensions.y));
				
				if(newSizeY < borderMax * 2 ){
					newSizeY = borderMax * 2;
				}
				
				barB.anchor = tk2dBaseSprite.Anchor.LowerCenter;
				barB.dimensions = new Vector2( barB.dimensions.x , newSizeY  );
				// A lower anchor placed one view height below the resting top pins the thumb's
				// bottom to the bottom of the track.
				barBObject.transform.localPosition = new Vector3(defaultPosition.x , defaultPosition.y - viewSize.y , defaultPosition.z);
			} else {
				
				// Within range the thumb keeps its full size and moves by the mapped offset; an
				// offset of -40 lowers it by 40.
				barB.anchor = tk2dBaseSprite.Anchor.UpperCenter;
				barB.dimensions = defaultDimensions;
				barBObject.transform.localPosition = new Vector3(defaultPosition.x , defaultPosition.y + moveLengthRStation , defaultPosition.z);
			}
			
		} else {
			
		}
	}

}
