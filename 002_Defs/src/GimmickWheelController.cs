/*
 * Drives one wheel projectile of a stage gimmick aimed at a field cell. Setup picks the sprite,
 * the entry angle and a randomised target and emit point, then schedules StartAnimation after the
 * given delay. From then on Update calls whichever step method is stored in a, moving from
 * ShootAnimation to ToDestroyFade, which ends by calling the finish callback and destroying the
 * object. On arrival the cell's flags decide between a hit, with the action callback, smoke and
 * hit sound, and a nullified hit for the target unit's side, which shows a barrier or boss effect
 * and, for shot 0, lowers the unit's skill turn after a delay. cWheelAnim and cBoundWheel hold a
 * separate arc-and-bounce motion started by StartBoundAnimation.
 */
using UnityEngine;

/// <summary>車輪ギミック.</summary>
public class GimmickWheelController : GimmickBehaviour
{
	/// <summary>
	/// Current per-frame step; null makes Update do nothing, and each phase ends by storing the
	/// next step here.
	/// </summary>
	private System.Action a;
	/// <summary>本体.</summary>
	public GameObject objWheel;
	/// <summary>'s32' : エフェクト.</summary>
	public GameObject objEfc;
	/// <summary>本体.</summary>
	private tk2dSprite	spWheel;
	private cBoundWheel	boundWheel;
	/// <summary>着弾にかかる時間.</summary>
	private float	shootTime;
	/// <summary>アニメーション中かどうか.</summary>
	private bool	isAnimation;
	/// <summary>アニメーション用カウンタ.</summary>
	private float	animationTimer;
	/// <summary>余韻時間カウンタ.</summary>
	private float	afterglowTimer;
	/// <summary>余韻時間.</summary>
	private float	afterglowTime;
	/// <summary>パラメータ一式.</summary>
	private GimmickPartsInfo data;
	private UnitController pTgtUnit;
	/// <summary>着弾SE.</summary>
	public AudioClip sndGuardWheel;
	/// <summary>飛行SE.</summary>
	public AudioClip sndFlyingWheel;
	/// <summary>ヒットSE.</summary>
	public AudioClip sndHitWheel;
	// スキルターンアップ待機中.
	private bool bSkillBoostWait;

	// 着弾状態.
	private GimmickAreaInfo pGmkAreaInfo;

	// 着弾角度.
	private int wheelAngle;
	// 車輪番号.
	private int wheelNo;
	// 着弾角度テーブルNo.
	private int tblNo;

	// 着弾位置.
	private Vector3 emitPos = new Vector3();
	private Vector3 targetPos = new Vector3();
	private Vector3 tgtOffsetPos = new Vector3();

	private float movPlusMinus = 1;

	/// <summary>
	/// The emit point lies this far from the target along the entry angle.
	/// </summary>
	private static readonly float DistEmit = 1250;		// この距離だけずらした位置から着弾する.
	private static readonly float HideAnimTime = 0.02f;	// 消えアニメーションにかかる時間.
	private static readonly float ArrowZ = -17f;
	private static readonly float BossEfcWait = 0.5f;	// ボスマスの効果実体化時間.

	private static readonly string[] sprNameWheel = new string[]
	{
		"co013_wheel01",
		"co013_wheel02",
		"co013_wheel03",
	};
	private static readonly string[] sprNameMeteo = new string[]
	{
		"meteo01",
		"meteo02",
		"meteo03",
	};
	private static readonly float[] scaleWheel = new float[]
	{
		0.8f,
		0.8f,
		0.8f,
	};
	private static readonly float[] efcOffsetX = new float[]
	{
		-25.5f,
		-43.7f,
		-35f,
	};
	private static readonly float[] tgtOffsetX = new float[]
	{
		0,
		30,
		30,
	};
	/// <summary>着弾角度テーブル.</summary>
	private static readonly int[,] wheelTbl = new int[3,6]
	{
		{ 0,1,2,0,1,2 },
		{ 1,2,0,1,2,0 },
		{ 2,0,1,2,0,1 },
	};

	/// <summary>車輪弾の移動アニメーションから角度で弾かれてくプログラムアニメーション.</summary>
	private class cWheelAnim
	{
		/// <summary>
		/// Launch angle in degrees, per-step gravity and time step; Set overwrites ang and dt,
		/// making dt 0.03 times the speed.
		/// </summary>
		private float ang = 45f;
		private float g = -9.8f;
		private float dt = 0.05f;
		private float spd = 1;
		private float rotSpd = 1;
		//----------------------
		private Vector3 vInit = Vector3.zero;
		private Vector3	vPos = Vector3.zero;
		private Vector3 vTgt = Vector3.zero;
		private Vector3	vMov = Vector3.zero;
		private Vector3	vOut = Vector3.zero;
		private float rot;
		private float rotBase;
		private bool	isOut;
		//----------------------
		private float alpha = 1;
		//----------------------
		private bool	isExe;
		//----------------------
		public float Alpha
		{
			get{ return alpha; }
		}
		public bool IsExe
		{
			get{ return isExe; }
		}
		//----------------------
		private GameObject	flgObj;
		//----------------------
		public void Set( GameObject _obj , Vector3 _tgtPos , float _angle , float _speed = 1 , float _rotSpeed = 0 )
		{
			flgObj = _obj;
			vInit = new Vector3( flgObj.transform.localPosition.x , flgObj.transform.localPosition.y , flgObj.transform.localPosition.z );
			vPos = new Vector3( vInit.x , vInit.y , vInit.z );
			vTgt = new Vector3( _tgtPos.x , _tgtPos.y , _tgtPos.z );
			ang = _angle;
			spd = _speed;
			isExe = true;
			rotSpd = _rotSpeed;
			rotBase = 30;
			isOut = false;
			vOut = Vector3.zero;

			// rotBase is -30 when the angle's cosine is zero or positive and +30 otherwise; scaled
			// by rotSpd, it is added to rot each step.
			if( Mathf.Cos( _angle * Mathf.Deg2Rad ) >= 0 )
			{
				rotBase *= -1;
			}
			
			dt = 0.03f * _speed;
			// 角度と到達点から移動量を計算.
			float	xW = vTgt.x - vPos.x;
			float	yW = vTgt.y - vPos.y;
			// b is the number of steps the arc needs: stepping x by xW / n, and y by a velocity
			// tilted by ang that gains g * dt per step, gives n squared = 2 * yW / (g * dt) - 2 *
			// xW * tan(ang) / (g * dt). Abs keeps the root defined when that value is negative.
			float	b = -(2 * xW * Mathf.Sin(ang * Mathf.Deg2Rad)) / (Mathf.Cos(ang * Mathf.Deg2Rad) * g * dt) + 2 * yW / (g * dt);
			b = Mathf.Sqrt( Mathf.Abs(b) );
			// vMov.y = vMov.x * tan(ang), so the starting direction follows the angle; at 45
			// degrees both components are equal.
			vMov.x = xW / b;
			vMov.y = vMov.x / Mathf.Cos(ang * Mathf.Deg2Rad) * Mathf.Sin(ang * Mathf.Deg2Rad);
		}
		//----------------------
		public void Update()
		{
			if( isExe )
			{
				// 移動.
				vMov.y += g * dt;
				vPos.x += vMov.x;
				vPos.y += vMov.y;
				rot += (rotBase*rotSpd);

				float	sX = Mathf.Abs( vPos.x - vInit.x );
				float	tX = Mathf.Abs( vTgt.x - vInit.x );
				// Alpha falls by 0.2 per step, and the motion also stops on a step where it equals
				// 0.
				if( alpha != 0 )
				{
					alpha -= 0.2f;
				}
				// Finishes once the horizontal distance from the start exceeds the distance to the
				// target; on that step the object is not moved and stays at its last drawn
				// position.
				if( sX > tX )				// 到達位置を超えていたら.
				{
					// おわり.
					isExe = false;
				}
				else						// 到達していないなら.
				{
					flgObj.transform.localPosition = new Vector3( vPos.x , vPos.y, vPos.z );
					// The first position outside the field's x range is recorded, and the motion
					// stops once it is more than 100 units horizontally past it.
					if( !isInAreaX(vPos.x) && !isOut )
					{
						vOut.Set( vPos.x , vPos.y , vPos.z );
						isOut = true;
					}
					if( isOut )	// 画面外にでていたら.
					{
						float	sX2 = Mathf.Abs( vPos.x - vOut.x );
						if( sX2 > 100 )
						{
							isExe = false;
						}
					}

					if( alpha == 0 )
					{
						isExe = false;
					}
				}
			}
		}

		private bool isInAreaX( float posX )
		{
			// Half-width of the field; with an odd F_ROW the middle column adds half a cell. With,
			// say, F_ROW 5, F_SIZE 100 and F_OFFSET 10 it is 110 * 2 + 50 = 270, so x counts as
			// inside between -258 and 258 after the 12-unit margin.
			float	rgX1 = (GamePlayManager.F_ROW % 2 > 0) ? (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * (GamePlayManager.F_ROW / 2) + (GamePlayManager.F_SIZE / 2) : (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * (GamePlayManager.F_ROW / 2);
			float	wk = 12f;
			if( (posX > (rgX1-wk)) || (posX < (-rgX1+wk)) )	// 右外か左外.
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>車輪弾の移動アニメーション.</summary>
	private class cBoundWheel
	{
		private GameObject wheelObj;
		private tk2dSprite wheelSpr;
		private eFLOW eFlow;
		private cWheelAnim	cWheel = new cWheelAnim();

		private Vector3 target = Vector3.zero;
		private float angle = 60;
		private float speed = 1;
		private int boundNum = 1;
		/// <summary>
		/// With boundNum starting at 1 and BOUND_MAX 2, Init runs one arc and the next Init moves
		/// to End.
		/// </summary>
		private int BOUND_MAX = 2;
		private float movLenX = 10f;
		private float movLenY;
		private Vector3 vMov = Vector3.zero;
		private float friction = 0.8f;
		private float rotSpd = 1;

		//----------------------
		public bool IsEnd
		{
			get
			{
				if( eFlow == eFLOW.End )
				{
					return true;
				}
				return false;
			}
		}
		//----------------------
		private void Awake()
		{

		}
		//----------------------
		private void Start()
		{

		}
		//----------------------
		public void Init( GameObject _wheelObj, tk2dSprite _wheelSpr , float _angle )
		{
			wheelObj = _wheelObj;
			wheelSpr = _wheelSpr;
			angle = _angle;
			boundNum = 1;
			speed = 2;
			rotSpd = 1;
			eFlow = eFLOW.Init;
		}
		//----------------------
		public void Update()
		{
			switch( eFlow )
			{
			case eFLOW.Wait:
				break;
			case eFLOW.Init:
				if( boundNum < BOUND_MAX )
				{
					float	t_xmov = 0f;
					float	t_ymov = 0f;
					// The first arc spans 600 to 640 units divided by 0.8, i.e. 750 to 800,
					// flipped to the left when the angle's cosine is negative; the vertical change
					// is between -20 and 10 units, also divided by 0.8.
					movLenX = UnityEngine.Random.Range(600f, 640);
					t_xmov = movLenX / (boundNum*0.8f);

					if( Mathf.Cos(angle*Mathf.Deg2Rad) < 0 )
					{
						t_xmov *= -1;
					}
					movLenY = UnityEngine.Random.Range(10f, -20f);
					t_ymov = movLenY / (boundNum*0.8f);
					target = new Vector3( wheelObj.transform.localPosition.x + t_xmov , 
					                         wheelObj.transform.localPosition.y + t_ymov ,
					                         wheelObj.transform.localPosition.z ); 
					// vMov is only read by the Slide state.
					vMov = new Vector3( t_xmov , t_ymov , wheelObj.transform.localPosition.z ); 
					vMov.Normalize();
					cWheel.Set( wheelObj , target , angle , speed , rotSpd );
					// A following arc would turn at half the previous rotation speed.
					rotSpd *= 0.5f;

					++boundNum;
					eFlow = eFLOW.Bound;
				}
				else
				{
					eFlow = eFLOW.End;
					break;
				}
				// Falls into Bound so the first step of the new arc runs in the same frame.
				goto case eFLOW.Bound;
			case eFLOW.Bound:
				cWheel.Update();
				wheelSpr.color = new Color(1, 1, 1, cWheel.Alpha);
				if( !cWheel.IsExe )
				{
					// Back to Init after an arc; Init then starts another arc or ends.
					eFlow = eFLOW.Init;
				}
				break;
			case eFLOW.Slide:
				//----------------
				vMov *= friction;
				wheelObj.transform.localPosition = new Vector3( wheelObj.transform.localPosition.x + vMov.x , 
				                                               wheelObj.transform.localPosition.y + vMov.y ,
				                                               wheelObj.transform.localPosition.z ); 
				if( vMov.x > -0.1f && vMov.x < 0.1 )
				{
					eFlow = eFLOW.End;
				}
				break;
			case eFLOW.End:
				break;
			}

		}
		//----------------------
		enum eFLOW
		{
			Wait,
			Init,
			Bound,
			Slide,
			End,
		}
	}

	/// <summary>生成初期化.</summary>
	private void Awake()
	{
		// Cached once; Setup and every step method use spWheel.
		spWheel = objWheel.GetComponent<tk2dSprite>();
	}

	/// <summary>初期化.</summary>
	public void Setup(GimmickPartsInfo info, float delayTime, System.Action<GimmickPartsInfo> action, System.Action<GimmickPartsInfo> finishedAction, UnitController unit, GimmickAreaInfo gmkAreaInfo )
	{
		int	t_angle	= 0;
		int	t_wheelOffsetX	= 0;

		data = info;
		pTgtUnit = unit;
		pGmkAreaInfo = gmkAreaInfo;

		GameObject	t_objGmkRsrc = GameFactory.Instance.GetStageGimmickObject();
		if( t_objGmkRsrc != null )
		{
			tk2dSpriteCollectionData	t_spCollWheel = t_objGmkRsrc.GetComponent<tk2dSpriteCollectionData>();

			// Binds spWheel to the stage gimmick's sprite collection; the frame shown is chosen by
			// name below, and without that object the meteor names are used instead.
			spWheel.SetSprite( t_spCollWheel , "co013_wheel01" );
			spWheel.SetSprite( t_spCollWheel , "co013_wheel02" );
			spWheel.SetSprite( t_spCollWheel , "co013_wheel03" );
		}

		UnityUtility.Active( objWheel );
		spWheel.color = new Color(1, 1, 1, 1);
		// tblNo is drawn only for shot 0, and other shots keep its current value; the int overload
		// of Random.Range excludes its upper bound, so it is 0 or 1.
		if( data.shootIndex == 0 )
		{
			tblNo = Random.Range(0 , 2 );
		}
		// wheelTbl rows are rotations of 0, 1, 2; e.g. row 1 with shootIndex 2 gives wheel 0.
		// wheelNo indexes the sprite, offset and smoke tables.
		wheelNo = wheelTbl[tblNo , info.shootIndex ];
		string t_sprName = sprNameWheel[ wheelNo ];
		if( t_objGmkRsrc == null )
		{
			t_sprName = sprNameMeteo[ wheelNo ];
		}
		spWheel.spriteId = spWheel.GetSpriteIdByName( t_sprName );
		spWheel.scale = Vector3.one * Random.Range( 0.5f , 0.7f );
		
		// Rows in the lower half tilt -30 degrees, enter from about 45 degrees, on the +x, +y side
		// of the target, and get movPlusMinus 1; the others tilt 30 degrees, enter from about 135
		// degrees and get -1. With an odd row count the middle row is split by column parity, odd
		// columns taking the first case.
		if( GamePlayManager.F_ROW % 2 == 0 )
		{
			if( data.row < GamePlayManager.F_ROW / 2 )
			{
				t_angle = -30;
				t_wheelOffsetX = 45;
				movPlusMinus = 1;
			}
			else
			{
				t_angle = 30;
				t_wheelOffsetX = 135;
				movPlusMinus = -1;
			}
		}
		else
		{
			if( data.row < GamePlayManager.F_ROW / 2 )
			{
				t_angle = -30;
				t_wheelOffsetX = 45;
				movPlusMinus = 1;
			}
			else if( data.row > GamePlayManager.F_ROW / 2 )
			{
				t_angle = 30;
				t_wheelOffsetX = 135;
				movPlusMinus = -1;
			}
			else
			{
				if(data.col % 2 == 1)
				{
					t_angle = -30;
					t_wheelOffsetX = 45;
					movPlusMinus = 1;
				}
				else
				{
					t_wheelOffsetX = 135;
					t_angle = 30;
					movPlusMinus = -1;
				}
			}
		}

	    base.transform.rotation = Quaternion.Euler(0, 0, t_angle);

		// The int Range gives -30 to 29, so 45 becomes 15 to 74 and 135 becomes 105 to 164.
		t_wheelOffsetX += Random.Range(-30, 30);
		// フレームの大きさ取得.
		Bounds b = spWheel.GetBounds();
		tgtOffsetPos.y = b.max.y;
		// The aim point sits at the sprite's top bound and half its width toward the entry side,
		// jittered by up to 40 units each way, plus the per-wheel x offset mirrored by
		// movPlusMinus.
		tgtOffsetPos.x = (b.max.x/2f) * movPlusMinus;
		tgtOffsetPos.y += Random.Range( -40.0f , 40.0f );
		tgtOffsetPos.x += Random.Range( -40.0f , 40.0f );
		tgtOffsetPos.x += tgtOffsetX[ wheelNo ] * movPlusMinus;
		float posX = GamePlayManager.GetFieldPosX(data.row);
		float posY = GamePlayManager.GetFieldPosY(data.col);
		posY += tgtOffsetPos.y;
		posX += tgtOffsetPos.x;
		targetPos = new Vector3(posX, posY, ArrowZ);
		// E.g. an angle of 45 degrees puts the emit point about 884 units along +x and 884 along
		// +y from the target (1250 * cos 45).
		emitPos = new Vector3(targetPos.x + Mathf.Cos(Mathf.Deg2Rad * t_wheelOffsetX) * DistEmit, targetPos.y + Mathf.Sin(Mathf.Deg2Rad * t_wheelOffsetX) * DistEmit, ArrowZ);
		base.transform.localPosition = emitPos;

		shootTime = Random.Range(0.3f, 0.365f);
		// afterglowTime is always 0.1 s.
		afterglowTime = Random.Range(0.1f, 0.1f);
		finishCallback = finishedAction;
		actionCallback = action;
		wheelAngle = t_wheelOffsetX;

		// StartAnimation is invoked by name, so its method name must stay as it is.
		base.Invoke( "StartAnimation" , delayTime );
	}

	/// <summary>アニメーション開始.</summary>
	private void StartAnimation()
	{
		isAnimation = true;
		animationTimer = 0;
		a = new System.Action( ShootAnimation );
		// The flying sound starts 0.3 s after the motion begins, close to when shootTime (0.3 to
		// 0.365 s) runs out.
		base.Invoke( "playFlyingMeteoSE" , 0.3f );
	}

	private void Update()
	{
		if( a != null )
		{
			a();
		}
	}

	/// <summary>飛んでくるアニメーション.</summary>
	private void ShootAnimation()
	{
		if (isAnimation == false)
		{
			return;
		}

		animationTimer += Time.deltaTime;
		if (animationTimer < shootTime)
		{
			float	r = animationTimer / shootTime;
			// Linear move from emit to target as r goes from 0 toward 1 over shootTime.
			base.transform.localPosition = Vector3.Lerp(emitPos, targetPos, r);
		}
		else
		{
			// アクションを実行.
			if( actionCallback != null && !IsMeteoInvalid() )
			{
				// The action callback runs only for a hit that is not nullified.
				actionCallback(data);
			}

			spWheel.color = new Color(1, 1, 1, 1);
			base.transform.localPosition = targetPos;
			animationTimer = 0;
			isAnimation = false;
			afterglowTimer = 0;
			// From here Update runs the fade-and-destroy step.
			a = new System.Action( ToDestroyFade );

			//着弾後処理.
			if( pTgtUnit != null && IsMeteoInvalid() )	// メテオ消し.
			{
				// 無効化成功.
				if( data.shootIndex == 0 )	// 中央着弾のみ.
				{
					// A large unit shows the nullify effect on shot 0 only if its id is not yet in
					// the area's hit list, which is filled at the end of this method.
					if( UnityUtility.isLarge( pTgtUnit.Size ) )
					{
						if( pGmkAreaInfo.IsHitUnitId( pTgtUnit.Id ) == false )
						{
							pTgtUnit.StartAbilityMeteoInvalidEffect();
							pTgtUnit.abilityMeteoInvalidEfcTimer = BossEfcWait;
						}
					}
					else
					{
						// バリアエフェクト.
						GameObject efcObj = GameFactory.Instance.CreateEffect(GameEffect.AbilityBarrier);
						Vector3 pos = UnitRootController.PosToVec3(data.col, data.row);
						efcObj.transform.localPosition = new Vector3(pos.x, pos.y, UnitController.layer1);

						EffectController efc = efcObj.GetComponent<EffectController>();
						efc.Play();
					}
					
					// A sleeping unit is flagged for waking even though the hit was nullified.
					if( pTgtUnit.IsSleep )
					{
						pTgtUnit.SetSleepRemoveFlag( true );
					}
	
					// The sprite is hidden at once, and bSkillBoostWait holds ToDestroyFade until
					// SkillBoostWait clears it, about 1.5 s later (0.6 s plus 0.9 s).
					spWheel.color = new Color(1, 1, 1, 0);
					bSkillBoostWait = true;
					Invoke("StartSkillBoost", 0.6f );
				}
				else if( UnityUtility.isLarge( pTgtUnit.Size ) )
				{
					// For other shots a large unit shows the effect only while its effect timer is
					// zero, so overlapping shots do not restart it.
					if( pTgtUnit.abilityMeteoInvalidEfcTimer == 0 )
					{
						// メテオ無効エフェクトを再生する場合
						pTgtUnit.StartAbilityMeteoInvalidEffect();
						pTgtUnit.abilityMeteoInvalidEfcTimer = BossEfcWait;
					}
				}
			}
			else	// メテオ着弾.
			{
				GameObject efcObj = null;
				if( pTgtUnit != null )
				{
					efcObj = GameFactory.Instance.CreateEffect(GameEffect.Co013Smoke);
				}
				else
				{
					efcObj = GameFactory.Instance.CreateEffect(GameEffect.Co013Smoke);
				}
				// Smoke sits below the target by the sprite's top bound, shifted by the per-wheel
				// offset mirrored to the entry side.
				float	t_xOffsetSmoke	= movPlusMinus * efcOffsetX[ wheelNo ];
				efcObj.transform.localPosition = new Vector3(targetPos.x + t_xOffsetSmoke, targetPos.y - spWheel.GetBounds().max.y, UnitController.layer1);
				EffectController eff = efcObj.GetComponent<EffectController>();
				eff.Play();
				playHitMeteoSE();
			}

			if( pTgtUnit != null )
			{
				// Added after the check above, so that check sees only earlier hits on the unit.
				pGmkAreaInfo.AddHitUnitId( pTgtUnit.Id );
			}
		}
	}

	private void StartBoundAnimation()
	{
		// 跳ね返りアニメーション.
		isAnimation = true;
		animationTimer = 0;
		a = new System.Action( BoundAnimation );
		float	t_wheelAngle = 180f-wheelAngle;
		// A wheel whose entry angle is below 90 degrees bounces back at 110 to 140 degrees, any
		// other at 40 to 70.
		if( wheelAngle < 90f )
		{
			t_wheelAngle = Random.Range( 110f , 140f );
		}
		else
		{
			t_wheelAngle = Random.Range( 40f , 70f );
		}
		if( pTgtUnit != null )
		{
			// On a nullified hit the angle is shifted 30 degrees and mirrored; e.g. 120 becomes
			// 150 and then 30.
			if( IsMeteoInvalid() )	// メテオ無効.
			{
				// 無効化成功.
				if( wheelAngle < 90f )
				{
					t_wheelAngle += 30f;
				}
				else
				{
					t_wheelAngle -= 30f;
				}
				t_wheelAngle = 180f-t_wheelAngle;
			}
		}

		boundWheel = new cBoundWheel();
		boundWheel.Init( base.gameObject , spWheel , t_wheelAngle );
	}

	/// <summary>跳ね返りアニメーション.</summary>
	private void BoundAnimation()
	{
		if (isAnimation == false)
		{
			return;
		}
		else if( boundWheel.IsEnd == true )
		{
			// When the bounce ends the step switches to the fade, which destroys the object.
			animationTimer = 0;
			isAnimation = false;
			a = new System.Action( ToDestroyFade );
			return;
		}
		boundWheel.Update();
	}

	/// <summary>エフェクト後の余韻.</summary>
	private void AfterGlow()
	{
		afterglowTimer += Time.deltaTime;
		// Hands over to the fade once afterglowTime has passed.
		if (afterglowTimer >= afterglowTime)
		{
			a = new System.Action( ToDestroyFade );
			animationTimer = 0;
		}
	}

	/// <summary>徐々に消して破棄する.</summary>
	private void ToDestroyFade()
	{
		animationTimer += Time.deltaTime;
		if (animationTimer < HideAnimTime)
		{
			// A sprite already hidden, as after a nullified shot 0, stays at alpha 0.
			if( spWheel.color.a != 0 )
			{
				float	alphaReg = animationTimer / HideAnimTime;
				spWheel.color = new Color(1,1,1, 1-alphaReg);
			}
		}
		else
		{
			// While the skill boost is pending this returns every frame, keeping the object alive
			// without calling the finish callback.
			if( bSkillBoostWait == true )
			{
				return;
			}
			// アクションを実行.
			if( finishCallback != null )
			{
				finishCallback(data);
			}
			a = null;
			// a is cleared first so no step runs on this instance before the destroy takes effect.
			Destroy(base.gameObject);
		}
	}

	/// <summary>スキルターンアップ開始.</summary>
	private void StartSkillBoost()
	{
		if( pTgtUnit != null )
		{
			// Applies -1 to the unit's skill turn; the effect is shown only for units that are not
			// large.
			pTgtUnit.AddSkillTurn(-1 , true );

			if( !UnityUtility.isLarge( pTgtUnit.Size ) )
			{
				// エフェクト.
				GameObject efcObj = GameFactory.Instance.CreateEffect(GameEffect.SkillTurnInc2);
				Vector3 pos = UnitRootController.PosToVec3(data.col, data.row);
				efcObj.transform.localPosition = new Vector3(pos.x, pos.y, UnitController.layer1);

				EffectController efc = efcObj.GetComponent<EffectController>();
				efc.Play();
			}
		}

		// Clears the wait 0.9 s later, which lets ToDestroyFade finish.
		Invoke("SkillBoostWait", 0.9f );
	}
	/// <summary>スキルターンアップ開始待ち.</summary>
	private void SkillBoostWait()
	{
		bSkillBoostWait = false;
	}

	/// <summary>メテオの無効判定.</summary>
	private bool IsMeteoInvalid()
	{
		GimmickAreaInfo.tCell	cell = new GimmickAreaInfo.tCell();
		// The hit is nullified only when the cell is found, a unit is given, and the cell has the
		// flag for that unit's side.
		bool	t_checkFlag = pGmkAreaInfo.GetCell( data.col , data.row , ref cell );
		if( t_checkFlag && pTgtUnit != null )
		{
			if( pTgtUnit.Stand == GameUtility.UnitStand.Player && cell.IsFlag( GimmickAreaInfo.eFLAG.MeteoInvalid_PL ) == true )
			{
				return true;
			}
			else if( pTgtUnit.Stand == GameUtility.UnitStand.Enemy && cell.IsFlag( GimmickAreaInfo.eFLAG.MeteoInvalid_EN ) == true )
			{
				return true;
			}
		}
		return false;
	}

	//　飛行SE.
	private void playFlyingMeteoSE()
	{
		// Both sounds play only while the area's gimmick count is below WHEEL_SND_SWITCH_NUM.
		if( sndFlyingWheel != null && pGmkAreaInfo != null && pGmkAreaInfo.GetGimmickNum() < GimmickController.WHEEL_SND_SWITCH_NUM) {
			SoundManager.Instance.PlayOneShot(sndFlyingWheel);
		}
	}
	
	// ヒットSE.
	private void playHitMeteoSE()
	{
		if( sndHitWheel != null && pGmkAreaInfo != null && pGmkAreaInfo.GetGimmickNum() < GimmickController.WHEEL_SND_SWITCH_NUM) {
			SoundManager.Instance.PlayOneShot(sndHitWheel);
		}
	}
}
