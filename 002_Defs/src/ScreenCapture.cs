/*
 * Captures what the main camera renders into a new Texture2D whose size is held under a memory
 * budget. Captuer asks getScreenReSize for the largest of 32 screen-proportional sizes that fits
 * the budget, caps the height at 2048 and rounds both sides to the nearest power of two. It then
 * renders Camera.main once into a temporary RenderTexture of that size and copies the pixels back
 * with ReadPixels. Exceptions are swallowed, and the temporary render target is destroyed whenever
 * one was created.
 */
using System;
using UnityEngine;

/// <summary>
/// スクリーンキャプチャ
/// 
/// 下記のように使う
/// 
/// // スクリーンキャプチャ
/// Texture2D tex = ScreenCapture.Captuer();
/// // キャプチャ失敗
/// if (tex == null)
///     return;
/// // キャプチャ画像をスプライトに貼る
/// this.SpriteRenderer.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height),
///                                 new Vector2(0.5f, 0.5f), GameManager.Instance.ScreenWidth / tex.width);
/// </summary>
public class ScreenCapture
{
    /// <summary>
    /// 作成するテクスチャ画像の長さの最大値
    /// </summary>
    private const int TEX_SIZE_MAX = 2048;
    /// <summary>
    /// 画像作成時に使用する奥行のメモリ使用量
    /// </summary>
    private const int TEX_DEPTH = 24;
    /// <summary>
    /// 生成に使用するテクスチャの最大メモリ
    /// 6M = 6 * 1024 * 1024
    /// </summary>
    private const int TEX_LIMIT_MEMSIZE = 6291456;

    /// <summary>
    /// 画面キャプチャ
    /// </summary>
    /// <param name="_texMemoryLimitSize">取得に使うメモリ上限</param>
    /// <returns></returns>
    public static Texture2D Captuer(int _texMemoryLimitSize = TEX_LIMIT_MEMSIZE)
    {
        Texture2D outTex = null;
        RenderTexture rt = null;

        try
        {
            float scrW = GameManager.Instance.GetScaledScreen().x; // キャプチャする画面の横幅
            float scrH = GameManager.Instance.GetScaledScreen().y; // キャプチャする画面の縦幅

            // メモリ負荷軽減のため、上限サイズで収まるように試算する
            Vector2 texSize = getScreenReSize(_texMemoryLimitSize, TEX_DEPTH, new Vector2(scrW, scrH));

            // その他の画面サイズ制限
            if (texSize.y > TEX_SIZE_MAX)
            {
                // When the height still exceeds 2048, it is set to 2048 and the width is rescaled
                // to keep the aspect ratio. The width on its own is never capped.
                float ratio = texSize.x / texSize.y;
                texSize.y = TEX_SIZE_MAX;
                texSize.x = (int)(ratio * texSize.y);
            }

            // テクスチャのフォーマットの設定
            TextureFormat texFormat = TextureFormat.RGB24;       // フォーマット

            // テクスチャ奥行
            int texDepth = TEX_DEPTH;

            // ClosestPowerOfTwo can round up as well as down, so the texture may end up larger or
            // smaller than the chosen size and its aspect ratio can change. For example, 1920x1080
            // becomes 2048x1024.
            int texW = Mathf.ClosestPowerOfTwo((int)texSize.x); // texSize.xに最も近い2の累乗
            int texH = Mathf.ClosestPowerOfTwo((int)texSize.y); // texSize.yに最も近い2の累乗

            // テクスチャの作成
            outTex = new Texture2D(texW, texH, texFormat, false);
            if (outTex == null)
            {
                return null;
            }

            // render texture(レンダーテクスチャ)の初期化
            rt = new RenderTexture(outTex.width, outTex.height, texDepth);
            if(rt == null)
            {
                return null;
            }
            if(Camera.main == null)
            {
                return null;
            }

            // カメラで写した物をキャプチャ
            RenderTexture oldRt = Camera.main.targetTexture;
            // The camera's previous target is restored straight after the single manual Render, so
            // later frames draw where they did before.
            Camera.main.targetTexture = rt;
            Camera.main.Render();
            Camera.main.targetTexture = oldRt;

            // キャプチャ結果を読み取り
            RenderTexture.active = rt;
            // ReadPixels copies from the active RenderTexture into the texture's CPU copy, and
            // Apply uploads the result. The read covers the full texture because rt was created at
            // the same size.
            outTex.ReadPixels(new Rect(0, 0, outTex.width, outTex.height), 0, 0);
            outTex.Apply();
        }
        catch(Exception)
        {
        }
        finally
        {
            // This also runs on the early returns inside the try. When rt exists, only rt is
            // destroyed and outTex is kept for the caller. outTex is destroyed, and null returned,
            // only when no rt was made. Resetting RenderTexture.active leaves no reference to the
            // destroyed target.
            if(rt != null)
            {
                UnityEngine.Object.Destroy(rt);
                rt = null;
            }
            else if (outTex != null)
            {
                UnityEngine.Object.Destroy(outTex);
                outTex = null;
            }

            RenderTexture.active = null;
        }

        return outTex;
    }

    /// <summary>
    /// 作成するテクスチャ画像サイズの取得
    /// 
    /// 作成するテクスチャ画像は以下の条件で取得する
    /// ・テクスチャ画像で使用する※1メモリの上限サイズ内に収まる
    /// ・画面サイズを32分割した段階の中で最も大きいものを選ぶ
    /// ・テクスチャ画像の横幅と縦幅の比率が画面サイズから逸脱しない
    /// 
    /// ※1:テクスチャ画像のメモリ使用量・・・テクスチャ画像のレンダリング深度で使用するメモリ量
    ///                                        （1024×1024×24bitのレンダリング深度の場合、メモリ使用量約3Mになる）
    /// </summary>
    /// <param name="_texLimitSize">テクスチャ画像の使用メモリ上限</param>
    /// <param name="_depth">テクスチャ作成時のビット深度（tex1点辺りの情報量）</param>
    /// <param name="_scr">画面サイズ</param>
    /// <returns>取得に成功した場合はテクスチャ画像のサイズ(x, y) 失敗した場合は画面サイズ(x, y)</returns>
    private static Vector2 getScreenReSize(int _texLimitSize, int _depth, Vector2 _scr)
    {
        // The screen is divided into 32 equal steps, where step i is (i+1)/32 of each side
        // truncated to integers, so every candidate keeps the screen's proportions.
        var comboList = new System.Collections.Generic.List<Vector2>();
        for (int i = 0; i < 32; ++i)
        {
            var iw = _scr.x / 32.0f;
            var ih = _scr.y / 32.0f;

            int x = (int)(iw * (i + 1));
            int y = (int)(ih * (i + 1));
            comboList.Add(new Vector2(x, y));
        }

        // selectCombo stays -1 when no step fits the limit or every cost is zero, and in that case
        // the unreduced screen size is returned.
        int selectCombo = -1;
        int selectCost = 0;
        // Cost is pixels times bytes per pixel, which is _depth / 8, or 3 for 24. The largest cost
        // at or under the limit wins. For 1920x1080 the last step costs 1920*1080*3 = 6220800,
        // which is under 6291456, so the full screen size is chosen.
        for (int i = 0; i < comboList.Count; ++i)
        {
            // 奥行きと縦横の積が使用メモリ
            int cost = (int)comboList[i].x * (int)comboList[i].y * (_depth / 8);
            // メモリが許容値を切ってることを判定
            if (cost <= _texLimitSize)
            {
                // かつ、最長最大サイズ
                if (cost > selectCost)
                {
                    selectCombo = i;
                    selectCost = cost;
                }
            }
        }

        // 上限内に収まる組み合わせがない
        if (selectCombo == -1)
            return _scr;

        return comboList[selectCombo];
    }
}
