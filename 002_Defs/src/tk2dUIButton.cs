/*
 * Turns a tk2d sprite into a touch button that sends messages to targetObject. Update takes each
 * new touch and raycasts it against the button's collider. If nothing nearer blocks the ray, it
 * starts coHandleButtonPress, which branches on Type: a plain button swaps sprites and plays a
 * scale pulse that sends messageName at its peak, a switching button toggles Pressed and sends
 * onMessage or offMessage, and a pressOnly button sends on press or, with upSelect, only on a
 * short, near-still tap. The static staticButtonDown and isStaticSelecting flags are shared by
 * every instance, so only one button handles a press or pulse at a time. Sprite IDs are cached in
 * Awake, and the first Update runs the Disable setter once so the sprite and tint match the flag.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch button that changes its sprite and sends messages to a target object.
/// </summary>
[AddComponentMenu("2D Toolkit/GUI/tk2dUIButton")]
public class tk2dUIButton : UITouchController
{ 
	/// <summary>
	/// Passed as the argument of every SendMessage this button makes, so one receiver can tell
	/// several buttons apart.
	/// </summary>
	public int Index;
	/// <summary>
	/// Chooses which branch coHandleButtonPress takes; none is the plain push button, the only type
	/// that uses the select animation and messageName.
	/// </summary>
	public enum SwitchType
	{
		none,
		switching, // 主に切り替わり式ボタンで使用。押されるとSprite変更、onMessageを呼び、再度押されるとSprite戻り、offMessageを呼ぶ。
		pressOnly, // クリックで呼ぶボタンで使用。
    }


	/// <summary>
	/// The Camera from which this button can be clicked
	/// If unset, it is the Camera in the hierarchy that this button belongs to.
	/// </summary>
	public Camera viewCamera;
	
	/// <summary>
	/// Sprite used when the button is in the "Up" state
	/// </summary>
	public string buttonEnableSprite = string.Empty;
	
	/// <summary>
	/// Sprite used when the button is in the "Disabled" state
	/// </summary>
	public string buttonDisableSprite = string.Empty; 
	
	/// <summary>
	/// Sprite used when the button is pressed
	/// </summary>
	public string buttonPressedSprite = string.Empty;

	/// <summary>
	/// Sprite ID of <see cref="buttonEnableSprite"/>
	/// </summary>
	private int buttonEnableSpriteId = -1;
	
	/// <summary>
	/// Sprite ID of <see cref="buttonPressedSprite"/>
	/// </summary>
	private int buttonPressedSpriteId = -1;
	
	/// <summary>
	/// Sprite ID of <see cref="buttonDisableSprite"/>
	/// </summary>
	private int buttonDisableSpriteId = -1;

    private static string TAG = "tk2dUIButton";
    public bool playSelectAnimation = true;

    /// <summary>
    /// attachDisableObjects receive the same grey tint as the button when Disable changes and
    /// buttonDisableColor is set; attachSelectObjects are scaled together with the button by the
    /// select animation.
    /// </summary>
    public GameObject[] attachDisableObjects;
    public GameObject[] attachSelectObjects;

    public SwitchType Type;
    /// <summary>
    /// Only read by pressOnly buttons: when true, nothing is sent on press and the message is sent
    /// after release, and only if the touch was a short, nearly stationary tap.
    /// </summary>
    public bool upSelect = false;
    private float touchTime;
    /// <summary>
    /// Tap limits for upSelect: the release must come less than 0.35 seconds after the press, and
    /// the pointer must end less than 30 screen units from where it started. For example, a press
    /// at (100,100) released at (120,110) after 0.2 s moves about 22.4 units and counts as a tap.
    /// </summary>
    static readonly float touchLimiTime = 0.35f;
    static readonly float touchLimitRange = 30f;
    private Vector2 touchPoint;
    private Vector2 touchEndPoint;
    /// <summary>
    /// Toggle state for switching and pressOnly buttons; it picks the sprite on re-enable and
    /// decides whether a press sends the on or the off message.
    /// </summary>
    public bool Pressed; // For SpriteSwitch only.

    /// <summary>
    /// Optional filter given the touch's screen position before any raycast; returning false makes
    /// the button ignore that touch.
    /// </summary>
    public System.Func<Vector2, bool> IsEnableSelect;

    private bool disable;
	public bool Disable {
		get { return disable; }
		set {
			disable = value;

			// Without a sprite only the flag is stored, and the tint is skipped too because the
			// return comes first.
			if (sprite == null) return;
			if (value) {
				if (buttonDisableSpriteId != -1) {
					sprite.spriteId = buttonDisableSpriteId;
				}

                if (buttonDisableColor) {
                    SetDisableColor(gameObject, true);
                    if (attachDisableObjects != null) {
                        foreach (GameObject obj in attachDisableObjects) {
                            SetDisableColor(obj, true);
                        }
                    }
                }

            }
            else {
                // On re-enable a plain button goes back to its enable sprite, while toggle buttons
                // show the sprite matching Pressed, provided a pressed sprite ID exists.
                if (Type == SwitchType.none) {
                    if (buttonEnableSpriteId != -1) {
                        sprite.spriteId = buttonEnableSpriteId;
                    }
                }
                else {
                    if (buttonPressedSpriteId != -1) {
                        sprite.spriteId = Pressed ? buttonPressedSpriteId : buttonEnableSpriteId;
                    }
                }

                if (buttonDisableColor) {
                    SetDisableColor(gameObject, false);
                    if (attachDisableObjects != null) {
                        foreach (GameObject obj in attachDisableObjects) {
                            SetDisableColor(obj, false);
                        }
                    }
                }
			}
		}

	}

    // Necessary since this is the equivalent of making the button transition to the disabled color state
    private void SetDisableColor(GameObject obj, bool on) {
        if (obj == null) return;
        // The colour is the grey disableColor or white, with alpha scaled by Alpha; for example,
        // Alpha 0.5 while disabled gives (0.6, 0.6, 0.6, 0.5). GetComponentsInChildren includes
        // obj itself, and text meshes are committed so their mesh picks up the new colour.
        Color color = on ? disableColor : Color.white;
        Color c = new Color(color.r, color.g, color.b, color.a * Alpha);
        tk2dTextMesh[] textMeshes = obj.GetComponentsInChildren<tk2dTextMesh>();
        foreach (tk2dTextMesh t in textMeshes) {
            t.color = c;
            t.Commit();
        }
        tk2dBaseSprite[] sprites = obj.GetComponentsInChildren<tk2dBaseSprite>();
        foreach (tk2dBaseSprite sp in sprites) {
            sp.color = c;
        }
    }

    /// <summary>
    /// A new Alpha only shows the next time SetDisableColor runs, which is when Disable is
    /// assigned.
    /// </summary>
    private float alpha = 1f;
    public float Alpha {
        get { return alpha; }
        set { alpha = value; }
    }

    /// <summary>
    /// On and Off set the toggle state from code without a sound or message; they do nothing on a
    /// SwitchType.none button or when Pressed already has the target value.
    /// </summary>
    public void On() {
        if (Type != SwitchType.none && Pressed == false) {
            if (buttonPressedSpriteId != -1) {
                sprite.spriteId = buttonPressedSpriteId;
            }
            Pressed = true;
        }
    }

    public void Off() {
        if (Type != SwitchType.none && Pressed == true) {
            if (buttonEnableSpriteId != -1) {
                sprite.spriteId = buttonEnableSpriteId;
            }
            Pressed = false;
        }
    }

    private static readonly Color disableColor = new Color(0.6f, 0.6f, 0.6f, 1f);
	
	public string messageName = string.Empty;
    public string onMessage = string.Empty;
    public string offMessage = string.Empty;
    public string pressedMessage = string.Empty;

    /// <summary>
    /// Static, so it is shared by every button: while one press coroutine runs, Update in all other
    /// buttons refuses new touches.
    /// </summary>
    private static bool staticButtonDown = false; //When a button is pressed, other buttons do not respond
	
	bool initialized = false;

    public bool buttonDisableColor;

    public AudioClip buttonPressedSound;
    public AudioClip buttonOnSound;
    public AudioClip buttonOffSound;
    
    public GameObject targetObject;
	
	/// <summary>
	/// Dialog buttons get their collider here on each enable; other buttons get it in Start. The z
	/// size of 0.2 gives the box depth so rays from the camera can hit it.
	/// </summary>
	private void OnEnable() {
        if (IsDialog)
        {
            if (GetComponent<Collider>() == null) {
                BoxCollider col = gameObject.AddComponent<BoxCollider>();
                Vector3 size = col.size;
                size.z = 0.2f;
                col.size = size;
            }
        }
    }

	
	/// <summary>
	/// Ending an ongoing pulse restores the scale and clears the shared isStaticSelecting flag.
	/// Clearing both press flags keeps every other button from staying blocked if the press
	/// coroutine never reaches its own reset.
	/// </summary>
	private void OnDisable()
	{
        if (isSelecting)
        {
            SelectFinish();
        }
        if(buttonDown){
            buttonDown = false;
            staticButtonDown = false;
        }
	}
	
	private void OnDestroy()
	{
        if (isSelecting)
        {
            SelectFinish();
        }
        if (buttonDown)
        {
            buttonDown = false;
            staticButtonDown = false;
        }
	}

	/// <summary>
	/// Without a tk2dBaseSprite all cached IDs stay at -1, so every sprite swap is skipped.
	/// </summary>
	void Awake()
	{
	    sprite = GetComponent<tk2dBaseSprite>();
		if (sprite)
		{
			UpdateSpriteIds();
		}
	}

	void Start()
	{
		// Walks up the parent chain to the nearest object with a Camera and falls back to
		// Camera.main if none is found.
		if (viewCamera == null) //View Camera視窗相機
        {
			Transform t = transform;
			while (t && t.GetComponent<Camera>() == null)
            {
				t = t.parent;
			}
            if (t && t.GetComponent<Camera>() != null) {
                viewCamera = t.GetComponent<Camera>();
            }

			if (viewCamera == null) { //找不到的話就用Camera.main
				viewCamera = Camera.main;
            }
		}
		if (!IsDialog && GetComponent<Collider>() == null) {
			BoxCollider col = gameObject.AddComponent<BoxCollider>();
			Vector3 size = col.size;
			size.z = 0.2f;
			col.size = size;
		}
	}

    /// <summary>
    /// Updates the sprite IDs. Preferred way of updating sprites IDs, as the button uses a cached ID for <see cref="buttonEnableSprite"/> and <see cref="buttonPressedSprite"/>
    /// </summary>
    public void UpdateSpriteIds() {
        // An empty name yields -1, which every swap in this class treats as "leave the sprite
        // unchanged".
        buttonEnableSpriteId = buttonEnableSprite.Length > 0 ? sprite.GetSpriteIdByName(buttonEnableSprite) : -1;
        buttonPressedSpriteId = buttonPressedSprite.Length > 0 ? sprite.GetSpriteIdByName(buttonPressedSprite) : -1;
        buttonDisableSpriteId = buttonDisableSprite.Length > 0 ? sprite.GetSpriteIdByName(buttonDisableSprite) : -1;
    }

    /// <summary>
    /// Sets the sprite directly without touching the cached IDs, so the next state change may
    /// replace it.
    /// </summary>
    public void UpdateSprite(string spriteName) {
        if (string.IsNullOrEmpty(spriteName)) return;
        sprite.SetSprite(spriteName);
    }

    /// <summary>
    /// Unlike UpdateDisableSprite and UpdatePressedSprite, which only cache the ID, this one also
    /// shows the new enable sprite right away.
    /// </summary>
    public void UpdateEnableSprite(string spriteName) {
        buttonEnableSprite = spriteName;
        buttonEnableSpriteId = buttonEnableSprite.Length > 0 ? sprite.GetSpriteIdByName(buttonEnableSprite) : -1;
        //Update the image
        if (buttonEnableSpriteId != -1) {
            sprite.spriteId = buttonEnableSpriteId;
        }
    }

    public void UpdateDisableSprite(string spriteName) {
        buttonDisableSprite = spriteName;
        buttonDisableSpriteId = buttonDisableSprite.Length > 0 ? sprite.GetSpriteIdByName(buttonDisableSprite) : -1;
    } 
	
    public void UpdatePressedSprite(string spriteName) {
        buttonPressedSprite = spriteName;
        buttonPressedSpriteId = buttonPressedSprite.Length > 0 ? sprite.GetSpriteIdByName(buttonPressedSprite) : -1;
    }
	
	private Vector2 MousePoint
	{
		get
		{
			// Zero when no touch is active, so upSelect positions recorded then are all (0,0).
			if (TouchUtility.IsTouching()) {
				return TouchUtility.GetPosition();
			} else {
				return Vector2.zero;
			}
		}
	}
	
	/// <summary>
	/// Runs one press from touch-down to release. It exits at once if this or any other button is
	/// already mid-press, and it clears both flags only at the very end, after the release has been
	/// waited for.
	/// </summary>
	private System.Collections.IEnumerator coHandleButtonPress()
	{
		if (buttonDown == true || staticButtonDown == true) {
			yield break;
        }
        buttonDown = true;
        staticButtonDown = true;
        if (Type != SwitchType.none) {
            if (Pressed == true) {
                // Switching button that is on: turn it off, show the enable sprite and send
                // offMessage.
                if (Type == SwitchType.switching) {
                    PlaySound(buttonOffSound);
                    if (buttonEnableSpriteId != -1) {
                        sprite.spriteId = buttonEnableSpriteId;
                    }
                    Pressed = false;
                    if (targetObject && offMessage.Length > 0) {
                        targetObject.SendMessage(offMessage, Index);

                        if (typeSe == TypeSE.Cancel)
                        {
                            PlayTypeSE();
                        }
                        else if (typeSe == TypeSE.Auto)
                        {
                            PlayTypeSE(TypeSE.Cancel);
                        }
                    }

                    // Holds the press for pressedWaitTime, then polls every 0.1 s until the touch
                    // ends or the object goes inactive.
                    if (gameObject.activeSelf)
                        yield return StartCoroutine(LocalWaitForSeconds(pressedWaitTime));
                    while (TouchUtility.IsTouching() && gameObject.activeSelf) {
                        yield return StartCoroutine(LocalWaitForSeconds(0.1f));
                    }
                }
                // A pressOnly button that is already Pressed sends pressedMessage instead of
                // onMessage; nothing in this coroutine clears Pressed for pressOnly, so every tap
                // after the first lands here until Off is called.
                if (Type == SwitchType.pressOnly) {
                    if (upSelect == false) {
                        if (targetObject && pressedMessage.Length > 0) {
                            targetObject.SendMessage(pressedMessage, Index);

                            if (typeSe == TypeSE.Ok)
                            {
                                PlayTypeSE();
                            }
                            else if (typeSe == TypeSE.Auto)
                            {
                                PlayTypeSE(TypeSE.Cancel);
                            }
                        }
                    }
                    else { //保留數值，不發送訊息
                        // Records the start time and position; touchEndPoint keeps tracking the
                        // latest position while the touch is held.
                        touchTime = Time.time;
                        touchPoint = this.MousePoint;
                        touchEndPoint = this.MousePoint;
                    }
                    if (upSelect == false) {
                        if (gameObject.activeSelf)
                            yield return StartCoroutine(LocalWaitForSeconds(pressedWaitTime));
                    }
                    while (TouchUtility.IsTouching() && gameObject.activeSelf) { 
                        touchEndPoint = this.MousePoint;
                        yield return StartCoroutine(LocalWaitForSeconds(0.1f));
                    }
                    // After release, the tap counts only if IsTouchOK still passes and both the
                    // time limit and the distance limit are met.
                    if (upSelect == true && IsTouchOK()) {
                        if (Time.time - touchTime < touchLimiTime) {
                            if ((touchEndPoint - touchPoint).magnitude < touchLimitRange) {
                                if (targetObject && pressedMessage.Length > 0) {
                                    targetObject.SendMessage(pressedMessage, Index);

                                    if (typeSe == TypeSE.Ok)
                                    {
                                        PlayTypeSE();
                                    }
                                    else if (typeSe == TypeSE.Auto)
                                    {
                                        PlayTypeSE(TypeSE.Cancel);
                                    }
                                }
                            }
                        }
                        if (gameObject.activeSelf)
                            yield return StartCoroutine(LocalWaitForSeconds(pressedWaitTime));
                    }
                }
            }
            else {
                // Button not yet Pressed: switching turns on, and pressOnly either turns on at
                // once or waits for a valid tap.
                if (Type == SwitchType.switching) {
                    PlaySound(buttonOnSound);
                    if (buttonPressedSpriteId != -1) {
                        sprite.spriteId = buttonPressedSpriteId;
                    }
                    Pressed = true;
                    if (targetObject && onMessage.Length > 0) {
                        targetObject.SendMessage(onMessage, Index);

                        if (typeSe == TypeSE.Ok)
                        {
                            PlayTypeSE();
                        }
                        else if (typeSe == TypeSE.Auto)
                        {
                            PlayTypeSE(TypeSE.Ok);
                        }
                    }

                    if (gameObject.activeSelf)
                        yield return StartCoroutine(LocalWaitForSeconds(pressedWaitTime));
                    while (TouchUtility.IsTouching() && gameObject.activeSelf) {
                        yield return StartCoroutine(LocalWaitForSeconds(0.1f));
                    }
                }
                if (Type == SwitchType.pressOnly) {
                    if (upSelect == false) {
                        PlaySound(buttonOnSound);
                        if (buttonPressedSpriteId != -1) {
                            sprite.spriteId = buttonPressedSpriteId;
                        }
                        Pressed = true;
                        if (targetObject && onMessage.Length > 0) {
                            targetObject.SendMessage(onMessage, Index);

                            if (typeSe == TypeSE.Ok)
                            {
                                PlayTypeSE();
                            }
                            else if (typeSe == TypeSE.Auto)
                            {
                                PlayTypeSE(TypeSE.Ok);
                            }
                        }
                    }
                    else { //保留數值，不發送訊息
                        touchTime = Time.time;
                        touchPoint = this.MousePoint;
                        touchEndPoint = this.MousePoint;
                    }
                    if (upSelect == false) {
                        if (gameObject.activeSelf)
                            yield return StartCoroutine(LocalWaitForSeconds(pressedWaitTime));
                    }
                    while (TouchUtility.IsTouching() && gameObject.activeSelf) { 
                        touchEndPoint = this.MousePoint;
                        yield return StartCoroutine(LocalWaitForSeconds(0.1f));
                    }
                    if (upSelect == true && IsTouchOK()) {
                        if (Time.time - touchTime < touchLimiTime) {
                            if ((touchEndPoint - touchPoint).magnitude < touchLimitRange) {
                                PlaySound(buttonOnSound);
                                if (buttonPressedSpriteId != -1) {
                                    sprite.spriteId = buttonPressedSpriteId;
                                }
                                Pressed = true;
                                if (targetObject && onMessage.Length > 0) {
                                    targetObject.SendMessage(onMessage, Index);

                                    if (typeSe == TypeSE.Ok)
                                    {
                                        PlayTypeSE();
                                    }
                                    else if (typeSe == TypeSE.Auto)
                                    {
                                        PlayTypeSE(TypeSE.Ok);
                                    }
                                }
                            }
                        }
                        if (gameObject.activeSelf)
                            yield return StartCoroutine(LocalWaitForSeconds(pressedWaitTime));
                    }
                }
            }
        }
        else
        {  // normal button 正常按鈕
            // Change sprite
            PlaySound(buttonPressedSound);
            // For a plain button the message is not sent here; StartSelectAnimation either sends
            // it at once or lets SelectAnimation send it at the peak of the pulse.
            if (buttonPressedSpriteId != -1)
            {
                sprite.spriteId = buttonPressedSpriteId;
            }
            if (targetObject && messageName.Length > 0)
            {
                StartSelectAnimation();
				if(typeSe == TypeSE.Auto)
				{
					PlayTypeSE(TypeSE.Ok);
				}
				else{
					PlayTypeSE();
				}
            } 

			// Wait for button up
			if (gameObject.activeSelf)
				yield return StartCoroutine(LocalWaitForSeconds(pressedWaitTime));
            while (TouchUtility.IsTouching() && gameObject.activeSelf) {
				yield return StartCoroutine(LocalWaitForSeconds(0.1f));
			}

			// Reset sprite
			if (buttonEnableSpriteId != -1 && disable == false)
			{
				// The sprite is restored according to the current disable flag, because Disable
				// may have been set while the touch was held.
				sprite.spriteId = buttonEnableSpriteId;
			}
			if (buttonDisableSpriteId != -1 && disable == true)
			{
				sprite.spriteId = buttonDisableSpriteId;
			}

        }
        // Releases this button and the shared lock so the next touch can be accepted by any
        // button.
        buttonDown = false;
        staticButtonDown = false;
	}

	/// <summary>
	/// Records the original scales in a fixed order, the button first and then each
	/// attachSelectObject, so SetScale can multiply them. The animation is refused while any
	/// button's pulse is running, and then no message is sent.
	/// </summary>
	private void StartSelectAnimation()
	{
        lock (this) {
            if (playSelectAnimation == false) {
                targetObject.SendMessage(messageName, Index);
                return;
            }
            if (isSelectAnimation == true || isStaticSelecting == true) {
                return;
            }
            //按鈕縮放動畫
            scales.Clear();
            scales.Add(gameObject.transform.localScale);
            foreach (GameObject obj in attachSelectObjects) {
                scales.Add(obj.transform.localScale);
            }
            selectAnimationTimer = 0.0f;
            selectAnimCounter = false;
            isSelectAnimation = true;
            isStaticSelecting = true;
            isSelecting = true;
        }
	}

    public bool isLocking {
        // True whenever any condition Update checks before accepting a touch fails; CallMessage
        // uses it to refuse.
        get { return !(IsTouchOK() && staticButtonDown == false && disable == false && isLock == false && isStaticSelecting == false && isCallMessage == false); }
    }

	void Update()
	{
		// Assigning Disable to itself runs the setter once after Awake has cached the sprite IDs,
		// so the sprite and tint match the initial flag.
		if (!initialized)
		{
			Disable = Disable; // run set
			initialized = true;
		}
        SelectAnimation();

		//先確認有無碰到東西
		if (IsTouchOK() && staticButtonDown == false && disable == false && isLock == false && isStaticSelecting == false && isCallMessage == false) {
			if (TouchUtility.HasTouchStarted()) {
				// Ignores touches when the button's layer is not in viewCamera's culling mask.
				if ((1 << gameObject.layer & viewCamera.cullingMask) == 0)
					return;
				Vector3 pos = TouchUtility.GetPosition();
                if (IsEnableSelect != null && !IsEnableSelect(pos)) {
                    return;
                }
                Vector3 viewportPoint = viewCamera.ScreenToViewportPoint(pos);
				if (MenuUtility.IsViewportValid(viewportPoint)) //視窗正確
				{
					Ray ray = viewCamera.ScreenPointToRay(pos);

                    RaycastHit hit;
					// First hit-tests only this button's collider, then casts the same ray through
					// the scene up to 0.01 short of that hit. Any collider in front of the button
					// blocks the press.
					if (GetComponent<Collider>().Raycast(ray, out hit, 1.0E+08f)) {
                        if (!Physics.Raycast(ray, hit.distance - 0.01f))
                        {
                            StartCoroutine(coHandleButtonPress());
                        }
                    }
                }
            }
        }
	}

    private bool isSelectAnimation;
	private float selectAnimationTimer;
    private float selectAnimationTime = 0.2f;
    private bool selectAnimCounter;
    private List<Vector3> scales = new List<Vector3>();

    static bool isStaticSelecting = false;

    private tk2dBaseSprite sprite;
    
    /// <summary>
    /// With selectAnimationTime 0.2, halfTime is 0.1. In the first half p = sin(90°·t/0.1), so at t
    /// = 0.05 p ≈ 0.707 and the scale ≈ 1.071. At 0.1 the message is sent, the timer restarts, and
    /// p switches to cosine, shrinking the scale back toward 1 before SelectFinish runs.
    /// </summary>
    private void SelectAnimation() {
        if (isSelectAnimation) {
            selectAnimationTimer += Time.deltaTime;
            float halfTime = selectAnimationTime * 0.5f;
            if (selectAnimationTimer < halfTime) {
                float p = selectAnimCounter ? Mathf.Cos(90f * selectAnimationTimer / halfTime * Mathf.Deg2Rad) : Mathf.Sin(90f * selectAnimationTimer / halfTime * Mathf.Deg2Rad);
                var scale = Mathf.Lerp(1f, 1.1f, p);
                SetScale(scale);
            }
            else {
                if (selectAnimCounter) {
                    SelectFinish();
                } else {
                    targetObject.SendMessage(messageName, Index);
                    selectAnimationTimer = 0.0f;
                    selectAnimCounter = true;
                }
            }
        }
    }

    private bool isSelecting;

    private void SelectFinish() {
        SetScale(1f);
        selectAnimationTimer = 0;
        selectAnimCounter = false;
        isSelectAnimation = false;
        isStaticSelecting = false;
        isSelecting = false;
    }

    /// <summary>
    /// Index 0 is the button itself and index i is attachSelectObjects[i-1], matching the order in
    /// StartSelectAnimation. Each call multiplies the stored originals, so repeated calls never
    /// compound.
    /// </summary>
    private void SetScale(float scale) {
        int index = 0;
        foreach (Vector3 v in scales) {
            if (index == 0) {
                gameObject.transform.localScale = v * scale;
            }
            else {
                attachSelectObjects[index - 1].transform.localScale = v * scale;
            }
            index++;
        }
    }

    bool isCallMessage;

    /// <summary>
    /// While isCallMessage is set, both CallMessage and touch handling are refused; Invoke clears
    /// the flag after pressedWaitTime.
    /// </summary>
    private void LockCallMessage() {
        isCallMessage = true;
        Invoke("UnLockCallMessage", pressedWaitTime);
    }
    private void UnLockCallMessage() {
        isCallMessage = false;
    }

    /// <summary>
    /// Sends messageName from code with no sound, sprite change or animation, and does nothing
    /// while isLocking is true or no target or message is set.
    /// </summary>
    public void CallMessage() {
        if (isLocking || targetObject == null || string.IsNullOrEmpty(messageName)) {
            return;
        }
        targetObject.SendMessage(messageName, Index);

        LockCallMessage();
    }

}
