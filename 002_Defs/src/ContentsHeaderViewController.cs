/*
 * Slides a content header in and out: a title on the left and up to two change buttons on the
 * right move between rest at x = 0 and hidden offsets of -moveLen and +moveLen, while every child
 * sprite and text fades with them. SetUp records the target view and button types, measures the
 * title and buttons, derives moveLen and parks every part at its hidden offset. Show and Hide
 * either snap at once or set a flag that Update advances each frame. Once the header is shown,
 * Update may run a repeating idle bump on the first change button, chosen by its ChangeType.
 * Button messages go to the IContentsHeaderView target but are dropped while a slide runs or the
 * matching enable flag is off.
 */
using System;
using Ext;
using UnityEngine;

public class ContentsHeaderViewController : MonoBehaviour
{
    /// <summary>
    /// The numeric values index the actions table built in Awake: Slide (3) and Pop (4) have idle
    /// animations, while None, Image and Static have none. None also hides the button in SetUp.
    /// </summary>
    public enum ChangeType
	{
		None,
		Image,
		Static,
		Slide,
		Pop
	}

    private const string TAG = "ContentsHeaderViewController";

    [SerializeField]
    private GameObject TitleObject;
    private HeaderTitleController headerTitle;

    [SerializeField]
    private GameObject ChangeButtonRoot;
    [SerializeField]
    private GameObject ChangeButtonObjet;
    private tk2dCustomSprite changeButtonSprite;
    private tk2dUIButton changeButton;

    [SerializeField]
    private GameObject Change2ButtonRoot;
    [SerializeField]
    private GameObject Change2ButtonObjet;
    private tk2dCustomSprite change2ButtonSprite;
    private tk2dUIButton change2Button;

    [SerializeField]
    private GameObject topViewObj;
    private tk2dCustomCamera topCamera;
    private Vector2 topCameraOffset;
    [SerializeField]
    private GameObject bottomViewObj;
    private tk2dCustomCamera bottomCamera;
    private Vector2 bottomCameraOffset;

	/// <summary>
	/// Receives the forwarded button messages; each forward is skipped while this is null.
	/// </summary>
	private IContentsHeaderView target;

	/// <summary>
	/// Distance the title moves left and the buttons move right when hidden; it is the widest
	/// measured part plus 50, kept current by UpdateMoveLen.
	/// </summary>
	private float moveLen;

	[SerializeField]
	private float AnimationTime = 0.2f;
    private bool isShowAnimation;
    private bool isHideAnimation;
    private float animationTimer;
    /// <summary>
    /// Callback of the running animated Show or Hide; it is cleared before being invoked, so it
    /// fires at most once.
    /// </summary>
    private Action onCompleted;

    private float titleLen;
    private float changeLen;
    /// <summary>
    /// change2Len covers both buttons when the second is shown: its own width plus changeLen plus
    /// the 10 unit gap in change2Offset.
    /// </summary>
    private float change2Len;
    private float change2Offset = 10f;
    
    private Vector3 hidePosition;
    private Vector3 startPosition;
    private Vector3 addVector;
    
    /// <summary>
    /// Collected once in Awake and used by SetAlpha; GetComponentsInChildren without
    /// includeInactive skips objects that are inactive at that moment.
    /// </summary>
    private tk2dBaseSprite[] sprites;
    private tk2dTextMesh[] texts;
    
    public bool IsAnimation
    {
        get
        {
            return this.isShowAnimation || this.isHideAnimation;
        }
    }

	/// <summary>
	/// ChangeType of the first button, which picks the idle animation in Update. The second
	/// button's type only toggles its visibility in SetUp and is not kept.
	/// </summary>
	private ChangeType type;
	/// <summary>
	/// Seconds between idle bumps, while btnAnimationTime is the length of one bump.
	/// </summary>
	private float intervalTime = 2;
	private float btnAnimationTime = 0.2f;
	private float btnAnimationTimer;
	private bool btnAnimation;
	/// <summary>
	/// True only after a show completes; Hide and SetUp clear it, which halts the idle animation.
	/// </summary>
	private bool isShown;
	private AnimationHandler[] actions;

	private bool topButtonEnable = true;
	public bool TopButtonEnable {
		get {
			return this.topButtonEnable;
		}
		set {
			this.topButtonEnable = value;
		}
	}
	private bool bottomButtonEnable = true;
	public bool BottomButtonEnable {
		get {
			return this.bottomButtonEnable;
		}
		set {
			this.bottomButtonEnable = value;
		}
	}


    /// <summary>
    /// Forwards every argument unchanged to SetUp.
    /// </summary>
    public void Build(IContentsHeaderView target, ChangeType type, ChangeType type2 = ChangeType.None)
	{
		SetUp(target, type, type2);
	}

	/// <summary>
	/// Must run after Awake, since it uses the components cached there, and ChangeButtonObjet must
	/// be assigned because it is used without a null check. The final steps leave every part at its
	/// hidden offset without touching alpha, so a Show is needed to bring the header in.
	/// </summary>
	public void SetUp(IContentsHeaderView target, ChangeType type, ChangeType type2 = ChangeType.None)
	{
		this.target = target;
		this.type = type;
		this.isShown = false;
		
		if (type == ChangeType.None)
		{
            this.ChangeButtonObjet.SetActive(false);
		}
		else
		{
            this.ChangeButtonObjet.SetActive(true);
		}

        if (this.Change2ButtonObjet != null)
        {
            if (type2 == ChangeType.None)
            {
                this.Change2ButtonObjet.SetActive(false);
            }
            else
            {
                this.Change2ButtonObjet.SetActive(true);
            }
        }
        if (this.headerTitle != null && this.headerTitle.Sprite != null)
        {
            Bounds bnd = this.headerTitle.Sprite.GetUntrimmedBounds();
            this.titleLen = bnd.size.x;
        }

        // The first button's root is shifted left by half the sprite width; a width of 80 puts the
        // root at x = -40.
        if (this.ChangeButtonObjet.activeSelf && this.changeButtonSprite != null)
        {
            Vector2 size = this.changeButtonSprite.Size;
            this.ChangeButtonRoot.transform.localPosition = new Vector3(-size.x / 2f, 0, 0);
            this.changeLen = size.x;
        }

        // The second button sits left of the first: with a first width of 80 and a second of 60,
        // its root goes to -(30 + 80 + 10) = -120 and change2Len becomes 150.
        if (this.Change2ButtonObjet != null && this.Change2ButtonObjet.activeSelf && this.change2ButtonSprite != null)
        {
            Vector2 size = this.change2ButtonSprite.Size;
            this.Change2ButtonRoot.transform.localPosition = new Vector3(-(size.x / 2f + this.changeLen + this.change2Offset), 0, 0);
            this.change2Len = size.x + this.changeLen + this.change2Offset;
        }

		// moveLen has to be recomputed before the parts are parked, because the hidden offsets
		// below use it.
		this.UpdateMoveLen();

        if (this.TitleObject != null)
        {
            this.TitleObject.transform.localPosition = new Vector3(-moveLen, 0, 0);
        }

        if (this.ChangeButtonObjet != null)
        {
            this.ChangeButtonObjet.transform.localPosition = new Vector3(moveLen, 0, 0);
        }

        if (this.Change2ButtonObjet != null)
        {
            this.Change2ButtonObjet.transform.localPosition = new Vector3(moveLen, 0, 0);
        }
	}


    /// <summary>
    /// Replaces the title and remeasures it. moveLen is refreshed, but parts already in place are
    /// not moved, so the new value applies from the next Show or Hide.
    /// </summary>
    public void SetTilte(string spriteName, bool isMenuAlpha2SpriteCollection = false, string subTitle = null, string subTitle2 = null, string subTitle3 = null)
    {
        if (this.headerTitle == null || this.headerTitle.Sprite == null)
        {
            return;
        }

        this.headerTitle.Setup(spriteName, isMenuAlpha2SpriteCollection, subTitle, subTitle2, subTitle3);
        
        Bounds bnd = this.headerTitle.Sprite.GetUntrimmedBounds();
        this.titleLen = bnd.size.x;
		this.UpdateMoveLen();
    }


    public void SetChangeButtonSprite(string spriteName)
    {
        if (this.changeButtonSprite == null)
        {
            return;
        }
        
        this.changeButtonSprite.spriteId = this.changeButtonSprite.GetSpriteIdByName(spriteName);
        Vector2 size = this.changeButtonSprite.Size;
        this.ChangeButtonRoot.transform.localPosition = new Vector3(-size.x / 2f, 0, 0);
        this.changeLen = size.x;
        this.UpdateMoveLen();
    }


    /// <summary>
    /// Uses the current changeLen, so set the first button's sprite before this one; a later change
    /// to the first button does not move the second.
    /// </summary>
    public void SetChange2ButtonSprite(string spriteName)
    {
        if (this.change2ButtonSprite == null)
        {
            return;
        }

        this.change2ButtonSprite.spriteId = this.change2ButtonSprite.GetSpriteIdByName(spriteName);
        Vector2 size = this.change2ButtonSprite.Size;
        this.Change2ButtonRoot.transform.localPosition = new Vector3(-(size.x / 2f + this.changeLen + this.change2Offset), 0, 0);
        this.change2Len = size.x + this.changeLen + this.change2Offset;
        this.UpdateMoveLen();
    }


    /// <summary>
    /// Only toggles visibility: widths and moveLen keep their earlier values, and Show and Hide
    /// move only parts whose activeSelf is true.
    /// </summary>
    public void SetChangeButtonActive(bool active)
    {
        this.ChangeButtonObjet.SetActive(active);
    }


    /// <summary>
    /// Leaves the button visible but sets its tk2dUIButton Disable flag; nothing happens if Awake
    /// found no button component.
    /// </summary>
    public void SetChangeButtonDisable(bool disable)
    {
        if (this.changeButton == null)
        {
            return;
        }

        this.changeButton.Disable = disable;
    }


    public void SetChange2ButtonActive(bool active)
    {
        this.Change2ButtonObjet.SetActive(active);
    }


    public void SetChange2ButtonDisable(bool disable)
    {
        if (this.change2Button == null)
        {
            return;
        }

        this.change2Button.Disable = disable;
    }


    /// <summary>
    /// Stores and applies the top camera offset, then reapplies the stored bottom offset so both
    /// cameras are refreshed together. Finally it resets an attached UIAspectFitController if one
    /// exists.
    /// </summary>
    public void SetOffset(float x, float y)
    {
        this.topCameraOffset.x = x;
        this.topCameraOffset.y = y;
        this.topCamera.SetOffset(x, y);
        this.bottomCamera.SetOffset(this.bottomCameraOffset.x, this.bottomCameraOffset.y);

		UIAspectFitController fitController = this.gameObject.GetComponent<UIAspectFitController>();
		if(fitController != null)
		{
			fitController.Reset();
		}
    }


    /// <summary>
    /// The bottom values are stored before delegating, so the two-argument overload applies them to
    /// the bottom camera.
    /// </summary>
    public void SetOffset(float x, float y, float bottomX, float bottomY)
    {
        this.bottomCameraOffset.x = bottomX;
        this.bottomCameraOffset.y = bottomY;
        this.SetOffset(x, y);
    }


    /// <summary>
    /// A repeated call during a running show is ignored, while a running hide is cancelled. The
    /// animated slide restarts from the hidden offsets with the timer at zero, wherever the hide
    /// had reached. Without animation the parts snap to x = 0, alpha goes to 1 and the callback
    /// runs at once.
    /// </summary>
    public void Show(bool animated, System.Action onCompleted_ = null)
    {
        if (this.isShowAnimation)
        {
            return;
        }

        this.isHideAnimation = false;
        this.animationTimer = 0;
        
        if(animated)
        {
            this.isShowAnimation = true;
            this.onCompleted = onCompleted_;
        }
        else
        {
            if (this.TitleObject != null)
            {
                this.TitleObject.transform.localPosition = Vector3.zero;
            }

            if (this.ChangeButtonObjet.activeSelf)
            {
                this.ChangeButtonObjet.transform.localPosition = Vector3.zero;
            }

            if (this.Change2ButtonObjet != null && this.Change2ButtonObjet.activeSelf)
            {
                this.Change2ButtonObjet.transform.localPosition = Vector3.zero;
            }
            this.SetAlpha(1);
            this.isShown = true;
            onCompleted_.SafeInvoke();
        }
    }


    /// <summary>
    /// Mirrors Show, except that isShown is cleared right away so the idle animation stops on this
    /// call. A non-animated hide snaps the parts to the hidden offsets with alpha 0.
    /// </summary>
    public void Hide(bool animated, System.Action onCompleted_ = null)
    {
        if (this.isHideAnimation)
        {
            return;
        }
        
        this.isShowAnimation = false;
        this.isShown = false;
        this.animationTimer = 0;
        
        if(animated)
        {
            this.isHideAnimation = true;
            this.onCompleted = onCompleted_;
        }
        else
        {
            if (this.TitleObject != null)
            {
                this.TitleObject.transform.localPosition = new Vector3(-moveLen, 0, 0);
            }

            if (this.ChangeButtonObjet.activeSelf)
            {
                this.ChangeButtonObjet.transform.localPosition = new Vector3(moveLen, 0, 0);
            }

            if (this.Change2ButtonObjet != null && this.Change2ButtonObjet.activeSelf)
            {
                this.Change2ButtonObjet.transform.localPosition = new Vector3(moveLen, 0, 0);
            }
            this.SetAlpha(0);
            onCompleted_.SafeInvoke();
        }
    }

    /// <summary>
    /// topViewObj and bottomViewObj must each carry a tk2dCustomCamera, whose DefOffset seeds the
    /// stored offsets used by SetOffset.
    /// </summary>
    private void Awake()
    {
        this.sprites = this.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
        this.texts = this.gameObject.GetComponentsInChildren<tk2dTextMesh>();

        if (this.TitleObject != null)
        {
            this.headerTitle = this.TitleObject.GetComponent<HeaderTitleController>();
        }
        if (this.ChangeButtonObjet != null)
        {
            this.changeButtonSprite = this.ChangeButtonObjet.GetComponent<tk2dCustomSprite>();
            this.changeButton = this.ChangeButtonObjet.GetComponent<tk2dUIButton>();
        }
        if (this.Change2ButtonObjet != null)
        {
            this.change2ButtonSprite = this.Change2ButtonObjet.GetComponent<tk2dCustomSprite>();
            this.change2Button = this.Change2ButtonObjet.GetComponent<tk2dUIButton>();
        }
        
        this.topCamera = this.topViewObj.GetComponent<tk2dCustomCamera>();
        this.topCameraOffset = this.topCamera.DefOffset;
        
        this.bottomCamera = this.bottomViewObj.GetComponent<tk2dCustomCamera>();
        this.bottomCameraOffset = this.bottomCamera.DefOffset;

		// Indexed by (int)type, so the order must match ChangeType: None 0, Image 1 and Static 2
		// map to null, Slide 3 to SlideAnimation and Pop 4 to PopAnimation.
		this.actions = new AnimationHandler[] {
			null,
			null,
			null,
			new AnimationHandler(this.SlideAnimation),
			new AnimationHandler(this.PopAnimation)
		};
    }



    /// <summary>
    /// Any show or hide advances first; only one of them can be flagged, since starting either
    /// clears the other.
    /// </summary>
    private void Update()
    {
        float deltaTime = Time.deltaTime;
        
        this.ShowAnimation(deltaTime);
        this.HideAnimation(deltaTime);

        AnimationHandler action = UnityUtility.IsNullOrEmpty(this.actions) ? null : this.actions[(int)this.type];
        // The idle animation only runs while the header is shown and not sliding in or out.
        if (action != null && this.isShown && !this.isShowAnimation && !this.isHideAnimation)
        {
            action(deltaTime);
        }
    }

	/// <summary>
	/// For a title of 200, a first button of 80 and a change2Len of 150, moveLen is 200 + 50 = 250,
	/// so the hidden parts clear the widest part by 50 units.
	/// </summary>
	private void UpdateMoveLen()
	{
        float maxLen = Mathf.Max(Mathf.Max(titleLen, changeLen), change2Len);
        this.moveLen = maxLen + 50;
	}

	/// <summary>
	/// Waits intervalTime (2 s) at rest, then moves the first button right along a half sine for
	/// btnAnimationTime (0.2 s), peaking at x = 10 at 0.1 s and returning to 0. The timer then
	/// resets to wait again.
	/// </summary>
	private void SlideAnimation(float deltaTime)
	{
		this.btnAnimationTimer += deltaTime;
		if(this.btnAnimation)
		{
            if (this.btnAnimationTimer < this.btnAnimationTime)
            {
                float val = Mathf.Sin((180f * this.btnAnimationTimer / this.btnAnimationTime) * Mathf.Deg2Rad);
                float addX = Mathf.Lerp(0, 10, val);
                this.ChangeButtonObjet.transform.localPosition = new Vector3(addX, 0, 0);
            }
            else
            {
                this.ChangeButtonObjet.transform.localPosition = Vector3.zero;
                this.btnAnimationTimer = 0;
                this.btnAnimation = false;
            }
        }
        else
        {
            if (this.btnAnimationTimer > this.intervalTime)
            {
                this.btnAnimationTimer = 0;
                this.btnAnimation = true;
            }
        }
	}

	/// <summary>
	/// Same timing as SlideAnimation, but it scales the first button from 1 up to 1.1 at mid-bump
	/// and back to exactly 1.
	/// </summary>
	private void PopAnimation(float deltaTime)
	{
		this.btnAnimationTimer += deltaTime;
		if(this.btnAnimation)
		{
			if(this.btnAnimationTimer < this.btnAnimationTime)
			{
				float popVal = Mathf.Sin((180f * this.btnAnimationTimer / this.btnAnimationTime) * Mathf.Deg2Rad);
				float addVal = Mathf.Lerp(1.0f, 1.1f, popVal);
				this.ChangeButtonObjet.transform.localScale = Vector3.one * addVal;
			}
			else
			{
				this.ChangeButtonObjet.transform.localScale = Vector3.one;
				this.btnAnimationTimer = 0;
				this.btnAnimation = false;
			}
		}
		else
		{
			if(this.btnAnimationTimer > this.intervalTime)
			{
				this.btnAnimationTimer = 0;
				this.btnAnimation = true;
			}
		}
	}
	/// <summary>
	/// Called on every frame of a show or hide, so the idle cycle restarts from its full wait once
	/// the header is shown again.
	/// </summary>
	private void InitBtnAnim()
	{
		this.btnAnimationTimer = 0;
		this.btnAnimation = false;
	}

    private void ShowAnimation(float deltaTime)
    {
        if (!this.isShowAnimation)
        {
            return;
        }
        this.InitBtnAnim();
        
        this.animationTimer += deltaTime;
        if(this.animationTimer < this.AnimationTime)
        {
            // The sine of 0 to 90 degrees gives an ease-out progress that SmoothStep eases again.
            // With AnimationTime 0.2 and a timer of 0.1, the progress is sin 45° ≈ 0.707, which
            // SmoothStep maps to ≈ 0.793, so with moveLen 250 the title sits near -52.
            float normalizedTime = Mathf.Sin((90f * this.animationTimer / this.AnimationTime) * Mathf.Deg2Rad);
            float headerX = Mathf.SmoothStep(-moveLen, 0, normalizedTime);
            float changeX = Mathf.SmoothStep(moveLen, 0, normalizedTime);
            
            if (this.TitleObject != null)
            {
                this.TitleObject.transform.localPosition = new Vector3(headerX, 0, 0);
            }

            if (this.ChangeButtonObjet.activeSelf)
            {
                this.ChangeButtonObjet.transform.localPosition = new Vector3(changeX, 0, 0);
            }
            if (this.Change2ButtonObjet != null && this.Change2ButtonObjet.activeSelf)
            {
                this.Change2ButtonObjet.transform.localPosition = new Vector3(changeX, 0, 0);
            }
            
            this.SetAlpha(Mathf.SmoothStep(0, 1, normalizedTime));
        }
        else
        {
            // On the frame the timer reaches AnimationTime, the parts land exactly at rest with
            // alpha 1 instead of on an interpolated value.
            if(this.TitleObject != null)
            {
                this.TitleObject.transform.localPosition = Vector3.zero;
            }
            
            if(this.ChangeButtonObjet.activeSelf)
            {
                this.ChangeButtonObjet.transform.localPosition = Vector3.zero;
            }
            if (this.Change2ButtonObjet != null && this.Change2ButtonObjet.activeSelf)
            {
                this.Change2ButtonObjet.transform.localPosition = Vector3.zero;
            }

            this.SetAlpha(1);
            this.animationTimer = 0;
            this.isShowAnimation = false;
            this.isShown = true;

            // The callback is taken out of the field before the call, so a Show or Hide started
            // from inside it can store its own callback without this one being lost or rerun.
            Action action = this.onCompleted;
            this.onCompleted = null;
            action.SafeInvoke();
        }
    }
    
    
    /// <summary>
    /// Uses the same curve as ShowAnimation, running from rest to the hidden offsets and ending
    /// with alpha 0. Unlike the show, it leaves isShown alone, since Hide already cleared it.
    /// </summary>
    private void HideAnimation(float deltaTime)
    {
        if (!this.isHideAnimation)
        {
            return;
        }

        this.InitBtnAnim();
        
        this.animationTimer += deltaTime;
        if(this.animationTimer < this.AnimationTime)
        {
            float normalizedTime = Mathf.Sin((90f * this.animationTimer / this.AnimationTime) * Mathf.Deg2Rad);
            float headerX = Mathf.SmoothStep(0, -moveLen, normalizedTime);
            float changeX = Mathf.SmoothStep(0, moveLen, normalizedTime);
            
            if(this.TitleObject != null)
            {
                this.TitleObject.transform.localPosition = new Vector3(headerX, 0, 0);
            }
            
            if(this.ChangeButtonObjet.activeSelf)
            {
                this.ChangeButtonObjet.transform.localPosition = new Vector3(changeX, 0, 0);
            }
            if (this.Change2ButtonObjet != null && this.Change2ButtonObjet.activeSelf)
            {
                this.Change2ButtonObjet.transform.localPosition = new Vector3(changeX, 0, 0);
            }
            
            this.SetAlpha(Mathf.SmoothStep(1, 0, normalizedTime));
        }
        else
        {
            if(this.TitleObject != null)
            {
                this.TitleObject.transform.localPosition = new Vector3(-moveLen, 0, 0);
            }
            
            if(this.ChangeButtonObjet.activeSelf)
            {
                this.ChangeButtonObjet.transform.localPosition = new Vector3(moveLen, 0, 0);
            }
            if (this.Change2ButtonObjet != null && this.Change2ButtonObjet.activeSelf)
            {
                this.Change2ButtonObjet.transform.localPosition = new Vector3(moveLen, 0, 0);
            }

            this.SetAlpha(0);
            this.animationTimer = 0;
            this.isHideAnimation = false;
            
            Action action = this.onCompleted;
            this.onCompleted = null;
            action.SafeInvoke();
        }
    }
    

    /// <summary>
    /// Keeps each color's RGB and replaces only alpha; text meshes need Commit for the new color to
    /// reach their mesh.
    /// </summary>
    private void SetAlpha(float alpha)
    {
        for(int i = 0; i < this.sprites.Length; ++i)
        {
            Color color = this.sprites[i].color;
            color.a = alpha;
            this.sprites[i].color = color;
        }
        
        for(int i = 0; i < this.texts.Length; ++i)
        {
            Color color = this.texts[i].color;
            color.a = alpha;
            this.texts[i].color = color;
            this.texts[i].Commit();
        }
    }



    private bool IsAnimationPlaying()
    {
        return (this.isShowAnimation || this.isHideAnimation);
    }
    
    
    private void ChangeMessage(int index)
    {
        if (this.target != null)
        {
            this.target.ChangeMessage(index);
        }
    }
    
    
    /// <summary>
    /// Ignores its GameObject argument and forwards false to TopMessage, while TopPageMessage
    /// forwards true. Both are dropped during a slide or when TopButtonEnable is off.
    /// </summary>
    private void TopMessage(GameObject obj)
    {
        if (this.IsAnimationPlaying())
        {
            return;
        }
        if (!this.TopButtonEnable)
        {
            return;
        }

        if (this.target != null)
        {
            this.target.TopMessage(false);
        }
    }


    private void TopPageMessage(GameObject obj)
    {
        if (this.IsAnimationPlaying())
        {
            return;
        }
        if (!this.TopButtonEnable)
        {
            return;
        }

        if (this.target != null)
        {
            this.target.TopMessage(true);
        }
    }
    
    
    /// <summary>
    /// Bottom counterpart of the two top handlers, gated by BottomButtonEnable.
    /// </summary>
    private void BottomMessage(GameObject obj)
    {
        if (this.IsAnimationPlaying())
        {
            return;
        }
        if (!this.BottomButtonEnable)
        {
            return;
        }

        if (this.target != null)
        {
            this.target.BottomMessage(false);
        }
    }
    
    
    private void BottomPageMessage(GameObject obj)
    {
        if (this.IsAnimationPlaying())
        {
            return;
        }
        if (!this.BottomButtonEnable)
        {
            return;
        }

        if (this.target != null)
        {
            this.target.BottomMessage(true);
        }
    }


    private delegate void AnimationHandler(float deltaTime);
}
