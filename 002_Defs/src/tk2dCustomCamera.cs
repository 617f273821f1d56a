/*
 * Fits a design resolution (forceResolution) onto the current screen by building the attached
 * Unity camera's viewport rect and a hand-made orthographic projection matrix. SetViewPort reads
 * the screen size from GameManager and, when autoFitViewPort is on, recomputes
 * nativeResolutionWidth/Height and the camera rect; it then calls UpdateCameraMatrix, which picks
 * a matching resolution override and writes projectionMatrix. LateUpdate repeats the matrix step
 * every frame. A pixel offset shifts the rect: defOffset keeps the unmirrored value and offset the
 * applied one, with x negated in left-hand mode. Unless the component is flagged as a scroll list
 * view camera, Update copies GameManager's left-hand flag itself; otherwise callers set it through
 * SetOffset or SetLeftHand.
 */
using System;
using UnityEngine;

[AddComponentMenu("2D Toolkit/Camera/tk2dCustomCamera"), ExecuteInEditMode]
[Serializable]
public class tk2dCustomCamera : MonoBehaviour
{
    private static readonly string TAG = "tk2dCustomCamera";

    // Resolution override
    public tk2dCameraResolutionOverride[] resolutionOverride;
    /// <summary>
    /// Cached override; UpdateCameraMatrix searches for a new one only when this is null or its
    /// width/height differ from the size being used.
    /// </summary>
    tk2dCameraResolutionOverride currentResolutionOverride;

    // Datastores for camera parameters
    [System.NonSerialized]
    public float orthoSize = 1.0f;

    // Projection
    [HideInInspector]
    public int nativeResolutionWidth = 640;

    [HideInInspector]
    public int nativeResolutionHeight = 960;
    /// <summary>
    /// When false, UpdateCameraMatrix drops any override, giving scale 1 and no override offset.
    /// </summary>
    public bool enableResolutionOverrides = true;

    [HideInInspector]
    public UnityEngine.Camera mainCamera;

    /// <summary>
    /// Holds the last instance that ran Awake or UpdateCameraMatrix.
    /// </summary>
    public static tk2dCustomCamera inst;

    //
    // Helper propertes
    //
    Vector2 _targetResolution = Vector2.zero;
    Vector2 _scaledResolution = Vector2.zero;

    // Resolution the camera operates in (screen height/screen width)
    // Game scales will be based on this resolution
    public Vector2 ScaledResolution
    {
        get { return _scaledResolution; }
    }

    [System.Obsolete]
    public Vector2 resolution
    {
        get { return ScaledResolution; }
    }

    // Screen resolution, real or target if screen is not available
    public Vector2 TargetResolution
    {
        get { return _targetResolution; }
    }

    /// <summary>
    /// When autoFitViewPort is on, this replaces the screen size as the pixel space of the
    /// projection matrix.
    /// </summary>
    public Vector2 forceResolution = new Vector2(640f, 960f);

	public bool autoFitViewPort;
	public tk2dCameraResolutionOverride.AutoScaleMode autoScale;

	public enum VisibleType
	{
		width,
		height,
		aspect
	};
	public VisibleType visibleType;
	public tk2dCameraResolutionOverride.AutoScaleMode maxScale;

    /// <summary>
    /// Unmirrored offset, seeded once from the serialized offset by InitializeDefOffset.
    /// </summary>
    private Vector2 defOffset = Vector2.zero;

    [SerializeField]
    private Vector2 offset = Vector2.zero;

    /// <summary>
    /// Runs the one-time seeding first, so reading this before Awake still returns the serialized
    /// offset.
    /// </summary>
    public Vector2 DefOffset
    {
        get
        {
            InitializeDefOffset();
            return defOffset;
        }
    }

    [HideInInspector]
    public Vector2 autoRatio = new Vector2(0f, 0f);

    /// <summary>
    /// Caps the fitted width only in FitWidth auto-scale, as a ratio of screen height or width
    /// chosen by maxScale.
    /// </summary>
    public Vector2 maxSizeRatio = new Vector2(0f, 0f);

    [HideInInspector]
    public Vector2 screen = new Vector2(640f, 960f);

    [SerializeField]
    private bool isUIScrollListViewCamera = false;

    private bool isLeftHand = false;

    /// <summary>
    /// True means Update syncs the hand from GameManager; then SetLeftHand returns early and
    /// SetOffset ignores its flag argument.
    /// </summary>
    private bool ManageLeftHandByMyself
    {
        get { return !isUIScrollListViewCamera; }
    }

    private bool initialized = false;

    /// <summary>
    /// Example: SetOffset(30, 10) in left-hand mode stores defOffset (30,10) and applies offset
    /// (-30,10), then refreshes the viewport and matrix.
    /// </summary>
    public void SetOffset(float x, float y, bool isLeftHand_)
    {
        defOffset = new Vector2(x, y);
        if ( ManageLeftHandByMyself == false ) {
            isLeftHand = isLeftHand_;
        }

        if ( isLeftHand ) {
            offset = new Vector2( -defOffset.x, defOffset.y );
        }
        else {
            offset = defOffset;
        }

        UpdateOffset();
    }
    /// <summary>
    /// Keeps the current hand setting.
    /// </summary>
    public void SetOffset(float x, float y)
    {
        SetOffset( x, y, isLeftHand);
    }

    /// <summary>
    /// Adds to the unmirrored value, so mirroring is applied after the sum.
    /// </summary>
    public void AddOffset(float x, float y)
    {
        SetOffset( defOffset.x + x, defOffset.y + y );
    }

    public void SetLeftHand(bool isLeftHand_)
    {
        if ( ManageLeftHandByMyself )
        {
            return;
        }
        isLeftHand = isLeftHand_;
        UpdateOffsetInternal();

        UpdateOffset();
    }

    public void AddForceResolution(float x, float y)
    {
        // A zero delta skips the viewport rebuild; any other delta rebuilds it and resets a list
        // camera's position.
        if (Mathf.Approximately(x, 0f) && Mathf.Approximately(y, 0f))
        {
            return;
        }
        forceResolution += new Vector2(x, y);
        SetViewPort(true);
    }

    public void SetForceResolution(float x, float y, float offsetX, float offsetY)
    {
        forceResolution = new Vector2(x, y);
        // The new forceResolution takes effect through the SetViewPort call that SetOffset
        // reaches.
        SetOffset(offsetX, offsetY);
    }

    /// <summary>
    /// Forces every override to wildcard matching, then seeds defOffset before any mirroring so it
    /// stays unmirrored.
    /// </summary>
    void Awake()
	{
		if (resolutionOverride != null) {
			for (var i = 0; i < resolutionOverride.Length; i++) {
				resolutionOverride[i].matchBy = tk2dCameraResolutionOverride.MatchByType.Wildcard;
			}
		}
		InitializeDefOffset();
		mainCamera = GetComponent<UnityEngine.Camera>();
		// The hand is read here before the first SetViewPort, so the first rect already uses the
		// mirrored offset.
		if (mainCamera != null){
            // 一番最初にLeftハンドを読み込んでおく
            if ( GameManager.InstanceAsIs != null) {
                isLeftHand = GameManager.Instance.isLeftHand;
                if ( isLeftHand ) {
                    offset = new Vector2( -defOffset.x, defOffset.y );
                }
                else {
                    offset = defOffset;
                }
            }

			SetViewPort(true);
		}
        inst = this;
	}

    /// <summary>
    /// Only when self-managed and the flag changed; passes false so a list camera's position is not
    /// reset.
    /// </summary>
    void Update( ) {
        if ( GameManager.IsNullInstance ) {
            return;
        }

        // 自分でLeftHandの面倒を見てないとき自分で面倒みる
        if ( ManageLeftHandByMyself && isLeftHand != GameManager.Instance.isLeftHand ) {
            isLeftHand = GameManager.Instance.isLeftHand;
            UpdateOffsetInternal( );

            SetViewPort( false );
        }
    }

    /// <summary>
    /// Rebuilding every frame keeps the matrix in step with current clip planes and overrides.
    /// </summary>
    void LateUpdate() {
        UpdateCameraMatrix();
    }

    void OnEnable() {
        if (GameManager.IsNullInstance) return;
        GameManager.Instance.OnScreenSizeChanged += OnScreenSizeChanged;
    }

    void OnDisable() {
        // Skipped while the application is quitting.
        if ( UnityUtility.IsQuitting || GameManager.IsNullInstance ) return;
        GameManager.Instance.OnScreenSizeChanged -= OnScreenSizeChanged;
    }

    void SetViewPort(bool resetListCameraPosition=false)
    {
		// Edit mode leaves the rect and matrix untouched.
		if (!Application.isPlaying) {
			return;
		}
		if (GameManager.Instance == null) {
			return;
		}
		// 変更すると言うことは座標系も変えたいと言うこと
		screen = GameManager.Instance.GetScreen();

        if ( isUIScrollListViewCamera && resetListCameraPosition )
        {
            // Example: forceResolution 640x960 moves the list camera to (-320, -960, 0).
            transform.localPosition = new Vector3(-forceResolution.x / 2.0f, -forceResolution.y, 0.0f);
        }

		if (autoFitViewPort)
		{
			autoRatio = new Vector2(forceResolution.x / (GameManager.Instance.targetResolution.x), forceResolution.y / (GameManager.Instance.targetResolution.y));
			if (autoScale == tk2dCameraResolutionOverride.AutoScaleMode.FitWidth)
			{
				// FitWidth example: screen 1080x1920 with autoRatio.x 1 gives w 1080; with
				// maxScale FitHeight and maxSizeRatio.y 0.5, 1080/1920 = 0.5625 exceeds 0.5, so w
				// becomes 960 and the height 960*960/640 = 1440.
				float w = screen.x * autoRatio.x;
				if (maxScale == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight)
				{	
					if ((w/screen.y) > maxSizeRatio.y)
					{
						w = screen.y * maxSizeRatio.y;
					}
				}
				else if(maxScale == tk2dCameraResolutionOverride.AutoScaleMode.FitWidth)
				{
					if ((w/screen.x) > maxSizeRatio.x)
					{
						w = screen.x * maxSizeRatio.x;
					}
				}

				nativeResolutionWidth = (int)w;
				nativeResolutionHeight = (int)(w * (forceResolution.y / forceResolution.x));
			}
			// FitVisible scales along one axis and derives the other from forceResolution's
			// aspect; aspect mode uses width when the screen is narrower than the target, e.g.
			// screen 1080x2400 (0.45) against target 640x960 (0.667).
			if (autoScale == tk2dCameraResolutionOverride.AutoScaleMode.FitVisible) {
				float w, h;
				bool isScaleX = true;
				switch (visibleType) {
				case VisibleType.width:
					isScaleX = true;
					break;
				case VisibleType.height:
					isScaleX = false;
					break;
				case VisibleType.aspect:
					float originAspect = GameManager.Instance.targetResolution.x / GameManager.Instance.targetResolution.y;
					float aspect = screen.x / screen.y;
					if (aspect < originAspect) {
						isScaleX = true;
					} else {
						isScaleX = false;
					}
					break;
				}
				if (isScaleX) {
					w = screen.x * autoRatio.x;
					h = w * (forceResolution.y / forceResolution.x);
				} else {
					h = screen.y * autoRatio.y;
					w = h * (forceResolution.x / forceResolution.y);
				}

				// Casting truncates fractions.
				nativeResolutionWidth = (int)w;
				nativeResolutionHeight = (int)h;
			}
			// The rect is set only in auto-fit mode; otherwise the camera keeps its existing rect.
			setCameraRect();
		}

        UpdateCameraMatrix();
    }

    // 左右を反転したり倍率を変更したときにも使いたい
    private void UpdateOffset(bool resetListCameraPosition=false) {
        if ( ManageLeftHandByMyself ) {
            UpdateOffsetInternal();
        }
        SetViewPort(resetListCameraPosition);
    }

    private void UpdateOffsetInternal() {
        if ( isLeftHand ) {
            offset = new Vector2(-defOffset.x, defOffset.y);
        }
        else {
            offset = defOffset;
        }
    }

	/// <summary>
	/// Centers a viewport of native size inside the screen. Example: native 960x1440 on 1080x1920
	/// gives width 0.889, height 0.75, x 0.056, y 0.125. A nonzero offset is divided by screen*k:
	/// force width 640 and native 960 give k 0.667, so offset.x 30 on a 1080-wide screen adds
	/// 30/720 = 0.042.
	/// </summary>
	void setCameraRect()
	{
		float dw = nativeResolutionWidth / screen.x;
		float dh = nativeResolutionHeight / screen.y;
		float cx = (1f - dw) / 2f;
		float cy = (1f - dh) / 2f;
		Rect r = new Rect(cx, cy, dw, dh);
		if (!Mathf.Approximately(offset.x, 0f) || !Mathf.Approximately(offset.y, 0f)) {
			float k = forceResolution.x / nativeResolutionWidth; // nativeResolutionWidth = forceResolution.xの時 1, a<1<b
			float x = r.x + (offset.x / (screen.x * k));
			float y = r.y + (offset.y / (screen.y * k));
			r = new Rect(x, y, r.width, r.height);
		}

		mainCamera.rect = r;
	}

    /// <summary>
    /// Uses forceResolution as the pixel space in auto-fit mode and the screen size otherwise.
    /// </summary>
    void UpdateCameraMatrix()
    {
        inst = this;

		float screenWidth = screen.x;
		float screenHeight = screen.y;
		if (autoFitViewPort){
			screenWidth = forceResolution.x;
			screenHeight = forceResolution.y;
		}
		_targetResolution = new Vector2(screenWidth, screenHeight);

        if (!enableResolutionOverrides)
        {
            currentResolutionOverride = null;
        }

        if (enableResolutionOverrides)
        {
            // Re-evaluate override
            if (currentResolutionOverride == null ||
                (currentResolutionOverride != null && (currentResolutionOverride.width != screenWidth || currentResolutionOverride.height != screenHeight)))
            {
                currentResolutionOverride = null;
                if (resolutionOverride != null)
                {
                    foreach (tk2dCameraResolutionOverride ovr in resolutionOverride)
                    {
                        // The first override that matches wins.
                        if (ovr.Match((int)screenWidth, (int)screenHeight))
                        {
                            currentResolutionOverride = ovr;
                            break;
                        }
                    }
                }
            }
        }

        float finalScale;
        Vector2 overrideOffset;

        if (currentResolutionOverride == null)
        {
            finalScale = 1.0f;
            overrideOffset = new Vector2(0.0f, 0.0f);
        }
        else
        {
            // scale -> scaleX/scaleY
            switch (currentResolutionOverride.autoScaleMode)
            {
                case tk2dCameraResolutionOverride.AutoScaleMode.FitHeight:
                    finalScale = screenHeight / (float)nativeResolutionHeight;
                    break;
                case tk2dCameraResolutionOverride.AutoScaleMode.FitWidth:
                    finalScale = screenWidth / (float)nativeResolutionWidth;
                    break;
                case tk2dCameraResolutionOverride.AutoScaleMode.FitVisible:
                    {
                        float nativeAspect = (float)nativeResolutionWidth / (float)nativeResolutionHeight;
                        float screenAspect = screenWidth / screenHeight;
                        if (screenAspect < nativeAspect)
                        {
                            finalScale = screenWidth / (float)nativeResolutionWidth;
                        }
                        else
                        {
                            finalScale = screenHeight / (float)nativeResolutionHeight;
                        }
                        break;
                    }
                case tk2dCameraResolutionOverride.AutoScaleMode.None:
                default:
                    finalScale = currentResolutionOverride.scale;
                    break;
            }

            // Center example: native width 640 at scale 1 on a width of 720 gives x offset
            // round(-80/2) = -40.
            switch (currentResolutionOverride.fitMode)
            {
                case tk2dCameraResolutionOverride.FitMode.Center:
                    overrideOffset = new Vector2(
                        Mathf.Round((nativeResolutionWidth * finalScale - screenWidth) / 2.0f),
                        Mathf.Round((nativeResolutionHeight * finalScale - screenHeight) / 2.0f));
                    break;
                case tk2dCameraResolutionOverride.FitMode.Constant:
                default:
                    overrideOffset = -currentResolutionOverride.offsetPixels;
                    break;
            }
        }

        // Content rectangle in pixels: the screen-sized area shifted by the override offset.
        float contentL = overrideOffset.x;
        float contentB = overrideOffset.y;
        float contentR = screenWidth + overrideOffset.x;
        float contentH = screenHeight + overrideOffset.y;

        // camera instance match
        float far = mainCamera.farClipPlane;
        float near = mainCamera.nearClipPlane;

        orthoSize = (contentH - contentB) / 2.0f;
        // Right and top content edges divided by the scale, i.e. the resolution in unscaled units.
        _scaledResolution = new Vector2(contentR / finalScale, contentH / finalScale);

        Matrix4x4 m = new Matrix4x4();

        bool usingHalfPixelOffset = false;
        // On Windows and WebGL players and in the Windows editor, nativeFix shifts tx and ty by
        // one pixel's worth.
        usingHalfPixelOffset = Application.platform == RuntimePlatform.WindowsPlayer ||
                               Application.platform == RuntimePlatform.WebGLPlayer ||
                               Application.platform == RuntimePlatform.WindowsEditor;

        float nativeFix = usingHalfPixelOffset ? 1.0f : 0.0f;

        // Standard orthographic mapping from [L,R]x[B,H] to clip space, with finalScale
        // multiplying only a and b. Example: L 0, R 640, scale 1 maps x 0 to -1 and x 640 to 1;
        // scale 2 maps x 320 to 1.
        float a = 2.0f / (contentR - contentL) * finalScale;
        float b = 2.0f / (contentH - contentB) * finalScale;
        float c = -2.0f / (far - near);
        float tx = -(contentR + contentL + nativeFix) / (contentR - contentL);
        float ty = -(contentH + contentB - nativeFix) / (contentH - contentB);
        float tz = -(far + near) / (far - near);

        m[0, 0] = a; m[0, 1] = 0.0f; m[0, 2] = 0.0f; m[0, 3] = tx;
        m[1, 0] = 0.0f; m[1, 1] = b; m[1, 2] = 0.0f; m[1, 3] = ty;
        m[2, 0] = 0.0f; m[2, 1] = 0.0f; m[2, 2] = c; m[2, 3] = tz;
        m[3, 0] = 0.0f; m[3, 1] = 0.0f; m[3, 2] = 0.0f; m[3, 3] = 1.0f;

        mainCamera.projectionMatrix = m;
    }

	/// <summary>
	/// Runs only once, so later changes to offset never overwrite the baseline.
	/// </summary>
	void InitializeDefOffset() {
		if ( !initialized ) {
			defOffset = offset;
			initialized = true;
		}
	}

    /// <summary>
    /// Reapplies the viewport without resetting the list camera position.
    /// </summary>
    void OnScreenSizeChanged() {
        SetViewPort();
    }
}
