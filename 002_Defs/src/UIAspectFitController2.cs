/*
 * Stretches a prefab's layout to the device aspect. SetFit, called from Awake and Reset, compares
 * the screen's height-to-width ratio (minus the safe-area status bar offset) with the target
 * resolution's ratio. When the screen is taller, it adds an extra height, or half of it, to the
 * sprites, positions, anchor offsets, cameras and colliders listed in the serialized arrays, then
 * reshapes both back buttons. Otherwise it hands over to SetWidthFit, which widens sprites
 * instead. Every change is added to current values, so a second SetFit on the same objects stacks
 * it.
 */
using UnityEngine;

/// <summary>
/// アスペクトに応じて画面の縦を広げる処理
/// 基本的にScene上で変更はないが、
/// 定義はPrefabのがわで行う
/// </summary>
public class UIAspectFitController2 : MonoBehaviour
{

    /// <summary>
    /// フィットさせるSlicedSpriteのGameObject
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] SlicedSprites;
    /// <summary>
    /// アスペクトフィット分調整が必要なGameObject
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] TopObjects;
    /// <summary>
    /// アスペクトフィット分調整が必要なGameObject
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] BottomObjects;
    /// <summary>
    /// フィットさせるCameraObject
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] CameraObjects;
    /// <summary>
    /// フィットさせるCameraObject(TopAnchorの時に操作させる)
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] TopCameraObjects;
    /// <summary>
    /// フィットさせるCameraObject(BottomAnchorの時に操作させる)
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] BottomCameraObjects;
    /// <summary>
    /// フィットさせるBoxColliderObject
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] BoxColliderObjects;
    /// <summary>
    /// アスペクトフィット分上空するのが必要なGameObject(AnchorUpperCenter)
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] MoveUpAnchorObjects;
    /// <summary>
    /// アスペクトフィット分It is necessary to lower Center Top Objects
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] CenterTopObjects;
    /// <summary>
    /// アスペクトフィット分It is necessary to lower Center Top Anchor Objects
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] TopAnchorObjects;
    /// <summary>
    /// フィットさせるCameraObject(Centerの時に操作させる)
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] CenterCameraObjects;
    /// <summary>
    /// フィットさせるCameraObject(CenterAnchorの時に操作させる)
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] CenterAnchorObjects;
    /// <summary>
    /// 横フィットさせるSlicedSpriteのGameObject
    /// 自分自身は見ないので、子以下に記載しておくこと
    /// </summary>
    [SerializeField] private GameObject[] widthFitSlicedSprites;
    /// <summary>
    /// 右戻るボタンの背景
    /// </summary>
    [SerializeField] private GameObject rightBackButtonBase;
    /// <summary>
    /// 右戻るボタンの画像
    /// </summary>
    [SerializeField] private GameObject rightBackBUttonImage;
    /// <summary>
    /// 左戻るボタンの背景
    /// </summary>
    [SerializeField] private GameObject leftBackButtonBase;
    /// <summary>
    /// 左戻るボタンの画像
    /// </summary>
    [SerializeField] private GameObject leftBackBUttonImage;
    /// <summary>
    /// 戻るボタンを距離に応じて押しやで位置を調整できるが
    /// Appleが想定しない比率（2：3）の時に空いた距離を1とカウントされた場合
    /// 端末によって空いてしまう距離の差分にかかる係数 
    /// </summary>
    [SerializeField] private float backButtonOffsetH = 20f;

    private static readonly string TAG = "UIAspectFitController2";

    // 変更をPrefabに対して行った場合にCallされる処理
    public void Reset()
    {
        SetFit();
    }
    // 読み込まれた直後に実行される処理
    void Awake()
    {
        SetFit();
    }

    /// <summary>
    /// フィットをかける処理
    /// </summary>
    private void SetFit()
    {
       
        //現在のスクリーンサイズ
        Vector2 CurrentScreen = GameManager.Instance.GetScreen();
        //テクスチャを用意した時のスクリーンサイズ
        Vector2 Default = GameManager.Instance.targetResolution;
        //セーフエリアを考慮した場合のステータスバーの高さ
        float statusBarHeight = UIDeviceStatusBarHelper.Offset;
        //エリアを考慮した場合
        //Aspectを考慮した時のDefaultAspectとしてのDefault
        float DefaultAspect = Default.y / Default.x;
        //Aspectを考慮した時のCurrentAspectとしてのCurrentScreen
        float ScreenAspect = (CurrentScreen.y - statusBarHeight) / CurrentScreen.x;

       
        //「CameraSizeの高さ / CameraSizeの横幅」
        //　　> 「スクリーンの高さ / スクリーンの横幅」
        //の場合は実行
        if (ScreenAspect > DefaultAspect)
        {
            //拡張する額の算出
            float OriginHeight = Default.y;
            // ConvertWidth is actually a height: the one the target width would need at the
            // screen's aspect. With a 640×960 target, a 750×1334 screen and statusBarHeight 44,
            // ScreenAspect is 1290/750 = 1.72, ConvertWidth 1100.8 and AspectDifference 140.8.
            float ConvertWidth = Default.x * ScreenAspect;
            float AspectDifference = ConvertWidth - OriginHeight;

            // DiffHalf is used because centred content grows equally up and down; 70.4 in the
            // example.
            float DiffHalf = AspectDifference * 0.5f;
            // Converts the status bar height from screen units to target units by the
            // ConvertWidth/CurrentScreen.y ratio: 44 × 1100.8 / 1334 ≈ 36.31.
            float StatusBarAspect = statusBarHeight * ConvertWidth / CurrentScreen.y;


            //TextureSize/CameraSizeを超えた時に拡張するようなSprite
            foreach (GameObject SlicedSprite in SlicedSprites)
            {
                // Unassigned array slots are skipped here and in every loop below. The component
                // lookups that follow are not checked.
                if (SlicedSprite == null)
                {
                    continue;
                }
                tk2dSlicedSprite sprite = SlicedSprite.GetComponent<tk2dSlicedSprite>();
                Vector2 dimensions = sprite.dimensions;
                // Sprites grow by the whole AspectDifference, since they span both the top and
                // bottom extra bands.
                sprite.dimensions = new Vector2(dimensions.x, dimensions.y + AspectDifference);
            }

            //アスペクトの差分移動させる必要があるGameObject
            foreach (GameObject TopObject in TopObjects)
            {
                if (TopObject == null)
                {
                    continue;
                }
                //Texture上の座標から考えるとアスペクト比は関係なく入力したのとみなす
                Vector3 localPosition = TopObject.transform.localPosition;
                // Top objects go up by half the growth but back down by the converted bar height,
                // so they stay below it: 70.4 − 36.31 ≈ 34.09.
                TopObject.transform.localPosition = new Vector3(
                    localPosition.x, localPosition.y + DiffHalf - StatusBarAspect, localPosition.z);
            }

            //カメラ以下に属するAnchorUpperCenterは別で行う必要がある
            foreach (GameObject Child in MoveUpAnchorObjects)
            {
                if (Child == null)
                {
                    continue;
                }
                tk2dCustomCameraAnchor tk2dAnchor = Child.GetComponent<tk2dCustomCameraAnchor>();
                // Unlike TopObjects, these anchor offsets get no status bar correction.
                tk2dAnchor.offset = new Vector2(tk2dAnchor.offset.x, tk2dAnchor.offset.y + DiffHalf);
            }

            //アスペクトの差分移動させる必要があるGameObject(下揃え版)
            foreach (GameObject BottomObject in BottomObjects)
            {
                if (BottomObject == null)
                {
                    continue;
                }
                Vector3 localPosition = BottomObject.transform.localPosition;
                // Mirror of the top case: down by half the growth plus the converted bar height, ≈
                // 106.71 in the example.
                BottomObject.transform.localPosition = new Vector3(
                    localPosition.x, localPosition.y - DiffHalf - StatusBarAspect, localPosition.z);
            }


            //TextureSize/CameraSizeを超えた時に拡張するためのCamera操作
            foreach (GameObject CameraObject in CameraObjects)
            {
                if (CameraObject == null)
                {
                    continue;
                }
                tk2dCustomCamera tk2dCamera = CameraObject.GetComponent<tk2dCustomCamera>();
                // The forced height grows by AspectDifference, and the offset passed in is
                // DefOffset, not the current offset.
                Vector2 forceResolution = tk2dCamera.forceResolution;
                //ここで引っ張ってくる値は 非純粋関数なので注意する必要があり
                //Prefab同士の共有をしている場合は同じProjection Sizeの所を使用すること
                tk2dCamera.SetForceResolution(forceResolution.x, forceResolution.y + AspectDifference, tk2dCamera.DefOffset.x, tk2dCamera.DefOffset.y);
            }


            foreach (GameObject TopCameraObject in TopCameraObjects)
            {
                if (TopCameraObject == null)
                {
                    continue;
                }
                tk2dCustomCamera tk2dCamera = TopCameraObject.GetComponent<tk2dCustomCamera>();
                Vector2 DefOffset = tk2dCamera.DefOffset;
                // Offsets are computed from DefOffset rather than the camera's current offset, so
                // these cameras move up by DiffHalf from their default.
                tk2dCamera.SetOffset(DefOffset.x, DefOffset.y + DiffHalf);
            }

            foreach (GameObject BottomCameraObject in BottomCameraObjects)
            {
                if (BottomCameraObject == null)
                {
                    continue;
                }
                tk2dCustomCamera tk2dCamera = BottomCameraObject.GetComponent<tk2dCustomCamera>();
                Vector2 DefOffset = tk2dCamera.DefOffset;
                // Bottom-anchored cameras move the opposite way, down by DiffHalf from DefOffset.
                tk2dCamera.SetOffset(DefOffset.x, DefOffset.y - DiffHalf);
            }

            //タップ可能範囲を伸ばす
            foreach (GameObject BoxColliderObject in BoxColliderObjects)
            {
                if (BoxColliderObject == null)
                {
                    continue;
                }

                //colliderの設定
                BoxCollider boxCollider = BoxColliderObject.GetComponent<BoxCollider>();
                Vector3 size = boxCollider.size;
                // Colliders grow like the sliced sprites, so the tappable area keeps covering the
                // stretched image.
                boxCollider.size = new Vector3(size.x, size.y + AspectDifference, size.z);
            }


            //アスペクトの差分移動させる必要があるGameObject
            //このGameObjectは画像の重なった部分
            foreach (GameObject CenterTopObject in CenterTopObjects)
            {
                if (CenterTopObject == null)
                {
                    continue;
                }
                Vector3 localPosition = CenterTopObject.transform.localPosition;
                // This uses half of the raw statusBarHeight, not the converted StatusBarAspect,
                // together with DiffHalf.
                CenterTopObject.transform.localPosition = new Vector3(
                    localPosition.x, localPosition.y + DiffHalf - statusBarHeight * 0.5f, localPosition.z);
            }

            //カメラ以下に属するAnchorUpperCenterは別で行う必要がある
            foreach (GameObject Child in TopAnchorObjects)
            {
                if (Child == null)
                {
                    continue;
                }
                tk2dCustomCameraAnchor tk2dAnchor = Child.GetComponent<tk2dCustomCameraAnchor>();
                // Top anchors move down by the whole raw statusBarHeight only; the aspect
                // difference plays no part here.
                tk2dAnchor.offset = new Vector2(
                    tk2dAnchor.offset.x, tk2dAnchor.offset.y - statusBarHeight);
            }

            foreach (GameObject Child in CenterCameraObjects)
            {
                if (Child == null)
                {
                    continue;
                }
                tk2dCustomCamera tk2dCamera = Child.GetComponent<tk2dCustomCamera>();
                Vector2 DefOffset = tk2dCamera.DefOffset;
                // Centre cameras shift by half the raw bar height from DefOffset, with no aspect
                // term.
                tk2dCamera.SetOffset(DefOffset.x, DefOffset.y - statusBarHeight * 0.5f);
            }

            foreach (GameObject Child in CenterAnchorObjects)
            {
                if (Child == null)
                {
                    continue;
                }
                tk2dCustomCameraAnchor tk2dAnchor = Child.GetComponent<tk2dCustomCameraAnchor>();
                // Same half-bar shift as the centre cameras, applied to anchor offsets instead.
                tk2dAnchor.offset = new Vector2(
                    tk2dAnchor.offset.x, tk2dAnchor.offset.y - statusBarHeight * 0.5f);
            }

            //戻るボタンのオブジェクトでCameraに対してを当たる想定
            float clampOffset = (CurrentScreen.y / CurrentScreen.x - 1.5f) * backButtonOffsetH / 0.275f;


            //戻るボタンのタップ範囲が縦に引っ張った時に追従してないので変更
            if (rightBackButtonBase != null && rightBackBUttonImage != null)
            {
                //colliderの設定
                tk2dSlicedSprite slicedSprite = rightBackButtonBase.GetComponent<tk2dSlicedSprite>();
                Vector2 size = slicedSprite.dimensions;
                // clampOffset is (full screen height/width − 1.5) × backButtonOffsetH / 0.275,
                // ignoring the status bar. With 750×1334 and the default 20 it is 0.2787 × 20 /
                // 0.275 ≈ 20.27, so the base grows by 140.8 − 20.27 ≈ 120.53. On screens taller
                // than 3:2 it trims the growth.
                slicedSprite.dimensions = new Vector2(size.x, size.y + AspectDifference - clampOffset);

                //位置調整
                Vector3 localPosition = rightBackButtonBase.transform.localPosition;
                rightBackButtonBase.transform.localPosition = new Vector3(
                    localPosition.x, localPosition.y + DiffHalf + clampOffset * 0.5f, localPosition.z);

                //画像位置の微調整
                Vector3 localPosition2 = rightBackBUttonImage.transform.localPosition;
                rightBackBUttonImage.transform.localPosition = new Vector3(
                    localPosition2.x, 0, localPosition2.z);

                //colliderの設定
                BoxCollider imageCollider = rightBackBUttonImage.GetComponent<BoxCollider>();
                // The image's collider takes the base's new dimensions, read after the resize,
                // with a fixed depth of 1. This lets the tap area follow the stretched button.
                imageCollider.size = new Vector3(slicedSprite.dimensions.x, slicedSprite.dimensions.y, 1);
            }

            // The left button repeats the right button's steps and needs both of its objects
            // assigned.
            if (leftBackButtonBase != null && leftBackBUttonImage != null)
            {
                //colliderの設定
                tk2dSlicedSprite slicedSprite = leftBackButtonBase.GetComponent<tk2dSlicedSprite>();
                Vector2 size = slicedSprite.dimensions;
                slicedSprite.dimensions = new Vector2(size.x, size.y + AspectDifference - clampOffset);

                //位置調整
                Vector3 localPosition = leftBackButtonBase.transform.localPosition;
                leftBackButtonBase.transform.localPosition = new Vector3(
                    localPosition.x, localPosition.y + DiffHalf + clampOffset * 0.5f, localPosition.z);

                //画像位置の微調整
                Vector3 localPosition2 = leftBackBUttonImage.transform.localPosition;
                leftBackBUttonImage.transform.localPosition = new Vector3(
                    localPosition2.x, 0, localPosition2.z);

                //colliderの設定
                BoxCollider imageCollider = leftBackBUttonImage.GetComponent<BoxCollider>();
                imageCollider.size = new Vector3(slicedSprite.dimensions.x, slicedSprite.dimensions.y, 1);
            }
        }
        else
        {
            // Reached when the screen is not taller than the target, including an equal ratio.
            SetWidthFit();
        }
    }

    /// <summary>
    /// 横フィットの際の処理
    /// </summary>
    private void SetWidthFit()
    {
        GameManager gameManager = GameManager.Instance;
        // This check uses GameManager's own aspect values, not the ones computed in SetFit, and
        // returns with no change when the screen is not wider.
        if (gameManager.ScreenAspect <=GameManager.DefaultAspect)
        {
            return;
        }

        //pixel単位の大きさ
        Vector2 pixel = GameManager.Instance.GetScreenPixels();
        // Half the extra pixel width goes to each side: with DefaultScreenX 640 and 800 pixels,
        // width is 80.
        float width = (pixel.x - GameManager.DefaultScreenX) / 2f;

        //位置調整が必要なやつの位置を調整する
        foreach (var slicedSprite in widthFitSlicedSprites)
        {
            if (slicedSprite == null)
            {
                continue;
            }

            var sp = slicedSprite.GetComponent<tk2dSlicedSprite>();
            var dimensions = sp.dimensions;
            // Width scales by pixel.x/DefaultScreenX, so 640 becomes 800 in that example; the
            // height is kept.
            var newDimensions = dimensions.x * pixel.x / GameManager.DefaultScreenX;
            sp.dimensions = new Vector2(newDimensions, dimensions.y);

            //位置調整を行う
            {
                if (sp.anchor == tk2dBaseSprite.Anchor.UpperLeft || 
                    sp.anchor == tk2dBaseSprite.Anchor.MiddleLeft ||
                    sp.anchor == tk2dBaseSprite.Anchor.LowerLeft)
                {
                    var pos = sp.transform.localPosition;
                    // scale.x / |scale.x| is the sign of the scale, so a mirrored sprite moves the
                    // other way. Left-anchored sprites move out by width; right-anchored sprites
                    // move by width the other way. Centre anchors are not moved.
                    pos.x -= width * sp.scale.x / Mathf.Abs(sp.scale.x);
                    sp.transform.localPosition = pos;
                }
                else if (sp.anchor == tk2dBaseSprite.Anchor.UpperRight ||
                         sp.anchor == tk2dBaseSprite.Anchor.MiddleRight ||
                         sp.anchor == tk2dBaseSprite.Anchor.LowerRight)
                {
                    var pos = sp.transform.localPosition;
                    pos.x += width * sp.scale.x / Mathf.Abs(sp.scale.x);
                    sp.transform.localPosition = pos;
                }
            }
        }
    }
}
