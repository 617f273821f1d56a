/*
 * Builds and plays the cutin for one unit of the current user. SetUp fills the background, NEW
 * mark, name, rarity stars and a fresh unit animation. Play and PlayTutorial then show the object
 * and start PlayRoutine, which waits for the show time or a tap and then calls back. PlayRoutine
 * and TapMessage share isPlaying and tapped, so a tap counts only while that wait runs.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 新しいユニットを手に入れた時のカットイン（ガチャ、報酬、進化、覚醒、交換所、探索）。
/// SetUp で中身を決め、Play で表示して、終わると（タップか時間で）callback を呼ぶ。
/// 閉じる（gameObject を隠す）のは呼び出し側。
/// </summary>
public class UnitGetCutinViewController : MonoBehaviour
{
	public UnitGetCutinBackgroundController background;
	public GameObject unitAnimRoot;
	public tk2dTextMesh nameText;
	public RarityStarController rarityStar;
	public GameObject newMarkObj;

	[SerializeField]
	private float showTime = 3f;		// 何もしないで閉じるまでの秒数
	[SerializeField]
	private float shortShowTime = 1f;

	private UnitModel unit;
	private GameObject unitAnim;
	private bool isShort;
	private bool isPlaying;
	private bool tapped;

	/// <summary>
	/// uid のユーザーのユニットで中身を作る。覚醒や進化で手に入ったものには NEW を出さない。
	/// </summary>
	public void SetUp(int uid, bool isRare = false, bool isAwaken = false, bool isShort = false, bool isEvolution = false, bool noNewMark = false)
	{
		unit = UserManager.Instance.User.GetUnit(uid);
		this.isShort = isShort;
		if (background != null)
		{
			background.SetUp(isRare);
		}
		// The NEW mark is set before the null check, so it follows the flags even when the uid
		// finds no unit.
		UnityUtility.Active(newMarkObj, !(isAwaken || isEvolution || noNewMark));
		// With no unit, the name, stars and animation stay as the previous SetUp left them.
		if (unit == null)
		{
			return;
		}
		UnityUtility.SetText(nameText, unit.Name);
		if (rarityStar != null)
		{
			rarityStar.SetRarity(unit.Rarity);
		}
		// The earlier animation is destroyed first, so repeated SetUp calls keep only one.
		if (unitAnim != null)
		{
			UnitFactory.Instance.DestroyUnitAnim(unitAnim);
			unitAnim = null;
		}
		if (unitAnimRoot != null)
		{
			unitAnim = UnitFactory.Instance.CreateUnitAnim(unit.Id, true, unitAnimRoot, GameUtility.MENU_UNIT_ANIM_SCALE);
		}
	}

	/// <summary>
	/// 表示して、終わったら callback。skipAnim のときは待たずに終える。
	/// 表示の間は音楽を musicVolume に下げ、終わると元に戻す。
	/// </summary>
	public void Play(int uid, bool isRare, Action callback, bool skipAnim = false, bool isAwaken = false, bool isShort = false, bool isEvolution = false, float musicVolume = 1f)
	{
		SetUp(uid, isRare, isAwaken, isShort, isEvolution);
		gameObject.SetActive(true);
		// Play drops the tap flag; only PlayTutorial passes it on.
		StartCoroutine(PlayRoutine(skipAnim, musicVolume, (tap) =>
		{
			if (callback != null)
			{
				callback();
			}
		}));
	}

	/// <summary>
	/// チュートリアルのガチャ。callback にはタップで閉じたかを渡す。
	/// </summary>
	public void PlayTutorial(int uid, bool isRare, Action<bool> callback)
	{
		SetUp(uid, isRare);
		gameObject.SetActive(true);
		StartCoroutine(PlayRoutine(false, 1f, callback));
	}

	private IEnumerator PlayRoutine(bool skipAnim, float musicVolume, Action<bool> callback)
	{
		isPlaying = true;
		tapped = false;
		// Only a volume below 1 changes the music. For example, 0.5 lowers it and it is restored
		// to 1 afterwards, while the default 1 leaves it untouched.
		bool changeVolume = musicVolume < 1f;
		if (changeVolume)
		{
			SoundManager.Instance.SetMusicVolume(musicVolume, 1f);
		}
		if (!skipAnim)
		{
			float timer = 0f;
			// isShort comes from the last SetUp; with the serialized defaults, a short cutin ends
			// after 1 second and a normal one after 3.
			float time = isShort ? shortShowTime : showTime;
			while (timer < time && !tapped)
			{
				timer += Time.deltaTime;
				yield return null;
			}
		}
		if (changeVolume)
		{
			SoundManager.Instance.SetMusicVolume(1f, 1f);
		}
		isPlaying = false;
		if (callback != null)
		{
			// The argument is true only when a tap ended the wait; with skipAnim there is no wait,
			// so it stays false.
			callback(tapped);
		}
	}

	/// <summary>
	/// 画面のタップ（ボタンから届く）で閉じる
	/// </summary>
	private void TapMessage()
	{
		if (isPlaying)
		{
			tapped = true;
		}
	}

	private void OnDestroy()
	{
		// The release is skipped when the factory reports no instance.
		if (unitAnim != null && !UnitFactory.isNullInstance)
		{
			UnitFactory.Instance.DestroyUnitAnim(unitAnim);
		}
	}
}
