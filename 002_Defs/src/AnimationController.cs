using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

/// @file AnimationController.cs
/// @brief アニメーションコントローラクラスを定義したソースファイル.
///
///
/// Smoothmoves.BoneAnimation コンポーネントをアタッチした
/// GameOject のホルダ (Parent GameObject) に使用する.
///


/// @class AnimationController 
/// @brief アニメーションデータを管理するコントローラクラス.
///
/// アニメーションの Prefab は、SMAnimation で管理する.
///
/// BoneAnimation スクリプトはアタッチ済みで、AnimationController は
/// デフォルトでは非アクティブとし (disabled) Prefab のインスタンス設定を操作する.
///
/// スクリプトの初期化では Start() を使用せず、Awake() メソッドを使用する.
///
/// スクリプト初期化後に SceneAnimation.SetupAnimation() メソッドを使用して Prefab をアタッチする.
///
[ExecuteInEditMode]
public class AnimationController : MonoBehaviour {

	private const string TAG = "AnimationController";

	/// <summary>
	/// Wraps a BoneAnimation on the same object, adding a clip queue, a completion callback,
	/// auto-hide after playback and SE or receiver forwarding from user triggers.
	/// </summary>
	private bool playAutomatically = false;
	public bool PlayAutomatically {
		get { return playAutomatically; }
		// Setting this also arms autoPlay, so the default clip plays on the next Update.
		set { this.autoPlay = this.playAutomatically = value; }
	}

	private System.Action finished = null;

	private IAnimationReceiver target;

	/// @fn AttachReceiver(IAnimationReceiver target)
	/// @brief アニメーションデータを受け取るレシーバを登録
	///
	public void AttachReceiver(IAnimationReceiver target) {
		this.target = target;
	}
	/// @fn DetachReceiver()
	/// @brief アニメーションデータを受け取るレシーバの登録を解除
	///
	///
	/// dispose
	///
	public void DetachReceiver() {
		this.target = null;
	}

	private bool flip = false;

	public bool Flip {
		get {
			return this.flip;
		}
		set {
			if (this.flip == value) {
				return;
			}
			this.flip = value;
			if (this.flip) {
				this.gameObject.transform.localRotation = Quaternion.Euler (new Vector3(0, 180, 0));
			} else {
				this.gameObject.transform.localRotation = Quaternion.Euler (new Vector3(0, 0, 0));
			}
		}
	}

	public int id = 0;
	public int Id {
		get {
			return this.id;
		}
		set {
			this.id = value;
		}
	}

	private bool isPlaying = false;

	public bool Playing {
		get {
			if (this.boneAnim == null) {
				return false;
			}
			// Needs both flags: isPlaying is cleared by a "stop" user trigger, so a clip that
			// never fires one keeps counting as playing until the BoneAnimation itself stops.
			if (this.boneAnim.isPlaying == false || isPlaying == false) {
				return false;
			}
			return true;
		}
	}

	private BoneAnimation boneAnim;

	public BoneAnimation BoneAnim {
		get {
			return this.boneAnim;
		}
	}

	public bool HasAnimationClip(string _name)
	{
		if(this.BoneAnim == null) {
			return false;
		}
		return !(this.BoneAnim.GetAnimationClipIndex(_name) == -1);
	}

	private bool isAutoDisable = false;

	private bool autoPlay = false;

	private Queue<string> animQue = new Queue<string>();

	public AudioClip SE = null;

	public bool HasSe
	{
		get {
			return this.SE != null;
		}
	}

	private Action<AudioClip> sePlayer = null;
	public void AttachSePlayer(Action<AudioClip> _player)
	{
		this.sePlayer = _player;		
	}

	private void OnEnable()
	{
		this.autoPlay = this.playAutomatically;
	}
	
	private void OnDisable()
	{
		this.Stop ();
	}

	private void OnDestroy()
	{
		this.target = null;
	}
	
	private void Awake()
	{
		this.boneAnim = this.gameObject.GetComponent<BoneAnimation>();
		if (this.boneAnim != null) {
			// Playback is driven only by this controller, so the component's own autoplay is
			// switched off.
			this.boneAnim.playAutomatically = false;
		}
	}

	private void Start()
	{
		this.autoPlay = this.playAutomatically;
		if (this.boneAnim != null) {
			this.boneAnim.RegisterUserTriggerDelegate( UserTrigger );
			this.boneAnim.updateColors = true;
		}
	}

	private void Update()
	{
		if (autoPlay) {
			PlayExec ();
			autoPlay = false;
		}
		// Only one queued clip starts per frame, once the current clip has finished.
		if (animQue.Count > 0 && Playing == false) {
			string name = animQue.Dequeue();
			PlayExec ( name );
		}
		// The callback is cleared before it is invoked, so a Play call inside it can set a new
		// callback without losing it.
		if (finished != null && Playing == false && animQue.Count < 1) {
			Action action = finished;
			finished = null;
			action();
		}
		// Deactivates only once the queue is empty as well, so queued clips still play first.
		if (isAutoDisable && Playing == false && animQue.Count < 1) {
			this.gameObject.SetActive(false);
			isAutoDisable = false;
		}
	}
	
	private void PlayExec(string name = null) {
		// Playing reactivates the object, undoing any earlier auto-disable.
		if (this.gameObject.activeSelf == false) {
			this.gameObject.SetActive(true);
		}

		// Uses boneAnim without a null check, so calls need a BoneAnimation on this object.
		if (this.boneAnim.isPlaying) {
			boneAnim.Stop();
		}
		this.isPlaying = true;
		if (string.IsNullOrEmpty(name)) {
			boneAnim.Play ();
		} else {
			boneAnim.Play (name);
		}	
	}

	/// @fn Play(string name = null, System.Action m = null)
	/// @brief アニメーション再生.
	///
	/// @li name は、NULL or 再生したいアニメーションのクリップ名.
	/// @li m は、再生アニメーションが完了した時点で呼ばれるデリゲートメソッド
	///           - NULL でも構わない
	///           - Playing がコールする
	///
	public void Play (string name = null, System.Action m = null)
	{
		// A null callback keeps any pending one instead of clearing it.
		if (m != null) {
			this.finished = m;
		}
		// A direct Play discards queued clips.
		if (this.animQue.Count > 0) {
			 this.animQue.Clear();
		}
		PlayExec (name);
	}
	/// @fn PlayToDisable(string name = null, System.Action m = null)
	/// @brief アニメーション再生後に自身を無効化.
	///
	/// @li name は、NULL or 再生したいアニメーションのクリップ名.
	/// @li m は、再生アニメーションが完了した時点で呼ばれるデリゲートメソッド.
	///           - NULL でも構わない
	///           - Playing がコールする. どちらかといえば、Playback してから SetActive(false).
	///
	public void PlayToDisable (string name = null, System.Action m = null)
	{
		if (m != null) {
			this.finished = m;
		}
		if (this.animQue.Count > 0) {
			this.animQue.Clear();
		}
		PlayExec (name);
		// Set after PlayExec, which reactivates the object, so the hide waits for this clip.
		this.isAutoDisable = true;
	}

	/// @fn PushAnim(string name)
	/// @brief アニメーション再生キュー.
	///
	/// name は、NULL or 再生したいアニメーションのクリップ名.
	///
	public void PushAnim (string name)
	{
		this.animQue.Enqueue(name);
	}

	/// @fn Stop()
	/// @brief アニメーションの停止.
	///
	/// 停止.
	///
	public void Stop ()
	{
		// Returns early when Playing is false, in which case isAutoDisable stays set.
		if (this.Playing == false) {
			return;
		}
		this.boneAnim.Stop ();
		this.isAutoDisable = false;
	}

	/// @fn StopToDisable()
	/// @brief アニメーションの停止と自身の無効化
	///
	/// 停止して、自身のgameObjectを無効にする.
	///
	public void StopToDisable ()
	{
		if (this.Playing) {
			this.boneAnim.Stop ();
		}
		if (this.gameObject.activeSelf) {
			this.gameObject.SetActive(false);
		}
		this.isAutoDisable = false;
	}

	/// @fn SetColor(Color color)
	/// @brief アニメーションに色を載せる(絶対色)
	///
	public void SetColor (Color color)
	{
		if (this.boneAnim != null && this.boneAnim.gameObject.activeInHierarchy) {
			this.boneAnim.SetMeshColor (color);
		}
	}
	/// @fn SetAlpha(float alpha)
	/// @brief アニメーションにアルファをセットする。
	///
	public void SetAlpha (float alpha)
	{
		if (this.boneAnim != null && this.boneAnim.gameObject.activeInHierarchy) {
			// Keeps the current RGB and replaces only the alpha.
			Color prevColor = this.boneAnim.mMeshColor;
			this.boneAnim.SetMeshColor( new Color(prevColor.r, prevColor.g, prevColor.b, alpha) );
		}
	}

	/// @fn UserTrigger(UserTriggerEvent userTriggerEvent)
	/// @brief アニメーションに仕込んだ、イベントトリガをコールするメソッド 
	///
	public void UserTrigger(UserTriggerEvent userTriggerEvent) {
		if (userTriggerEvent.tag == "stop") {
			this.isPlaying = false;
		}
		// The SE plays only when both a player and a clip are attached.
		if (userTriggerEvent.tag == "onSePlay" && sePlayer != null && this.SE != null) {
			sePlayer(this.SE);
		}
		// / 受信の仕組みを作る
		if (this.target != null) {
			this.target.ReceiveMessage(this, userTriggerEvent.tag);
		}
	}
}
