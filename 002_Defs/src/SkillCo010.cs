/*
 * Plays a timed boss skill effect. StartEffect first clears earlier state, loads the skill asset
 * for the id, picks the pillar and ball sounds out of its AudioSources, builds a tinted background
 * over the screen and a light pillar under the unit, then plays the pillar sound. Update then runs
 * a 3-second timeline on effectTime: fade in until 0.5 s, hold until 2.5 s while spawning falling
 * light balls and sparks once, fade out until 3.0 s, then StopEffect. Dispose is the shared
 * teardown used before each start and at the end; it destroys the built objects, returns the skill
 * asset and deactivates this object, leaving IsEnd true.
 */
using UnityEngine;

/// <summary>
/// コラボユニット Co010 ボス必殺演出
/// </summary>
public class SkillCo010 : MonoBehaviour
{
    /// <summary>
    /// 背景サイズ(MAX)
    /// </summary>
    const float MAX_SCREEN_SIZE_X = 900f;
    /// <summary>
    /// Used only when StartEffect gets no camera; otherwise the background is sized from the
    /// camera.
    /// </summary>
    const float MAX_SCREEN_SIZE_Y = 1600f;

    /// <summary>
    /// 割り当てデータ識別子
    /// </summary>
    int assetId;

    /// <summary>
    /// 必殺演出データ
    /// </summary>
    GameObject skillObj;
    /// <summary>
    /// 光の柱のSE
    /// </summary>
    AudioClip pillarSe;

    /// <summary>
    /// 光の玉のSE
    /// </summary>
    AudioClip ballSe;

    /// <summary>
    /// 背景のプレハブ
    ///   ・シーン変更時等のリソース解放を考えチェック済み
    /// </summary>
    [SerializeField]
    GameObject bgPfb;

    /// <summary>
    /// 背景オブジェクト
    /// </summary>
    GameObject bgObj;

    /// <summary>
    /// 背景スプライト
    /// </summary>
    tk2dSlicedSprite bgSprite;

    /// <summary>
    /// 光の柱のプレハブ
    ///   ・シーン変更時等のリソース解放を考えチェック済み
    /// </summary>
    [SerializeField]
    GameObject pillarPfb;

    /// <summary>
    /// 光の柱のオブジェクト
    /// </summary>
    GameObject pillarObj;

    /// <summary>
    /// 光の柱のスプライト
    /// </summary>
    tk2dSlicedSprite pillarSprite;

    /// <summary>
    /// (柱,背景色の)フェードイン終了時間(一定)
    /// </summary>
    const float fadeinEndTime = 0.5f;

    /// <summary>
    /// (柱,背景色の)フェードアウト開始時間(一定)
    /// </summary>
    const float fadeoutStartTime = 2.5f;

    /// <summary>
    /// (柱,背景色の)フェードアウト終了時間(一定)
    /// </summary>
    const float fadeoutEndTime = 3.0f;

    /// <summary>
    /// (柱,背景色の)フェードのアルファ(一定)
    /// </summary>
    const float fadeAlpha = 0.4f;

    /// <summary>
    /// 光の柱,背景色の)奥行き(一定)
    /// </summary>
    const float basePosZ = -62.0f;

    /// <summary>
    /// 光の柱の縦スケールの最小値(最初)(一定)
    /// </summary>
    const float pillarScaleYMin = 1.0f;

    /// <summary>
    /// 光の柱の縦スケールの最大値(最初)(一定)
    /// </summary>
    const float pillarScaleYMax = 20.0f;

    /// <summary>
    /// 光の柱の横スケール(縦スケールの最大値以外の時も)(一定)
    /// </summary>
    const float pillarScaleX = 3.0f;

    /// <summary>
    /// 光の玉の個数の最大値
    /// </summary>
    const int ballCountMax = 50;

    /// <summary>
    /// 光の玉の位置のX座標の最大値
    /// </summary>
    const float ballPosXMax = 450f;

    /// <summary>
    /// 光の玉の位置のY座標の最小値
    /// </summary>
    const float ballPosYMin = -640f;

    /// <summary>
    /// 光の玉の位置のY座標の最大値
    /// </summary>
    const float ballPosYMax = 800f;

    /// <summary>
    /// 光の玉の位置(画面の座標上の位置)のX座標のブロック数(一定)
    /// </summary>
    const int ballPosBlockNumX = 3;

    /// <summary>
    /// 光の玉の位置(画面の座標上の位置)のY座標のブロック数(一定)
    /// </summary>
    const int ballPosBlockNumY = 8;

    /// <summary>
    /// 光の玉の落下角度の最大値(デグリー)(一定)
    /// </summary>
    const float ballFallDegreeMax = 30f;

    /// <summary>
    /// 光の玉の落下速度の最小値(一定)
    /// </summary>
    const float ballFallVelocityMin = 40f;

    /// <summary>
    /// 光の玉の落下速度の最大値(一定)
    /// </summary>
    const float ballFallVelocityMax = 240f;

    /// <summary>
    /// 光の玉の拡縮の最小値(一定)
    /// </summary>
    const float ballScaleMin = 0.1f;

    /// <summary>
    /// 光の玉の拡縮の最大値(一定)
    /// </summary>
    const float ballScaleMax = 2f;

    /// <summary>
    /// 光の玉の拡縮の周期の最小値(一定)
    /// </summary>
    const float ballScalePeriodMin = 0.5f;

    /// <summary>
    /// 光の玉の拡縮の周期の最大値(一定)
    /// </summary>
    const float ballScalePeriodMax = 1.5f;

    /// <summary>
    /// 光の玉のフェードインの終了時間(一定)
    /// </summary>
    const float ballFadeinEndTime = 0.5f;

    /// <summary>
    /// 光の玉のフェードアウト開始時間(一定)
    /// </summary>
    const float ballFadeoutStartTime = 2.5f;

    /// <summary>
    /// 光の玉のフェードアウトの終了時間(一定)
    /// </summary>
    const float ballFadeoutEndTime = 3.0f;

    /// <summary>
    /// 光の玉に付随する光の個数の最大値
    /// </summary>
    const int sparkCountMax = 50;

    /// <summary>
    /// 光の玉に付随する光の角度変化の最大値(デグリー)(一定)
    /// </summary>
    const float sparkDegreeChangeMax = 20f;

    /// <summary>
    /// 光の玉に付随する光の角度変化の周期の最大値(一定)
    /// </summary>
    const float sparkDegreeChangePeriodMax = 1.0f;

    /// <summary>
    /// 光の玉に付随する光の落下速度の最小値(一定)
    /// </summary>
    const float sparkFallVelocityMin = 100f;

    /// <summary>
    /// 光の玉に付随する光の落下速度の最大値(一定)
    /// </summary>
    const float sparkFallVelocityMax = 240f;

    /// <summary>
    /// スプライトのデータ
    /// </summary>
    tk2dSpriteCollectionData spriteCollectionData;

    /// <summary>
    /// 必殺演出の対象ユニット
    /// </summary>
    UnitController unit;

    /// <summary>
    /// 演出の経過時間
    /// </summary>
    float effectTime;

    /// <summary>
    /// 背景色
    /// </summary>
    readonly Color bgColor = new Color(0.7137255f, 1f, 0.2f, 0f);

    /// <summary>
    /// 光の玉を作成したか
    /// </summary>
    bool isBallCreated = true;

    /// <summary>
    /// 演出終了
    /// </summary>
    bool isEnd = true;
    /// <summary>
    /// 演出終了
    /// </summary>
    public bool IsEnd
    {
        // Starts true and becomes false only at the end of StartEffect; Dispose sets it back, so
        // callers can poll it to learn when the run is over.
        get { return isEnd; }
    }

    /// <summary>
    /// 毎フレーム更新
    /// </summary>
    void Update()
    {
        //必殺演出終了済み
        if(isEnd == true)
        {
            // This also keeps Update idle before the first StartEffect. Worked timeline: at
            // effectTime 0.25 the fade-in rate is 0.5, giving background alpha 0.2 and pillar
            // scale Y 10.5; from 0.5 to 2.5 they hold at 0.4 and 20; at 2.75 the fade-out rate is
            // 0.5, giving alpha 0.2 on background and pillar, whose scale stays 20. The first
            // frame past 0.5 creates the balls and sparks and plays the ball sound, guarded by
            // isBallCreated.
            return;
        }

        //演出の経過時間
        effectTime += Time.deltaTime;

        //フェードイン
        if(effectTime < fadeinEndTime)
        {
            //演出の比率
            float rate = effectTime / fadeinEndTime;

            //背景スプライト
            if(bgSprite != null)
            {
                //背景色のアルファの新規値
                float bgSpriteAlpha = Mathf.Lerp(0f , fadeAlpha , rate);

                //背景の色を設定
                bgSprite.color = new Color(bgSprite.color.r , bgSprite.color.g , bgSprite.color.b , bgSpriteAlpha);
            }

            //光の柱のスプライト
            if (pillarSprite != null)
            {
                //光の柱の縦スケールの新規値
                float newPillarScaleY = Mathf.Lerp(pillarScaleYMin , pillarScaleYMax , rate);

                //光の柱のスケールを設定
                pillarSprite.scale = new Vector3(pillarScaleX , newPillarScaleY , 1f);
            }
        }

        //出現中
        else if(effectTime < fadeoutStartTime)
        {
            //背景スプライト
            if (bgSprite != null)
            {
                //背景の色を設定
                bgSprite.color = new Color(bgSprite.color.r , bgSprite.color.g , bgSprite.color.b , fadeAlpha);
            }

            //光の柱のスプライト
            if (pillarSprite != null)
            {
                //光の柱のスケールを設定
                pillarSprite.scale = new Vector3(pillarScaleX , pillarScaleYMax , 1f);
            }

            //光の玉,光を作成する
            if(isBallCreated == false)
            {
                //光の玉,光を作成
                CreateBallAndSpark();

                //光の玉のSEの再生
                PlayBallSe();

                //光の玉を作成したか
                isBallCreated = true;
            }
        }

        //フェードアウト
        else if(effectTime < fadeoutEndTime)
        {
            //演出の比率
            float rate = (effectTime - fadeoutStartTime) / (fadeoutEndTime - fadeoutStartTime);

            //アルファの新規値
            float alpha =Mathf.Lerp(fadeAlpha , 0f , rate);

            //背景スプライト
            if (bgSprite != null)
            {
                //背景色のアルファの新規値
                bgSprite.color = new Color(bgSprite.color.r , bgSprite.color.g , bgSprite.color.b , alpha);
            }

            //光の柱のスプライト
            if (pillarSprite != null)
            {
                //光の柱の色を設定
                pillarSprite.color = new Color(pillarSprite.color.r , pillarSprite.color.g , pillarSprite.color.b , alpha);
            }
        }

        //演出終了
        else
        {
            //演出終了
            StopEffect();
        }
    }

    /// <summary>
    /// 光の玉,光を作成
    /// </summary>
    void CreateBallAndSpark()
    {
        //Y座標ブロックあたりの光の玉の個数
        var ballCountPerBlockY = (float)(ballCountMax / ballPosBlockNumY);

        //光の玉位置のX座標ブロック間隔
        var ballPosBlockWidthX = ballPosXMax * 2f / ballPosBlockNumX;

        //光の玉位置のY座標ブロック間隔
        var ballPosBlockWidthY = (ballPosYMax - ballPosYMin) / ballPosBlockNumY;

        //光の玉を作成
        for(int i = 0 ; i < ballCountMax ; ++ i)
        {
            //光の玉オブジェクトを取得
            GameObject ballObj = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.Co010LightBall);    //共通のオブジェクトなのでEffectで統一
            // Balls are spread over a 3-by-8 grid spanning x -450..450 and y -640..800, each block
            // 300 wide (900/3) and 180 tall (1440/8). Column is i mod 3; row is i divided by
            // ballCountPerBlockY, which is 6 because 50/8 is integer division before the cast,
            // then rounded. For i = 4 that is column 1 (x -150..150) and row round(0.67) = 1 (y
            // -460..-280), and the ball gets a random spot inside that block. A null from the pool
            // ends ball creation.
            if( ballObj == null )
            {
                break;
            }

            //光の玉コントローラを取得
            SkillCo010LightBallController ballController
                = ballObj.GetComponent<SkillCo010LightBallController>();
            // A ball without its controller could not be driven or handed back later, so it goes
            // straight back to the pool and creation stops.
            if( ballController == null )
            {
                //プールから破棄
                GameFactory.Instance.DestroySpriteEffect(ballObj , SpriteEffectType.Co010LightBall);

                //途中終了
                break;
            }

            //レイヤを設定
            GameUtility.ChangeLayersRecursively(ballObj , "Game");

            //光の玉を光の柱のエフェクト階層オブジェクトの子に設定
            ballObj.transform.SetParent(gameObject.transform);

            //光の玉の位置の座標ブロック(0～(ballPosBlockNumX-1))
            int ballPosBlockNumIndexX = i % ballPosBlockNumX;

            //光の玉の位置の座標ブロック
            int ballPosBlockNumIndexY = (int)Mathf.Round(i / ballCountPerBlockY);

            //光の玉の位置の座標ブロックの範囲(X座標)
            var ballPosBlockRangeX = new
            {
                Left    = -ballPosXMax + (ballPosBlockWidthX * ballPosBlockNumIndexX) ,
                Right   = -ballPosXMax + (ballPosBlockWidthX * ballPosBlockNumIndexX) + ballPosBlockWidthX ,
            };

            //光の玉の位置の座標ブロックの範囲(Y座標)
            var ballPosBlockRangeY = new
            {
                Bottom   = ballPosYMin + (ballPosBlockWidthY * ballPosBlockNumIndexY) ,
                Top     = ballPosYMin + (ballPosBlockWidthY * ballPosBlockNumIndexY) + ballPosBlockWidthY ,
            };

            //光の玉の位置(画面の座標上)
            float ballPosX = Random.Range(ballPosBlockRangeX.Left , ballPosBlockRangeX.Right);
            // The fall direction is a random angle within ±30° of straight down, and velocity is
            // (sin a, -cos a) times a speed in 40..240; e.g. a = 30° at speed 200 gives about
            // (100, -173). Each ball also gets independent X and Y scales in 0.1..2 and a pulse
            // period of 0.5..1.5 s, and its hide callback returns that same object to the
            // Co010LightBall pool.
            float ballPosY = Random.Range(ballPosBlockRangeY.Bottom , ballPosBlockRangeY.Top);

            //光の玉の位置
            var ballPos =new Vector3(ballPosX, ballPosY , basePosZ);

            //光の玉の落下角度(ラジアン)
            float ballFallRadian = Random.Range(-ballFallDegreeMax , ballFallDegreeMax) * (Mathf.PI / 180f);

            //光の玉の落下速度
            float ballFallVelocity = Random.Range(ballFallVelocityMin , ballFallVelocityMax);

            //光の玉の落下速度
            var ballVelocity = new Vector3(
                Mathf.Sin(ballFallRadian) * ballFallVelocity ,
                -Mathf.Cos(ballFallRadian) * ballFallVelocity ,
                0.0f
            );

            //光の玉の拡縮(X軸)
            float ballScaleX = Random.Range(ballScaleMin , ballScaleMax);

            //光の玉の拡縮(Y軸)
            float ballScaleY = Random.Range(ballScaleMin , ballScaleMax);

            //光の玉の拡縮の周期
            float ballScalePeriod = Random.Range(ballScalePeriodMin , ballScalePeriodMax);

            //光の玉が非表示になった時に呼び出されるコールバック
            System.Action whenHideCallback = new System.Action(() =>
            {
                //プールから破棄
                GameFactory.Instance.DestroySpriteEffect(ballObj , SpriteEffectType.Co010LightBall);
            });

            //光の玉コントローラにパラメータを渡す
            ballController.Build(
                spriteCollectionData , 
                whenHideCallback , 
                ballPos , 
                ballVelocity , 
                ballScaleX , 
                ballScaleY , 
                ballScalePeriod , 
                ballFadeinEndTime , 
                ballFadeoutStartTime , 
                ballFadeoutEndTime
            );
        }

        //光を作成
        for(int i = 0 ; i < sparkCountMax ; ++ i)
        {
            //光オブジェクトを取得
            GameObject sparkObj = GameFactory.Instance.CreateEffect(GameEffect.Co010SkillSpark);   //必殺のオブジェクトなのでskillで統一
            // Sparks reuse the ball grid, so spark i starts in the same block as ball i but at its
            // own random point. A null from the effect pool ends spark creation.
            if (sparkObj == null)
            {
                break;
            }

            //光コントローラを取得
            var sparkController = sparkObj.GetComponent<SkillCo010LightSparkController>();
            // A pooled spark without a controller gets one added; only if that also fails is the
            // object returned and the loop ended.
            if (sparkController == null)
            {
                //光コントローラを追加
                sparkController = sparkObj.AddComponent<SkillCo010LightSparkController>();
                if (sparkController == null)
                {
                    //プールから破棄
                    GameFactory.Instance.DestroyEffect(sparkObj);

                    //途中終了
                    break;
                }
            }

            //レイヤを設定
            GameUtility.ChangeLayersRecursively(sparkObj, "Game");

            //光を光の柱のエフェクト階層オブジェクトの子に設定
            sparkObj.transform.SetParent(gameObject.transform);

            //光の玉位置の座標ブロック(0～(ballPosBlockNumX-1))
            int ballPosBlockNumIndexX = i % ballPosBlockNumX;

            //光の玉位置の座標ブロック
            int ballPosBlockNumIndexY = (int)Mathf.Round(i / ballCountPerBlockY);

            //光の玉の位置の座標ブロックの範囲(X座標)
            var ballPosBlockRangeX = new
            {
                Left    = -ballPosXMax + (ballPosBlockWidthX * ballPosBlockNumIndexX) ,
                Right   = -ballPosXMax + (ballPosBlockWidthX * ballPosBlockNumIndexX) + ballPosBlockWidthX ,
            };

            //光の玉の位置の座標ブロックの範囲(Y座標)
            var ballPosBlockRangeY = new
            {
                Bottom   = ballPosYMin + (ballPosBlockWidthY * ballPosBlockNumIndexY) ,
                Top     = ballPosYMin + (ballPosBlockWidthY * ballPosBlockNumIndexY) + ballPosBlockWidthY ,
            };

            //光の玉の位置(画面の座標上)
            float ballPosX = Random.Range(ballPosBlockRangeX.Left , ballPosBlockRangeX.Right);
            // Each spark starts at an angle within ±30°, falls at 100..240, swings its angle by up
            // to 20° with a period of at most 1 s, and is passed fadeoutEndTime (3 s); its hide
            // callback hands it back to the effect pool.
            float ballPosY = Random.Range(ballPosBlockRangeY.Bottom , ballPosBlockRangeY.Top);

            //光の玉の位置
            var ballPos =new Vector3(ballPosX, ballPosY , basePosZ);

            //光の玉に付随する光の初期角度(デグリー)
            float sparkFallInitDegree = Random.Range(-ballFallDegreeMax , ballFallDegreeMax);

            //光の玉に付随する光の落下速度
            float sparkFallVelocity = Random.Range(sparkFallVelocityMin , sparkFallVelocityMax);

            //光が隠れた時に呼び出されるコールバック
            System.Action whenHideCallback = new System.Action(() =>
            {
                //プールから破棄
                GameFactory.Instance.DestroyEffect(sparkObj);
            });

            //光コントローラにパラメータを渡す
            sparkController.Build(
                spriteCollectionData ,
                whenHideCallback ,
                ballPos ,
                sparkFallInitDegree ,
                ballFallDegreeMax ,
                sparkFallVelocity ,
                sparkDegreeChangeMax ,
                sparkDegreeChangePeriodMax ,
                fadeoutEndTime
            );
        }
    }

    /// <summary>
    /// エフェクト開始
    /// </summary>
    public void StartEffect(int _assetId ,UnitController _unit , tk2dCustomCamera _camera)
    {
        //リセット
        Dispose();

        //コンポーネント有効化
        gameObject.SetActive(true);

        //データID
        assetId = _assetId;

        //対象ユニット
        unit = _unit;

        //必殺演出データを取得
        skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);
        // With no skill object, no sprite collection or sound clips are read here; pillarSe and
        // ballSe stay null from Dispose, so no sounds play, while the background and pillar are
        // still built.
        if(skillObj != null)
        {
            //スプライトコレクションのデータ
            spriteCollectionData = skillObj.GetComponentInChildren<tk2dSpriteCollectionData>();

            //SEのデータ
            AudioSource[] audioSources = skillObj.GetComponents<AudioSource>();
            if(audioSources != null)
            {
                //SE分ループ
                for(int i = 0 ; i < audioSources.Length ; ++ i)
                {
                    //SE
                    AudioSource se = audioSources[i];
                    // Sources without a clip are skipped, and clips are told apart only by their
                    // exact names, so a renamed clip silently loses its sound.
                    if( se == null || se.clip == null)
                    {
                        continue;
                    }

                    //SEの名前(括弧で括られたSE以外の文字形式)
                    string seName = se.clip.name;

                    //光の柱のSE
                    if( seName == "co010_se_skill01")
                    {
                        // If several sources carry the same name, the last one in the array wins.
                        pillarSe = se.clip;
                    }

                    //光の玉のSE
                    if( seName == "co010_se_skill02" )
                    {
                        ballSe = se.clip;
                    }
                }
            }
        }

        //背景のプレハブが設定されている
        if(bgPfb != null)
        {
            //背景オブジェクトを作成
            bgObj = GameObject.Instantiate(bgPfb);

            //背景オブジェクトがある
            if(bgObj != null)
            {
                //背景オブジェクトの名称を変更
                bgObj.name = "bg";

                //レイヤを設定
                GameUtility.ChangeLayersRecursively(bgObj , "Game");

                //背景オブジェクトをこのエフェクト階層オブジェクトの子に設定
                bgObj.transform.SetParent(gameObject.transform);

                //背景オブジェクトの位置を設定
                bgObj.transform.localPosition = new Vector3(0f , 0f , basePosZ);

                //背景オブジェクトのスプライトを取得
                bgSprite = bgObj.GetComponent<tk2dSlicedSprite>();
                // The default size is 900 by 1600; with a camera it is the camera's
                // ScaledResolution plus 100 on each axis (sparkFallVelocityMin), e.g. 720 by 1280
                // becomes 820 by 1380. bgColor has zero alpha, so the background stays unseen
                // until Update fades it in.
                if(bgSprite != null)
                {
                    //背景のサイズの初期値
                    float initBgSizeX = MAX_SCREEN_SIZE_X;
                    float initBgSizeY = MAX_SCREEN_SIZE_Y;

                    //カメラのデータが設定されている
                    if (_camera != null)
                    {
                        //カメラの設定サイズ
                        Vector2 cameraSize = _camera.ScaledResolution;

                        //背景のサイズを再計算
                        initBgSizeX =  cameraSize.x + sparkFallVelocityMin;
                        initBgSizeY =  cameraSize.y + sparkFallVelocityMin;
                    }

                    //背景のサイズを設定
                    bgSprite.dimensions = new Vector2(initBgSizeX , initBgSizeY);

                    //背景色のを設定
                    bgSprite.color = bgColor;
                }
            }
        }

        //光の柱のプレハブが設定されている
        if (pillarPfb != null)
        {
            //光の柱オブジェクトを作成
            pillarObj = GameObject.Instantiate(pillarPfb);

            //光の柱オブジェクトがある
            if (pillarObj != null)
            {
                //光の柱オブジェクトの名称を変更
                pillarObj.name = "pillar";

                //レイヤを設定
                GameUtility.ChangeLayersRecursively(pillarObj , "Game");

                //光の柱オブジェクトをユニットの下層エフェクトルートの子に設定
                pillarObj.transform.SetParent(unit.GetBottomEffectRoot().transform);

                //光の柱オブジェクトの位置を設定
                pillarObj.transform.localPosition = new Vector3(0f , 0f , basePosZ);

                //光の柱オブジェクトのスプライトを取得
                pillarSprite = pillarObj.GetComponent<tk2dSlicedSprite>();
                // The pillar is parented to the unit's bottom effect root, not to this object, so
                // it moves with the unit and Dispose has to destroy it on its own; unit must be
                // non-null whenever pillarPfb is set. The 64 by 64 sprite is anchored at its lower
                // centre, so the Y scale growing from 1 to 20 in Update stretches it upward from
                // the unit's base.
                if (pillarSprite != null)
                {
                    //光の柱のスプライトを設定
                    pillarSprite.SetSprite(spriteCollectionData , "co010_e_skill01");

                    //光の柱のサイズを設定
                    pillarSprite.dimensions = new Vector2(64f , 64f);

                    //光の柱の中心を設定
                    pillarSprite.anchor = tk2dBaseSprite.Anchor.LowerCenter;

                    //光の柱のスケールを設定
                    pillarSprite.scale = Vector3.one;
                }
            }
        }

        //光の柱のSE
        if (pillarSe != null)
        {
            //光の柱のSEの再生
            SoundManager.Instance.PlayOneShot(pillarSe);
        }

        //演出の経過時間
        effectTime = 0f;

        //光の玉,光を作成したか
        isBallCreated = false;

        //必殺演出終了フラグ
        isEnd = false;
    }

    /// <summary>
    /// エフェクト停止
    /// </summary>
    public void StopEffect()
    {
        //必殺演出終了フラグ
        isEnd = false;

        //リセット
        Dispose();
    }

    /// <summary>
    /// リセット
    /// </summary>
    void Dispose()
    {
        //光の柱のSE
        pillarSe = null;

        //光の玉のSE
        ballSe = null;

        //背景オブジェクトがある
        if (bgObj != null)
        {
            //背景オブジェクトのスプライト
            bgSprite = null;

            //背景オブジェクトを削除
            Object.Destroy(bgObj);

            //背景オブジェクト
            bgObj = null;
        }

        //光の柱オブジェクトがある
        if (pillarObj != null)
        {
            //光の柱の中心を設定
            pillarSprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;

            //光の柱オブジェクトのスプライト
            pillarSprite = null;

            //光の柱オブジェクトを削除
            Object.Destroy(pillarObj);

            //光の柱のオブジェクト
            pillarObj = null;
        }

        //必殺演出データが設定済み
        if(skillObj != null && assetId != 0)
        {
            //解放
            UnitFactory.Instance.DestroySkillObject(assetId , skillObj);
        }
        // Clearing skillObj and assetId even when nothing was released makes a second Dispose
        // leave the asset alone, so StartEffect can always call Dispose first; assetId 0 counts as
        // nothing loaded. Deactivating the object stops Update, and StartEffect turns it back on
        // right after its own Dispose call.
        skillObj = null;
        assetId = 0;

        //必殺演出終了フラグ
        isEnd = true;

        //コンポーネント無効化
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 光の玉のSEの再生
    /// </summary>
    void PlayBallSe()
    {
        //光の玉が設定済み
        if( ballSe != null )
        {
            //光の玉のSEの再生
            SoundManager.Instance.PlayOneShot(ballSe);
        }
    }
}
