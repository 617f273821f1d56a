/// <summary>
/// Unity 周りの共通処理: ゲームのクラスを受け取るもの
/// </summary>
public static partial class UnityUtility
{
	public static void SetText(this UIShadowTextController textCtrl, string text)
	{
		if (textCtrl == null)
		{
			return;
		}
		textCtrl.Text = text;
	}

	public static void SetText(this UIShadowTextController textCtrl, int num)
	{
		SetText(textCtrl, NumString(num));
	}

	/// <summary>
	/// アニメーションのポーズ
	/// Stops or resumes the bone animation where it stands, without changing the clip queue.
	/// </summary>
	public static void PauseAnimation(AnimationController anim, bool pause = true)
	{
		if (anim == null || anim.BoneAnim == null)
		{
			return;
		}
		anim.BoneAnim.enabled = !pause;
	}

	#region 変身演出
	public static bool isUndefined(this TransformVisualType type)
	{
		return type == TransformVisualType.Undefined;
	}

	public static bool isWave(this TransformVisualType type)
	{
		return type == TransformVisualType.Wave;
	}

	public static bool isFlashChange(this TransformVisualType type)
	{
		return type == TransformVisualType.FlashChange;
	}
	#endregion

	#region マルチ
	public static bool IsEmpty(this MpRtUserStampStructModel stamp)
	{
		return !stamp.IsValid;
	}
	#endregion
}
