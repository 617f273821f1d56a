/*
 * Runs a stamp button for multiplayer. ReceiveMessage opens a stamp list dialog, and choosing a
 * stamp does four things: it records the stamp on the local player, hands a realtime stamp model
 * with the send time to the menu, starts a nine-phase animation of the stamp icon and starts a
 * five-second cooldown. Update drives both the icon animation and the cooldown with time that
 * ignores Time.timeScale, and does nothing while paused. IsLock, the cooldown and the dialog state
 * together decide whether the button is disabled. The show-animation methods move and fade the
 * whole button relative to the position captured in StartShowAnimation, so that call must come
 * first.
 */
using System;
using UnityEngine;


public class StampButtonController : MonoBehaviour, IGameGuiShowAnimation
{
    [SerializeField]
    private tk2dUIButton button = null;

    [SerializeField]
    private tk2dSprite stampIcon = null;
    private Transform stampIconTransform;

    private bool isLock;
    private bool isPause;

    private Vector3 defaultPos;

    /// <summary>
    /// Same point as (POS1_X, POS1_Y), where phase 2 starts; it is handed with Vector3.zero and
    /// offMovePos to the phase 1 curve.
    /// </summary>
    private Vector3 sendPos = new Vector3(-263f, 880f, 0f);
    private Vector3 offMovePos = new Vector3(0f, 880f, 0f);

    private int stampIdToSend;

    /// <summary>
    /// The icon's rest position is (POS1_X, POS2_Y); POS3_Y is the small dip below it in phase 8
    /// and POS4_Y the height it rises to in phase 9 while fading.
    /// </summary>
    private const float POS1_X = -263f;
    private const float POS1_Y = 880f;
    private const float POS2_Y = 840f;
    private const float POS3_Y = 836f;
    private const float POS4_Y = 963f;
    /// <summary>
    /// Phase end times are cumulative: TIME1 is 0.5, TIME2 to TIME6 step by 0.05 up to 0.75, then
    /// TIME7 is about 2.333, TIME8 about 2.4 and TIME9 about 2.5 seconds.
    /// </summary>
    private const float TIME1 = 0.5f;
    private const float TIME2 = TIME1 + 0.05f;
    private const float TIME3 = TIME2 + 0.05f;
    private const float TIME4 = TIME3 + 0.05f;
    private const float TIME5 = TIME4 + 0.05f;
    private const float TIME6 = TIME5 + 0.05f;
    private const float TIME7 = TIME6 + 1.58333325f;
    private const float TIME8 = TIME7 + 0.0666666851f;
    private const float TIME9 = TIME8 + 0.0999999046f;

    private float animTimer;
    /// <summary>
    /// Last phase drawn. Later phases compare against it to snap scale, position and rotation when
    /// a long frame skips phases; a jump from phase 1 straight into phase 4 sees 1 &lt; 3 and first
    /// sets scale one at the rest position.
    /// </summary>
    private int animPhase;

    /// <summary>
    /// Seconds of cooldown left; set to 5 after a send, counted down in UpdateButton and clamped to
    /// exactly 0.
    /// </summary>
    private float stampDisabelTimer;

    /// <summary>
    /// Holds the result of ShowStampListDialog and is cleared by both its select and cancel
    /// callbacks, so it marks that this button's picker is up.
    /// </summary>
    private bool isDialogOpening;

    MpRtUserStampStructModel stampRtModel;

    /// <summary>
    /// Locking disables at once and closes the picker if this button opened it. Unlocking
    /// re-enables only when no cooldown remains, which works because UpdateButton clamps the timer
    /// to exactly 0.
    /// </summary>
    public bool IsLock
    {
        set
        {
            isLock = value;
            if (isLock && isDialogOpening && DialogManager.Instance.IsShowDialog)
            {
                DialogManager.Instance.Hide(null);
            }
            if (isLock)
            {
                button.Disable = true;
            }
            else if (stampDisabelTimer == 0f)
            {
                button.Disable = false;
            }
        }
    }

    public void Pause(bool pause)
    {
        isPause = pause;
    }


    void Awake()
    {
        isLock = false;
        isDialogOpening = false;
        stampIconTransform = stampIcon.transform;
    }

    void Start()
    {
        stampRtModel.id = WWWManager.Instance.Uid;
    }

    void Update()
    {
        if (isPause) return;

        // Dividing by timeScale undoes game slow-down, so deltaTime 0.01 at timeScale 0.5 gives
        // 0.02; at timeScale 0 nothing advances and the division is skipped.
        float deltaTime = Time.timeScale > 0 ? Time.deltaTime / Time.timeScale : 0f;
        UpdateAnimation(deltaTime);
        UpdateButton(deltaTime);
    }

    private void UpdateAnimation(float deltaTime)
    {
        if (animTimer >= TIME9) return;
        animTimer += deltaTime;

        // Phase1
        if (0 <= animTimer && animTimer < TIME1)
        {
            float ratio = animTimer / (TIME1 - 0f);
            float scale = Mathf.Lerp(0f, 1.3f, ratio);
            stampIconTransform.localScale = new Vector3(scale, scale, 1f);
            float angle = Mathf.Lerp(0f, -10f, ratio);
            stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
            // Sine easing moves fast at first and slows at the end; ratio 0.5 gives about 0.707
            // along the curve.
            float ratio2 = Mathf.Sin((float)(Math.PI / 2.0 * ratio));

            stampIconTransform.localPosition = GameUtility.BSplineCurve(Vector3.zero, sendPos, offMovePos, ratio2);
            animPhase = 1;
        }
        // Phase2
        else if (TIME1 <= animTimer && animTimer < TIME2)
        {
            float ratio = (animTimer - TIME1) / (TIME2 - TIME1);
            float scale = Mathf.Lerp(1.3f, 1f, ratio);
            stampIconTransform.localScale = new Vector3(scale, scale, 1f);
            float angle = Mathf.Lerp(-10f, 8f, ratio);
            stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
            float ratio2 = Mathf.Sin((float)(Math.PI / 2.0 * ratio));
            float posy = Mathf.Lerp(POS1_Y, POS2_Y, ratio2);
            stampIconTransform.localPosition = new Vector3(POS1_X, posy, 0f);
            animPhase = 2;
        }
        // Phase3
        else if (TIME2 <= animTimer && animTimer < TIME3)
        {
            // Phases 3 to 6 each last 0.05 s and only rotate, damping the swing through 8, -6, 4,
            // -2 and 0 degrees; the guard restores scale and rest position if phases 1 and 2 were
            // skipped.
            float ratio = (animTimer - TIME2) / (TIME3 - TIME2);
            if (animPhase < 3)
            {
                stampIconTransform.localScale = Vector3.one;
                stampIconTransform.localPosition = new Vector3(POS1_X, POS2_Y, 0f);
            }
            float angle = Mathf.Lerp(8f, -6f, ratio);
            stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
            animPhase = 3;
        }
        // Phase4
        else if (TIME3 <= animTimer && animTimer < TIME4)
        {
            float ratio = (animTimer - TIME3) / (TIME4 - TIME3);
            if (animPhase < 3)
            {
                stampIconTransform.localScale = Vector3.one;
                stampIconTransform.localPosition = new Vector3(POS1_X, POS2_Y, 0f);
            }
            float angle = Mathf.Lerp(-6f, 4f, ratio);
            stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
            animPhase = 4;
        }
        // Phase5
        else if (TIME4 <= animTimer && animTimer < TIME5)
        {
            float ratio = (animTimer - TIME4) / (TIME5 - TIME4);
            if (animPhase < 3)
            {
                stampIconTransform.localScale = Vector3.one;
                stampIconTransform.localPosition = new Vector3(POS1_X, POS2_Y, 0f);
            }
            float angle = Mathf.Lerp(4f, -2f, ratio);
            stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
            animPhase = 5;
        }
        // Phase6
        else if (TIME5 <= animTimer && animTimer < TIME6)
        {
            float ratio = (animTimer - TIME5) / (TIME6 - TIME5);
            if (animPhase < 3)
            {
                stampIconTransform.localScale = Vector3.one;
                stampIconTransform.localPosition = new Vector3(POS1_X, POS2_Y, 0f);
            }
            float angle = Mathf.Lerp(-2f, 0f, ratio);
            stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
            animPhase = 6;
        }
        // Phase7
        else if (TIME6 <= animTimer && animTimer < TIME7)
        {
            float ratio = (animTimer - TIME6) / (TIME7 - TIME6);
            // Phase 7 holds the icon at rest for about 1.58 s; the reset on entry clears any
            // rotation left by a skipped wobble.
            if (animPhase < 7)
            {
                stampIconTransform.localScale = Vector3.one;
                stampIconTransform.localPosition = new Vector3(POS1_X, POS2_Y, 0f);
                stampIconTransform.localRotation = Quaternion.identity;
            }
            animPhase = 7;
        }
        // Phase8
        else if (TIME7 <= animTimer && animTimer < TIME8)
        {
            float ratio = (animTimer - TIME7) / (TIME8 - TIME7);
            if (animPhase < 7)
            {
                stampIconTransform.localScale = Vector3.one;
                stampIconTransform.localRotation = Quaternion.identity;
            }
            float posy = Mathf.Lerp(POS2_Y, POS3_Y, ratio);
            stampIconTransform.localPosition = new Vector3(POS1_X, posy, 0f);
            // The fade spans phases 8 and 9 together, from alpha 1 at TIME7 to 0 at TIME9; at
            // TIME8 it is 1 - 0.067/0.167, about 0.6.
            float alpha = 1f - (animTimer - TIME7) / (TIME9 - TIME7);
            stampIcon.color = new Color(1f, 1f, 1f, alpha);
            animPhase = 8;
        }
        // Phase9
        else if (TIME8 <= animTimer && animTimer < TIME9)
        {
            float ratio = (animTimer - TIME8) / (TIME9 - TIME8);
            if (animPhase < 7)
            {
                stampIconTransform.localScale = Vector3.one;
                stampIconTransform.localRotation = Quaternion.identity;
            }
            float posy = Mathf.Lerp(POS3_Y, POS4_Y, ratio);
            stampIconTransform.localPosition = new Vector3(POS1_X, posy, 0f);
            float alpha = 1f - (animTimer - TIME7) / (TIME9 - TIME7);
            stampIcon.color = new Color(1f, 1f, 1f, alpha);
            animPhase = 9;
        }
        // End
        else if (TIME9 <= animTimer)
        {
            // Reached only by the frame whose increment carries the timer past TIME9, since the
            // early return stops every later frame, so the icon is hidden once.
            stampIcon.gameObject.SetActive(false);
        }
    }

    private void UpdateButton(float deltaTime)
    {
        // The cooldown stops counting while locked or while any dialog is shown.
        if (stampDisabelTimer > 0 && !isLock && !DialogManager.Instance.IsShowDialog)
        {
            stampDisabelTimer -= deltaTime;
            if (stampDisabelTimer < 0f)
            {
                stampDisabelTimer = 0f;
            }
        }
        bool disable = stampDisabelTimer > 0 || isLock;
        if (button.Disable != disable)
        {
            button.Disable = disable;
        }
    }

    private void SetAlpha(float alpha)
    {
        button.Alpha = alpha;
        stampIcon.color = new Color(stampIcon.color.r, stampIcon.color.g, stampIcon.color.b, alpha);
    }

    public void StartShowAnimation(bool animated)
    {
        this.defaultPos = base.gameObject.transform.localPosition;
    }

    public void UpdateShowAnimation(float alpha, float offsetY)
    {
        base.gameObject.transform.localPosition = new Vector3(this.defaultPos.x, this.defaultPos.y + offsetY, this.defaultPos.z);
        this.SetAlpha(alpha);
    }

    public void EndShowAnimation()
    {
        this.SetAlpha(1f);
        // Enables the button regardless of lock or cooldown; the next unpaused UpdateButton
        // disables it again if either still applies.
        this.button.Disable = false;
        base.gameObject.transform.localPosition = this.defaultPos;
    }

    public void ReceiveMessage()
    {
        // On a pick, a null model or no local player ends the callback before any send, animation
        // or cooldown.
        isDialogOpening = DialogManager.Instance.ShowStampListDialog(false, delegate (MpStampMasterModel model)
        {
            isDialogOpening = false;
            if (model == null || MpManager.Instance.Me == null)
            {
                return;
            }

            stampIdToSend = model.id;
            // Restarts the animation from phase 1 at scale zero, and resets the colour to white to
            // undo the previous fade.
            animTimer = 0f;
            animPhase = 0;
            stampIcon.gameObject.SetActive(true);
            stampIcon.color = Color.white;
            stampIconTransform.localScale = Vector3.zero;
            tk2dSpriteCollectionData collection = MpFactory.Instance.GetStampSpriteCollection();
            stampIcon.SetSprite(collection, SpriteNameHelper.Coop.GetStampIcon(stampIdToSend));

            // Model - Send
            DateTime sendTime = WWWManager.Instance.Now;
            if (!MpManager.IsNullInstance && MpManager.Instance.Me != null)
            {
                MpManager.Instance.Me.SetStamp(model.id, sendTime);
            }
            stampRtModel.time = GameUtility.DateTimeToYYMMDDhhmmss(sendTime);
            MenuManager.Instance.SetStampShown(stampRtModel.id, stampRtModel, true);

            stampDisabelTimer = 5f;
            button.Disable = true;
        }, delegate ()
        {
            isDialogOpening = false;
        }, true);
    }
}
