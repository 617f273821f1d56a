using UnityEngine;

/// <summary>
/// The intruder that breaks into the login bonus roulette: it shows itself with its balloon for
/// PlayTime seconds, then hides and hands back to the roulette.
/// </summary>
public class LoginBonusIntruderController : MonoBehaviour
{
	private readonly float PlayTime = 1.5f;

	public GameObject balloonObj;

	private float animTimer;
	private System.Action onFinished;

	public void Play(System.Action onFinished)
	{
		this.onFinished = onFinished;
		animTimer = 0;
		UnityUtility.Active(gameObject);
		if (balloonObj != null) balloonObj.GetComponent<RouletteIntruderBalloonController>().Play();
	}

	void Update()
	{
		if (onFinished == null) return;
		animTimer += Time.deltaTime;
		if (animTimer >= PlayTime)
		{
			System.Action act = onFinished;
			onFinished = null;
			UnityUtility.Deactive(gameObject);
			act();
		}
	}
}
