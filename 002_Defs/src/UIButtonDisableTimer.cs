/*
 * Disables a tk2dUIButton for a set number of seconds, counting down in Update and re-enabling the
 * button when the timer reaches zero. An optional pauser function freezes the countdown while it
 * returns true.
 */
using System;
using UnityEngine;

/// <summary>
/// tk2DButtonの入力停止を、フレーム数制御で行うClass
/// </summary>
[RequireComponent(typeof(tk2dUIButton))]
public class UIButtonDisableTimer : MonoBehaviour
{
    tk2dUIButton button;
    float timer;
    Func<bool> pauser;

    /// <summary>
    /// 入力禁止処理
    /// </summary>
    /// <param name="time">禁止させたい時間</param>
    public void StartDisable(float time)
    {
        timer = time;
        // Calling this again while a countdown is running restarts the timer from the new time.
        button.Disable = true;
    }

    /// <summary>
    /// 入力禁止カウントダウンを止める処理
    /// </summary>
    public void StopTimer()
    {
        timer = 0; 
    }

    /// <summary>
    /// カウントダウンの一時停止、恒常的に入力禁止にしたいなら、デッキ編成画面などで使われていた SetLockWhenScrolling を使うと良いかも
    /// </summary>
    /// <param name="pauser_"></param>
    public void SetPauser(Func<bool> pauser_)
    {
        pauser = pauser_;
    }

    private void Awake()
    {
        button = GetComponent<tk2dUIButton>();
    }

    private void Update()
    {
        if (0 < timer)
        {
            // While paused the timer keeps its value and the button stays disabled.
            if (IsPausing())
            {
                return;
            }

            // Clamping at zero makes the exact equality check below reliable. For example, 0.01
            // left minus a 0.016 frame gives 0 rather than a negative value.
            timer = Mathf.Max(timer - Time.deltaTime, 0);

            if (timer == 0)
            {
                button.Disable = false;
            }
        }
    }

    private bool IsPausing()
    {
        return pauser != null && pauser();
    }
}
