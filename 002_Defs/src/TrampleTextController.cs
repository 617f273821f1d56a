/*
 * Plays a short trample effect. Play turns the anchor to the given angle, picks a sprite by level
 * and starts a 0.225 s run in Update that slides the sprite from -36 to 36 while flattening and
 * widening it; GameFactory then destroys the object. Play reads tranmleSprite, which Build fills
 * from the sprite object.
 */
using UnityEngine;

public class TrampleTextController : GameTextController {

	private static string TAG = "TrampleTextController";


	private bool isPlaying = false;

	public GameObject Anchor;
	public GameObject tranmleSpriteObj;
	
	public tk2dSprite tranmleSprite;

	private int lv;

	private float animationTimer = 0;

	private float moveLen = 72.0f;

	private readonly float animationTime = 0.225f;

	public override void Build(int prm){
		tranmleSpriteObj.transform.localPosition = new Vector3(-moveLen*0.5f,0,0);
		tranmleSprite = tranmleSpriteObj.GetComponent<tk2dSprite>();
	}

	public void Awake(){
		
	}

	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		if(!isPlaying) return;

		animationTimer += Time.deltaTime;
		if(animationTimer < animationTime){

			// Sine easing over a quarter turn: fast at first, slowing toward the end.
			float elapsedPercentage = Mathf.Sin(90 * animationTimer/animationTime * Mathf.Deg2Rad);
			float pos = Mathf.Lerp(-moveLen*0.5f,moveLen*0.5f,elapsedPercentage);
			tranmleSpriteObj.transform.localPosition = new Vector3(pos,0,0);
			// Level 1 starts taller, 1.85 against 1.2; every level shrinks to 0.25 high while
			// widening from 1 to 1.75.
			float cY = Mathf.Lerp((this.lv == 1 ) ? 1.85f:1.2f,0.25f,elapsedPercentage);
			float cX = Mathf.Lerp(1f,1.75f,elapsedPercentage);
			tranmleSpriteObj.transform.localScale = new Vector3(cX,cY,1);

		}else{
			animationTimer = 0;

			isPlaying = false;
			GameFactory.Instance.DestroyGameText(this.gameObject);
		}

	}

	public void Play(float angle,int lv){
		this.lv = lv;
		this.Anchor.transform.localRotation = Quaternion.Euler(new Vector3(0,0,angle));
		tranmleSpriteObj.transform.localScale = Vector3.one;
		tranmleSpriteObj.transform.localPosition = new Vector3(-moveLen*0.5f,0,0);

		// Levels 3 and 2 have their own sprites; any other level uses the base one.
		this.tranmleSprite.spriteId = tranmleSprite.GetSpriteIdByName(lv == 3 ? "trample03"
			: lv == 2 ? "trample02"
			: "trample");

		animationTimer = 0;
		isPlaying = true;
	}


}
