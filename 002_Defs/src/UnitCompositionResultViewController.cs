/*
 * Plays the composition result sequence over the unit's detail image. Start reads the request, the
 * result and the pre-composition model from MenuManager, builds every effect hidden, and shows a
 * clone of the old model. Play either times the sequence in Update, with the magic square first
 * and the light, success and background effects at lightTime, or fires those effects at once in
 * skip mode. When the success animation ends, the property panel cuts in and the gauge runs; then
 * SlvUpProduction plays the skill level-ups, and afterSkillLevelUp plays the new slots, the badges
 * and the sub-attribute message. OnSkip stops the gauge and runs that last step early. Next calls
 * whenEnd once and restores the music volume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class UnitCompositionResultViewController : MonoBehaviour , IOverlayView , IAnimationReceiver
{
	/** このクラス名 */
	private const string TAG = "UnitCompositionResultViewController" ;
	
	/** ボーナスごとの光り */
	public GameObject[] strengthenLightPrefabs ;
	
	/** 光演出オブジェクトをぶら下げるルートオブジェクト */
	public GameObject lightRoot ;
	
	/** 光エフェクト */
	private GameObject lightObj ;
	
	/** 魔法陣 */
	public GameObject[] magicSquarePrefabs ;
	
	/** 魔法陣のオブジェクト */
	private GameObject magicSquareObj ;
	
	/** 魔法陣ルート */
	public GameObject magicSquareRoot ;
	
	/** 成功エフェクト */
	public GameObject successPrefab ;
	
	/** 成功エフェクトをぶら下げるルートオブジェクト */
	public GameObject successRoot ;
	
	/** 成功エフェクトのインスタンス */
	private GameObject successObj ;
	
	/** 成功エフェクトのアニメ */
	private AnimationController success ;

	/** 背景エフェクト */
	public GameObject bgPrefab ;
	
	/** 背景エフェクトをぶら下げるルートオブジェクト */
	public GameObject bgRoot ;
	
	/** 背景エフェクトのインスタンス */
	private GameObject bgObj ;
	
	/** ユニット詳細画像オブジェクト */
	public GameObject unitObj ;
	
	/** ユニット詳細画像のスプライト */
	private tk2dSprite unitSprite ;
	
	/** ユニープロパティオブジェクト */
	public GameObject unitPropertyObj ;

	/** ユニークプロパティコントローラー */
	private UnitPropertyController unitProperty ;
	
	/** ゲージオブジェクト */
	public GameObject gaugeObj ;

	/** 合成ゲージのコントローラー */
	private MenuGaugeController gauge ;
	
	/** ユニットアニメのルート */
	public GameObject unitAnimRoot ;
	
	/** ユニットのアニメ */
	private GameObject unitAnim ;
	
	/** レベルアップアニメ */
	public GameObject levelupAnimPrefab ;
	
	/** レベルアップのルートオブジェクト */
	public GameObject levelupAnimRoot ;
	
	/** レベルアップのインスタンス */
	private GameObject levelupAnimObj ;
	
	/** スキップボタン */
	public GameObject skipButton ;
	
	/** 進むボタン */
	public GameObject nextButton ;
	
	/** 変化したサブ属性 */
	public GameObject subAttrMsgObj ;
	
	/** 変化したサブ属性のコントローラ */
	private MenuSubAttrMsgController subAttrMsg ;
	
	/** バッジのリスト */
	private CompositBadgesController badges ;

	/** モンスター合成開始SE */
	public AudioClip seMonsterFusionStart;
	
	/** モンスター合成終了SE */
	public AudioClip seMonsterFusionEnd;
	
	/** ふつう（成功/特大成功）結果SE */
	public AudioClip seFusionResultNormal;
	
	/** 成功（成功/特大成功）結果SE */
	public AudioClip seFusionResultSuccess;

	/** 特大成功（成功/特大成功）結果SE */
	public AudioClip seFusionResultBigsuccess;
	
	/** レベルアップSE */
	public AudioClip seLevelup;

	/** リクエスト */
	private CompositeRequestParams request ;

	/** リザルト */
	private CompositeResultModel result ;

	/** 初期エフェクト中, 上昇値をアニメーションさせるための、合成前（アニメーションをさせながら値を変える）のユニットモデル */
	private UnitModel prevUnitModel ;

	/** 素材投入後のユニットモデル */
	private UnitModel unitModel ;

	/** 合成前のバッジリスト */
	private List<BadgeModel> prevBadges ;

	/** 合成後のバッジのリスト */
	private List<BadgeModel> resultBadges ;


	/** 光エフェクトまでの時間. */
	public float lightTime = 1.6f ;
	
	/** 終了までの時間. */
	public float endTime = 4f ;
	
	/** 変化したサブ属性の文字列 */
	StringBuilder newSubAttrString = new StringBuilder(128);

	/// <summary>
	/// Gets the new ext slot number.
	/// </summary>
	/// <returns>The new ext slot number.</returns>
	/// <param name="modelBefore">Model before.</param>
	/// <param name="modelAfter">Model after.</param>
	private int GetNewExtSlotNum(UnitModel modelBefore, UnitModel modelAfter)
	{
		// Counts the extension slots gained in composition; for example 1 before and 3 after gives
		// 2. Zero means no slot animation.
		return modelAfter.ExtSlot - modelBefore.ExtSlot;
	}

	/// <summary>
	/// コンポーネントを取得
	/// </summary>
	void Awake()
	{
		// Components are cached from the objects assigned in the inspector; Start and every later
		// step depend on them.
		unitSprite = unitObj.GetComponent<tk2dSprite>();
		unitProperty = unitPropertyObj.GetComponent<UnitPropertyController>();
		gauge = gaugeObj.GetComponent<MenuGaugeController>();
		subAttrMsg = subAttrMsgObj.GetComponent<MenuSubAttrMsgController>();
		// Stays hidden until the sub-attribute level-up animation ends.
		subAttrMsgObj.Deactive();
		badges = gameObject.GetComponentInChildren<CompositBadgesController>();
	}

    /// <summary>
    /// エフェクトをセットアップ
    /// </summary>
	void Start()
	{
		// リクエスト
		request = MenuManager.Instance.CompositeRequest ;
		
		// 成功結果
		result = MenuManager.Instance.CompositeResult ;
		
		// かけるユニットのモデル
		unitModel = UserManager.Instance.User.GetUnit( request.baseUid ) ;

		// かけられるモデルのクローン
		prevUnitModel = UnitModel.Clone( MenuManager.Instance.CompositePrevUnitModel ) ;
		
		// The unit is looked up by base uid in the user's data. If no sprite data exists, the
		// sprite is left unchanged.
		SetUnitDetail( unitModel.Id , unitModel.DetailFileName ) ;
		

		// バックグラウンドエフェクト生成
		bgObj = GameObject.Instantiate( bgPrefab ) as GameObject ;
		// The effect is parented to its root and centred there; the same pattern is repeated for
		// each effect below.
		bgObj.transform.parent = bgRoot.transform ;
		bgObj.transform.localPosition = Vector3.zero ;
		// Every child of the effect takes this view's layer.
		GameUtility.ChangeLayersRecursively( bgObj , this.gameObject.layer );

		// 光演出生成
		lightObj = GameObject.Instantiate( strengthenLightPrefabs[ ( int )result.bonus ] ) as GameObject ;
		// The prefab is picked by using result.bonus as an index, so the array needs one entry for
		// each bonus value used.
		lightObj.transform.parent = lightRoot.transform ;
		lightObj.transform.localPosition = new Vector3( 0 , 0 , -20 ) ;
		lightObj.transform.localScale = Vector3.one ;
		GameUtility.ChangeLayersRecursively( lightObj , this.gameObject.layer );
		lightObj.SetActive( false );

		// どんなステータスが強化された背景なのかを取得するみたい
		// 変化がなかったら、なんもしない背景
		
		// 変化前と変化後の強化stateを比べて、上昇したものを取ってきているっぽい
		GameUtility.Attr attr = GameUtility.GetIncreasedSubAttr( result.bAttrExp , result.aAttrExp ) ;
		
		// None のやつは特別.
		if ( UnityUtility.isNone( attr ) )
		{
			// The None attribute takes entry 5, and every other attribute indexes the array by its
			// enum value.
			magicSquareObj = GameObject.Instantiate( magicSquarePrefabs[ 5 ] ) as GameObject ;
		}
		// HP, STR, DEF, MAG, RCV, LUCK
		else
		{
			magicSquareObj = GameObject.Instantiate( magicSquarePrefabs[ ( int )attr ] ) as GameObject ;
		}

		// Only the root object's layer is set here; its children keep their own.
		magicSquareObj.transform.parent = magicSquareRoot.transform ;
		magicSquareObj.transform.localPosition = Vector3.zero ;
		magicSquareObj.transform.localScale = Vector3.one ;

		// レイヤ上げないとちょっと上手く描画できてないんですよねー
		magicSquareObj.layer = this.gameObject.layer ;
		
		magicSquareObj.SetActive( false ) ;

		// 演出成功メッセージ
		successObj = GameObject.Instantiate( successPrefab ) as GameObject ;
		successObj.transform.parent = successRoot.transform ;
		successObj.transform.localPosition = Vector3.zero ;
		successObj.layer = this.gameObject.layer ;
		success = successObj.GetComponent<AnimationController>() ;
		successObj.SetActive( false ) ;
		
		// レベルアップ演出
		levelupAnimObj = GameObject.Instantiate( levelupAnimPrefab ) as GameObject ;
		levelupAnimObj.transform.parent = levelupAnimRoot.transform ;
		levelupAnimObj.transform.localPosition = Vector3.zero ;
		levelupAnimObj.transform.localScale = Vector3.one ;
		levelupAnimObj.layer = this.gameObject.layer ;
		levelupAnimObj.AddComponent< AnimationEventHandler >() ;
		levelupAnimObj.SetActive( false ) ;
		
		// プロパティ
		unitProperty.Setup( prevUnitModel , false , false ) ;
		unitPropertyObj.SetActive( false ) ;
		// The gauge starts at the pre-composition ratio and is animated toward the final one
		// later.
		gauge.SetValue( prevUnitModel.GetExpRemainderRatio() ) ;
		
		// スキップボタン
		skipButton.SetActive( false );

		// 隠しておく
		nextButton.SetActive( false ) ;
		


		// バッジリストをセットアップ
		FindCommonBadges() ;

		// Stored in a field because the badge steps after the gauge read it again.
		newExtSlotNum = GetNewExtSlotNum( prevUnitModel , unitModel ) ;
		if ( newExtSlotNum == 0 )
		{
			// With no new slots, the badge list starts out showing only the changed badges.
			badges.SetupNormal( prevBadges , resultBadges.Count , true );
		}
		else
		{
			// With new slots, the equipped badges of the old model are shown without the ones lost
			// in composition, over the full soul-slot layout.
			var removedBadges = FindRemovedBadges();
			List<BadgeModel> equipBadges = (removedBadges == null || removedBadges.Count == 0)
				? MenuUtility.GetEquipBadges(prevUnitModel)
				: MenuUtility.GetEquipBadges(prevUnitModel, badge => !removedBadges.Any(removedBadge => badge.id == removedBadge.id));

			badges.Setup(equipBadges, Defs.Badge.MAX_SOUL_SLOT, prevUnitModel);
		}
	}

	/// <summary>
	/// Seconds since a non-skipped Play; only Update advances it.
	/// </summary>
	private float counter ;
	
	/// <summary>
	/// Set by Play; until then Update does nothing.
	/// </summary>
	bool started ;
	
	/// <summary>
	/// Once true, Update stops counting. Skip mode sets it at once.
	/// </summary>
	bool finished ;

	/// <summary>
	/// Guards LightNextAction so Update triggers it only once.
	/// </summary>
	bool lightStarted ;

	/** スキップされたかどうか */
	bool skip ;

	/** スキルレベルアップ後の処理 */
	Action afterSkillLevelUp ;

	/** 終了したときのイベント */
	Action whenEnd ;

	/** 新規に追加されたスロット数 */
	int newExtSlotNum ;

	/** スキップボタンが表示されているかどうか */
	bool isSkipShowed ;
	
	/// <summary>
	/// エフェクトの処理
	/// </summary>
	void	Update()
	{
		if ( started == false )
		{
			return ;
		}
		
		if ( finished == true )
		{
			return ;
		}

		// With the default lightTime of 1.6, the light, success and background effects start about
		// 1.6 seconds after Play.
		if ( !lightStarted && lightTime <= counter )
		{
			LightNextAction();
		}
		
		// The time check comes before the increment, so counting stops on the first frame at or
		// past endTime.
		if ( endTime <= counter )
		{
			finished = true ;
		}
		else
		{
			counter += Time.deltaTime ;
		}
		
	}

	void LightNextAction()
	{
		// Set first so that a later Update cannot run this again.
		lightStarted = true;

		// 進化後の光演出
		CreateLightAnim() ;

		// 成功メッセージ表示
		CreateSuccessAnim() ;

		// 背景演出
		OnBgAnim() ;

		// レーザー音を一緒にした
		SoundManager.Instance.PlayOneShot(this.seMonsterFusionEnd);
    }

	/// <summary>
	/// 進化演出のスタート
	/// </summary>
	public void Play( System.Action finish )
	{
		whenEnd = finish ;
		isSkipShowed = false;

		// 演出スタート
		started = true ;

		// In skip mode the start sound and the magic square are left out, and the light stage runs
		// at once.
		bool skipMode = SaveManager.Instance.LoadSkip();

        // スキップされているかどうか
        if ( skipMode == true )
		{
			finished = true;
			LightNextAction();
		}
		else
		{
            // Resetting these lets Update run the timed path from zero again.
            counter = 0;
			lightStarted = false;
			finished = false;

			// レーザー音を一緒にした
			SoundManager.Instance.PlayOneShot(this.seMonsterFusionStart);

            // 投入アニメ
            CreateMagicSquare();
        }

		// Music is lowered while the sequence plays; Back sets it back to 1.0.
		SoundManager.Instance.SetMusicVolume( 0.3f, 1.0f ) ;
	}

    public void Hided()
	{
		// ここでやることなくなった
	}

	/// <summary>
	/// バックボタンを押したときの処理
	/// </summary>
	void Back()
	{
		// Cleared after the call so that pressing Next again does not repeat the end event.
		if ( whenEnd != null )
		{
			whenEnd();
			whenEnd = null;
		}

		SoundManager.Instance.SetMusicVolume( 1.0f, 1.0f ) ;
	}

	/// <summary>
	/// 背景のアニメ
	/// </summary>
	void OnBgAnim()
	{
		// The background effect plays only for bonus values of 2 or more.
		if ( ( int )result.bonus < 2 )
		{
			return ;
		}

		UnitGetCutinBackgroundController ctrl = bgObj.GetComponent<UnitGetCutinBackgroundController>() ;
		ctrl.OnEffect() ;
	}

	/// <summary>
	/// 光演出のアニメ
	/// </summary>
	void CreateLightAnim()
	{
		EffectController ctrl = lightObj.GetComponent<EffectController>();
		ctrl.Play() ;
	}

	/// <summary>
	/// 魔法陣エフェクト生成
	/// </summary>
	void CreateMagicSquare()
	{
		EffectController ctrl = magicSquareObj.GetComponent<EffectController>() ;
		ctrl.Play() ;
	}

	/// <summary>
	/// 通常レベルアップ演出
	/// </summary>
	void CreateLevelup()
	{
		AnimationController ctrl = levelupAnimObj.GetComponent<AnimationController>() ;
		// Deactivating the object at the end matters, because SlvUpProduction waits while it is
		// active.
		ctrl.Play( "levelup", () =>
		{
			levelupAnimObj.SetActive( false );
		} );
	}

	/// <summary>
	/// スキルレベルアップ演出
	/// </summary>
	/// <param name="whenEnd">終了したときのイベント</param>
	void CreateSkillLevelup( System.Action whenEnd )
	{
		AnimationController ctrl = levelupAnimObj.GetComponent<AnimationController>() ;
		// All three level-up animations share levelupAnimObj, so they can only play one at a time.
		ctrl.Play( "skilllevelup", () =>
		{
			levelupAnimObj.SetActive( false );
			// This whenEnd is the parameter, which hides the field of the same name.
			if ( whenEnd != null )
			{
				whenEnd();
			}
		} );
	}

	/// <summary>
	/// 強化ステータスレベルアップ演出
	/// </summary>
	/// <param name="whenEnd">終了したときのイベント</param>
	void CreateSubAttrLevelup( System.Action whenEnd )
	{
		AnimationController ctrl = levelupAnimObj.GetComponent<AnimationController>() ;
		ctrl.Play( "flevelup", () =>
		{
			levelupAnimObj.SetActive( false );
			if ( whenEnd != null )
			{
				whenEnd();
			}
		} );
	}

	/// <summary>
	/// アニメーション入れる
	/// </summary>
	void StartGaugeAnimation()
	{
		// スキップボタンを表示
		if ( HasProduction() )
		{
			// The skip button appears only when the level can still rise or a skill level rises.
			CutinController ctrl = skipButton.GetComponent<CutinController>() ;
			ctrl.StartCutin( new Vector3( 200.0f , 0.0f , 0.0f ) , 0.2f, null );
			isSkipShowed = true;
		}

		skip = false;

		// The gauge runs from the old ratio to the final ratio through result.upLv level-ups.
		gauge.StartProgress( unitModel.GetExpRemainderRatio() , result.upLv  , 1.0f ,
			// 更新ごとのイベント
			( val )=>
			{
				// Exp is rebuilt as the level's base exp plus val times the exp the level needs;
				// for example base 100, need 50 and val 0.4 give 120.
				prevUnitModel.Exp = prevUnitModel.GetExpOfLv( prevUnitModel.Lv ) + ( int )( val * prevUnitModel.GetNecessaryExpOfLevel() ) ;
				unitProperty.UpdateParam( prevUnitModel );
				SoundManager.Instance.PlayCountUp();
			},
			// レベルアップしたときのイベント
			()=>
			{
				// レベルアップしたとき

				// レベルを上げる
				prevUnitModel.Lv++;
				unitProperty.UpdateParam( prevUnitModel );

				// 演出
				CreateLevelup();
				SoundManager.Instance.PlayOneShot(this.seLevelup);
            },
			// すべて終わったら
			()=>
			{
				// すべて終わったとき

				prevUnitModel.Lv = unitModel.Lv ;
				// The clone is set to the final level and exp, so the display ends exactly on the
				// result whatever the truncated per-tick values were.
				prevUnitModel.Exp = unitModel.Exp ;
				gauge.SetValue( prevUnitModel.GetExpRemainderRatio() ) ;
				unitProperty.UpdateParam( prevUnitModel );

				// スキルレベルアップ後の処理
				afterSkillLevelUp = ()=>
				{
					// スキップ済みであったら、自動で最後の状態にする
					if ( skip == true )
					{
						// After a skip, the final stats are shown straight away because
						// intermediate updates were cut short.
						unitProperty.UpdateParam( unitModel );
					}

					CutoutSkipButton();

					// バッジの進化演出に移行
					Action startAfterSlotEqipAnim = () =>
					{
						// Start used the slot layout when slots were added; it is switched back to
						// the changed-badge layout before the badge animation.
						if (0 < newExtSlotNum && 0 < resultBadges.Count)
						{
							badges.SetupNormal(prevBadges, resultBadges.Count, true);
						}

						badges.PlayBadgeAnimation(resultBadges, () =>
						{
							// バッジ演出が終了したときの処理

							// 控えステータスのレベルアップチェック
							newSubAttrString.Length = 0;
							// The builder is cleared, then filled with one entry per new
							// sub-attribute; the returned count sizes the message box.
							int newSubAttrCount = GameUtility.GetNewSubAttrString(prevUnitModel, unitModel, newSubAttrString);
							if (0 < newSubAttrCount)
							{
								if (5 < badges.BadgeCount)
								{
									badges.gameObject.SetActive(false);
								}

								CreateSubAttrLevelup(() =>
								{
									subAttrMsg.Setup(StringUtility.SUB_ATTR, newSubAttrString.ToString());
									tk2dSlicedSprite sprite = subAttrMsg.GetComponent<tk2dSlicedSprite>();
									// The height grows 24 per line from 44; for example 3 lines
									// give 116.
									sprite.dimensions = new Vector2(sprite.dimensions.x, 44 + 24 * newSubAttrCount);

									CutinController ctrl = subAttrMsgObj.GetComponent<CutinController>();
									ctrl.StartCutin(new Vector3(0, -200.0f, 0), 0.2f, null);

									ActiveNextButton();
								});
								SoundManager.Instance.PlayOneShot(this.seLevelup);
							}
							else
							{
								// 進むボタンをアクティブ
								ActiveNextButton();
							}
							// Runs in both branches, so the panel ends on the final stats once the
							// badge animation completes.
							unitProperty.UpdateParam(unitModel);
						});
					};

					// 追加バッジスロット開封演出
					if (0 < newExtSlotNum)
					{
						// New slots begin right after the old base and extension slots; for
						// example BadgeSlot 3 and ExtSlot 1 start at index 4.
						CreateNewExtSlot(prevUnitModel.BadgeSlot + prevUnitModel.ExtSlot, newExtSlotNum, startAfterSlotEqipAnim);
					}
					else
					{
						startAfterSlotEqipAnim();
					}
				};

				skip = false;
				// Skill level-ups start only after the gauge has finished.
				StartCoroutine(SlvUpProduction());
			}
		) ;
	}
	
	/// <summary>
	/// 成功メッセージを表示する
	/// </summary>
	void CreateSuccessAnim()
	{
		// The bonus picks the animation name in reverse order: bonus 0 gives success03 and bonus 2
		// gives success01.
		string anim = string.Format("success0{0}", 3 - (int)result.bonus);
		
		success.PlayToDisable( anim , ()=>
		{
			ShowProperty();
		} );
		
		AudioClip[] clips = { seFusionResultNormal, seFusionResultSuccess, seFusionResultBigsuccess } ;
		// The result sound is picked by the same bonus value, from 0 to 2.
		SoundManager.Instance.PlayOneShot( clips[ ( int )result.bonus ] ) ;
	}

	/// <summary>
	/// プロパティ群のアニメ.
	/// </summary>
	void ShowProperty()
	{
		unitPropertyObj.SetActive( true );
		CreateUnitAnim() ;
		CutinController ctrl = unitPropertyObj.GetComponent<CutinController>() ;
		ctrl.StartCutin( new Vector3( 500.0f , 0.0f , 0.0f ) , 0.2f, ()=>
		{
			// Invoke finds the gauge step by its method name, so renaming StartGaugeAnimation
			// breaks this call.
			Invoke( "StartGaugeAnimation" , 0.5f ) ;
		} );
	}

	/// <summary>
	/// アニメーションのメッセージ
	/// </summary>
	public void ReceiveMessage( AnimationController ctrl , string tag )
	{
		// The tag is passed to the handler on the animating object; in this class only
		// levelupAnimObj gets one added.
		AnimationEventHandler tmp = ctrl.gameObject.GetComponent< AnimationEventHandler >() ;
		
		if ( tmp != null )
		{
			tmp.Dispatch( tag ) ;
		}
	}

	/// <summary>
	/// ユニットアニメ生成
	/// </summary>
	void CreateUnitAnim()
	{
		// 登録されているものがあったら破棄する
		if ( unitAnim != null )
		{
			// Any earlier animation is destroyed so that only one unit animation exists at a time.
			UnitFactory.Instance.DestroyUnitAnim ( unitAnim ) ;
		}

		unitAnim = UnitFactory.Instance.CreateUnitAnim( unitModel.Id , true , unitAnimRoot , GameUtility.MENU_UNIT_ANIM_SCALE );
		
		if ( unitAnim == null )
		{
			return ;
		}
		
		AnimationController ctrl = unitAnim.GetComponent<AnimationController>();
		
		ctrl.SetAlpha( 1.0f ) ;
		// A Dir of 1 flips the unit horizontally.
		ctrl.Flip = ( unitModel.Dir == 1 );
	}

	/// <summary>
	/// スキルレベルの上昇演出
	/// </summary>
	IEnumerator SlvUpProduction()
	{
		// cnt goes down only in the end callback of each skill level-up animation.
		int cnt = result.upSlv ;
		
		while ( true )
		{
			// This also waits for a normal level-up animation started by the gauge. After a skip
			// the coroutine stops, and OnSkip runs afterSkillLevelUp itself.
			while ( levelupAnimObj.activeInHierarchy == true )
			{
				yield return null ;

				if ( skip == true )
				{
					yield break ;
				}
			}

			if ( cnt <= 0 )
			{
				break ;
			}
			
			prevUnitModel.SLv++ ;
			unitProperty.UpdateParam( prevUnitModel ) ;
			
			CreateSkillLevelup( ()=>
			{
				cnt -- ;
			})  ;

			SoundManager.Instance.PlayOneShot( this.seLevelup ) ;

			// After one frame the loop goes back to waiting on levelupAnimObj, so the next skill
			// level-up starts only when this one has ended.
			yield return null ;

			if ( skip == true )
			{
                yield break ;
			}
		}
		
		// Cleared after one run; OnSkip clears it the same way, so the final step runs once.
		if ( afterSkillLevelUp != null )
		{
			afterSkillLevelUp();
			afterSkillLevelUp = null;
		}
	}
	
	/// <summary>
	/// 新規でついたスロットのアニメーション
	/// </summary>
	/// <param name="startSlotIndex"></param>
	/// <param name="newExtSlotNum"></param>
	/// <param name="whenEnd"></param>
	void CreateNewExtSlot(int startSlotIndex, int newExtSlotNum, System.Action whenEnd)
	{
		// The recursion ends here and then calls whenEnd; for example start 4 with count 2 opens
		// slots 4 and 5.
		if (newExtSlotNum <= 0 || startSlotIndex < 0)
		{
			if (whenEnd != null)
			{
				whenEnd();
			}

			return;
		}

		System.Action startNextSlotAnim = () =>
		{
			CreateNewExtSlot(startSlotIndex + 1, newExtSlotNum - 1, whenEnd);
		};

		badges.SetupEmptyBadge(startSlotIndex, startNextSlotAnim, true);
	}

	/// <summary>
	/// スキップボタンを押した時の処理
	/// </summary>
	void OnSkip()
	{
		CutinController ctrl = skipButton.GetComponent<CutinController>() ;
		
		// Presses are ignored while the button is still sliding.
		if ( ctrl.Moving == true )
		{
			return ;
		}
		
		skip = true ;

		// Runs the remaining slot, badge and sub-attribute steps at once, if they have been set up
		// and not yet run.
		if (afterSkillLevelUp != null)
		{
			afterSkillLevelUp();
			afterSkillLevelUp = null;
		}

		gauge.Stop() ;

		CutoutSkipButton();
	}

	/// <summary>
	/// 「進む」ボタンを押した時の処理
	/// </summary>
	void OnNext()
	{
		Back();
	}

	/// <summary>
	/// スプライトにツリーのファイル名を設定
	/// </summary>
	void SetUnitDetail( int id , string fName )
	{
		tk2dSpriteCollectionData data = UnitFactory.Instance.GetUnitDetailSprite( id ) ;
		
		if ( data == null )
		{
			return ;
		}

		unitSprite.SetSprite ( data , fName ) ;
	}

	/// <summary>
	/// スキップボタンを非表示アニメ
	/// </summary>
	void CutoutSkipButton()
	{
		// The guard makes sure the cut-out plays only once, and only if the button was shown.
		if( !isSkipShowed ) return;
		isSkipShowed = false;

		CutinController ctrl = skipButton.GetComponent<CutinController>() ;

		ctrl.StartCutout( new Vector3( 400.0f , 0 , 0 ) , 0.4f , ()=>
		{
			skipButton.SetActive( false );
		} ) ;
	}

	/// <summary>
	/// 「進む」ボタンを表示する
	/// </summary>
	void ActiveNextButton()
	{
		nextButton.Active() ;
	}

	/// <summary>
	/// プロダクト演出があるかどうか
	/// </summary>
	bool HasProduction()
	{
		// レベル上げる余地があるか、スキルレベルが上がるなら必ず演出あり
		return( ( prevUnitModel.IsMaxLv == false ) || 0 < result.upSlv ) ;
	}

	/// <summary>
	/// 合成前と合成後のバッジが入ったリストを取得する
	/// </summary>
	private void FindCommonBadges()
	{
		// The first loop pairs badges index by index: each badge with the same id but a new level
		// goes into both lists. The second loop then adds badges with new ids to resultBadges
		// only, so resultBadges can be longer than prevBadges.
		prevBadges = new List<BadgeModel>() ;
		resultBadges = new List<BadgeModel>() ;
		
		// With no badges in the result, both lists stay empty.
		if ( result.badges == null )
		{
			return ;
		}
		
		for ( int i = 0; i < prevUnitModel.Badges.Count; ++i )
		{
			BadgeModel prev = prevUnitModel.Badges[ i ] ;

			for ( int j = 0; j < result.badges.Count; ++j )
			{
				BadgeModel res = result.badges[ j ] ;
				
				if ( prev.id == res.id && prev.lv != res.lv )
				{
					prevBadges.Add( prev ) ;
					resultBadges.Add( res ) ;

					break ;
				}
			}
		}
		
		for ( int j = 0; j < result.badges.Count; ++j )
		{
			BadgeModel res = result.badges[ j ] ;
			bool hasBefore = false ;
			
			for ( int i = 0; i < prevUnitModel.Badges.Count; ++i )
			{
				BadgeModel prev = prevUnitModel.Badges[i] ;
				
				if ( prev.id == res.id )
				{
					hasBefore = true ;
					break ;
				}
			}

			if ( hasBefore == false )
			{
				resultBadges.Add( res ) ;
			}
		}
	}

	/// <summary>
	/// 消失したバッジを検出して返します
	/// </summary>
	/// <returns>Removed badges.</returns>
	private List<BadgeModel> FindRemovedBadges()
	{
		List<BadgeModel> removed = null;

		// Returns null, not an empty list, when nothing was removed; the caller in Start checks
		// for both.
		if (result.badges == null)
			return removed;
		
		for (int i = 0; i < prevUnitModel.Badges.Count; ++i)
		{
			var prevBadge = prevUnitModel.Badges [i];

			// An old badge still exists if any result badge has the same id.
			bool isStillAlive = result.badges.Any (resultBadge => prevBadge.id == resultBadge.id);

			if (isStillAlive == false)
			{
                if (removed == null)
					removed = new List<BadgeModel>();

				removed.Add(prevBadge);
			}
		}

		return removed;
	}
}
