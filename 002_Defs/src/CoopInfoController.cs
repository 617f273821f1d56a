/*
 * Drives a one-line coop status label through a state machine that Awake creates, Update ticks and
 * Setup starts, so Setup must run after Awake. Idle shows a "none" text until an event master
 * exists for the current server time. The label then alternates every two seconds between the
 * event period and the room's time limit, the latter only while the room status is valid, with a
 * short fade-out between them. The states share counter, the fade-out target in nextState, and
 * onOff, which LateUpdate applies as alpha.
 */
using System;
using UnityEngine;
using Fsm;

public class CoopInfoController: MonoBehaviour
{
	/// <summary>
	/// Seconds for onOff to cross the whole 0..1 range; at 60 fps that is six frames.
	/// </summary>
	private const float FadeTime = 0.1f;
	private const float SwitchTime = 2f;

	[SerializeField]
	private tk2dSlicedSprite bg;

	[SerializeField]
	private UIShadowTextController text;

	[SerializeField]
	private AlphaAnimationController alphaAnimation;

	private Fsm.SimpleStateMachine state;
	/// <summary>
	/// State entered when StateFadeOut finishes; set right before each transition to StateFadeOut.
	/// </summary>
	private Fsm.State nextState;

	private float counter;
	/// <summary>
	/// Label alpha in 0..1; it starts at 0, so the first state fades in.
	/// </summary>
	private float onOff;

	public void Setup()
	{
		this.bg.color = Color.white;

		this.alphaAnimation.SetAlpha(1f);

		// Alpha set above is replaced by onOff in the next LateUpdate.
		this.state.Transition(new Fsm.State(this.StateIdle));
	}

	private void Awake()
	{
		this.state = new Fsm.SimpleStateMachine();
	}

	private void Update()
	{
		this.state.Update();
	}

	private void LateUpdate()
	{
		// Runs after Update, so this frame's fade step is shown.
		this.alphaAnimation.SetAlpha(onOff);
	}

	private void StateIdle(Fsm.Signal signal)
	{
		switch (signal)
		{
		case Fsm.Signal.Enter:
			UnityUtility.SetText(this.text, StringUtility.Menu.Home.CoopInfoNone);
			break;

		case Fsm.Signal.Execute:
			DateTime now = WWWManager.Instance.Now;
			MpEventDateMasterModel master = MpUtility.GetCurrentEventMaster(now);
			if (master != null)
			{
				// An event now exists: leave Idle to show its period.
				this.state.Transition(new Fsm.State(StateMapPeriod));
				return;
			}

			FadeIn();
			break;
		}
	}

	private void StateMapPeriod(Fsm.Signal signal)
	{
		DateTime now = WWWManager.Instance.Now;
		// Looked up on every signal so an ended event returns the label to Idle.
		MpEventDateMasterModel master = MpUtility.GetCurrentEventMaster(now);

		switch (signal)
		{
		case Fsm.Signal.Enter:
		{
			if (master == null)
			{
				this.state.Transition(new Fsm.State(StateIdle));
				return;
			}

			this.counter = 0f;

			DateTime onlineAt = master.BeginAt;
			DateTime offlineAt = master.EndAt;
			// Begin month, day, hour and minute, then the same four for the end.
			string periodText = string.Format(StringUtility.Menu.Home.CoopInfoMapPeriod, onlineAt.Month, onlineAt.Day, onlineAt.Hour, onlineAt.Minute, offlineAt.Month, offlineAt.Day, offlineAt.Hour, offlineAt.Minute);
			UnityUtility.SetText(this.text, periodText);
			break;
		}

		case Fsm.Signal.Execute:
		{
			if (master == null)
			{
				this.state.Transition(new Fsm.State(StateIdle));
				return;
			}

			FadeIn();
			this.counter += Time.deltaTime;

			// Without a valid room, counter keeps growing, so the switch happens on the first
			// valid frame.
			if (SwitchTime <= this.counter && MpUtility.IsRoomStatusValid())
			{
				this.nextState = new Fsm.State(StateRoomLimit);
				this.state.Transition(new Fsm.State(StateFadeOut));
			}
			break;
		}
		}
	}

	private void StateRoomLimit(Fsm.Signal signal)
	{
		DateTime now = WWWManager.Instance.Now;
		MpEventDateMasterModel master = MpUtility.GetCurrentEventMaster(now);

		switch (signal)
		{
		case Fsm.Signal.Enter:
		{
			if (master == null || !MpUtility.IsRoomStatusValid())
			{
				this.state.Transition(new Fsm.State(StateIdle));
				return;
			}

			this.counter = 0f;

			var createdAt = MpManager.Instance.roomStat.room.CreatedAt;
			// Remaining time derived from the room's creation time and now.
			var limit = MenuUtility.GetCoopRoomTimeLimit(createdAt, now);

			UnityUtility.SetText(this.text, string.Format(StringUtility.Menu.Home.CoopInfoRoomLimit, limit.Month, limit.Day, limit.Hour, limit.Minute));
			break;
		}

		case Fsm.Signal.Execute:
		{
			if (master == null)
			{
				this.state.Transition(new Fsm.State(StateIdle));
				return;
			}

			if (!MpUtility.IsRoomStatusValid())
			{
				// A lost room fades back to the period text rather than to Idle.
				this.nextState = new Fsm.State(StateMapPeriod);
				this.state.Transition(new Fsm.State(StateFadeOut));
				return;
			}

			FadeIn();
			this.counter += Time.deltaTime;

			if (SwitchTime <= this.counter)
			{
				this.nextState = new Fsm.State(StateMapPeriod);
				this.state.Transition(new Fsm.State(StateFadeOut));
			}
			break;
		}
		}
	}

	private void StateFadeOut(Fsm.Signal signal)
	{
		switch (signal)
		{
		case Fsm.Signal.Enter:
			this.counter = 0f;
			break;

		case Fsm.Signal.Execute:
			FadeOut();
			this.counter += Time.deltaTime;

			if (FadeTime <= this.counter)
			{
				// The next state's Enter resets counter, and its Execute fades onOff back up from
				// near 0.
				this.state.Transition(this.nextState);
			}
			break;
		}
	}

	private void FadeIn()
	{
		this.onOff = Mathf.Min(this.onOff + Time.deltaTime / FadeTime, 1f);
	}

	private void FadeOut()
	{
		this.onOff = Mathf.Max(this.onOff - Time.deltaTime / FadeTime, 0f);
	}
}
