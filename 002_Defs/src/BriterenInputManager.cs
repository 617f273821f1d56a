using System;
using UnityEngine;

/// <summary>
/// タッチ入力の通知
/// Reads the touch screen (the left mouse button in the editor) once a frame and tells the
/// subscribers where a touch went down, moved, went up or was cancelled, and how far two fingers
/// pinched. The manager puts itself on /ManagerCollection when the first handler subscribes.
/// </summary>
public class BriterenInputManager : SingletonMonoBehaviour
{
	private static event Action<Vector2> touchDown;
	private static event Action<Vector2> touchMove;
	private static event Action<Vector2> touchUp;
	private static event Action<Vector2> touchCancel;
	private static event Action<float> touchPinch;

	public static event Action<Vector2> inputTouchDownEvent
	{
		add { Attach(); touchDown += value; }
		remove { touchDown -= value; }
	}

	public static event Action<Vector2> inputTouchMoveEvent
	{
		add { Attach(); touchMove += value; }
		remove { touchMove -= value; }
	}

	public static event Action<Vector2> inputTouchUpEvent
	{
		add { Attach(); touchUp += value; }
		remove { touchUp -= value; }
	}

	public static event Action<Vector2> inputTouchCancelEvent
	{
		add { Attach(); touchCancel += value; }
		remove { touchCancel -= value; }
	}

	/// <summary>
	/// 二本指の間隔の変化 (ピクセル、広がるとプラス)
	/// </summary>
	public static event Action<float> inputTouchPinchEvent
	{
		add { Attach(); touchPinch += value; }
		remove { touchPinch -= value; }
	}

	private static BriterenInputManager instance;

	/// <summary>タッチ中 (指 0 が画面に触れている)</summary>
	private bool touching;

	private Vector2 lastPos;

	/// <summary>前フレームの二本指の間隔。0 はピンチなし</summary>
	private float lastPinchDistance;

	private static void Attach()
	{
		if (instance == null)
		{
			instance = GetManager<BriterenInputManager>();
		}
	}

	protected override void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		if (Application.isEditor)
		{
			UpdateMouse();
		}
		else
		{
			UpdateTouches();
		}
	}

	private void UpdateMouse()
	{
		Vector2 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			Down(pos);
		}
		else if (Input.GetMouseButton(0))
		{
			Move(pos);
		}
		else if (touching)
		{
			Up(pos);
		}
	}

	private void UpdateTouches()
	{
		int count = Input.touchCount;
		bool found = false;
		for (int i = 0; i < count; i++)
		{
			Touch t = Input.GetTouch(i);
			// Only finger 0 drives down, move and up, as in TouchUtility.
			if (t.fingerId != 0)
			{
				continue;
			}
			found = true;
			switch (t.phase)
			{
			case TouchPhase.Began:
				Down(t.position);
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				if (!touching)
				{
					Down(t.position);
				}
				else
				{
					Move(t.position);
				}
				break;
			case TouchPhase.Ended:
				Up(t.position);
				break;
			case TouchPhase.Canceled:
				Cancel(t.position);
				break;
			}
		}
		// A finger that is gone without an Ended phase ends the touch where it was last seen.
		if (!found && touching)
		{
			Up(lastPos);
		}
		UpdatePinch(count);
	}

	private void UpdatePinch(int count)
	{
		if (count < 2)
		{
			lastPinchDistance = 0f;
			return;
		}
		float distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
		if (lastPinchDistance > 0f && touchPinch != null && distance != lastPinchDistance)
		{
			touchPinch(distance - lastPinchDistance);
		}
		lastPinchDistance = distance;
	}

	private void Down(Vector2 pos)
	{
		touching = true;
		lastPos = pos;
		if (touchDown != null)
		{
			touchDown(pos);
		}
	}

	private void Move(Vector2 pos)
	{
		if (pos == lastPos)
		{
			return;
		}
		lastPos = pos;
		if (touchMove != null)
		{
			touchMove(pos);
		}
	}

	private void Up(Vector2 pos)
	{
		touching = false;
		if (touchUp != null)
		{
			touchUp(pos);
		}
	}

	private void Cancel(Vector2 pos)
	{
		touching = false;
		if (touchCancel != null)
		{
			touchCancel(pos);
		}
	}
}
