/*
 * Moves a particle effect object downward along a heading that wanders at random intervals, until
 * a set time has passed. Build stores the parameters, picks the first heading and interval, places
 * the object, plays the effect and clears isEnd so Update starts moving it. Once elapsed time
 * reaches the end time, Dispose stops the effect and runs the end callback.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Co010 ライトスパーク
/// </summary>
public class SkillCo010LightSparkController : MonoBehaviour
{
	//=private=
	private EffectController effCtrl;
	private ParticleSystem ps;
	private System.Action whenEnd;
	private Vector3 dir;
	private float fallDegree;
	private float fallDegreeMax;
	private float velocity;
	private float degreeChangeMax;
	private float degreeChangePeriodMax;
	private float degreeChangePeriod;
	private float degreeChangeTime;
	private float effectEndTime;
	private float effectTime;
	//処理やめるフラグ.
	private bool isEnd = true;

	//=プロパティ=
	public bool IsEnd { get { return isEnd; } }

	#region MonoBehaviour methods.
	/// <summary>
	/// If either component is missing, Build returns early and isEnd stays true, so Update never
	/// moves the object.
	/// </summary>
	void Awake()
	{
		effCtrl = gameObject.GetComponent<EffectController>();
		ps = gameObject.GetComponent<ParticleSystem>();
	}

	void Update()
	{
		if (isEnd) {
			return;
		}

		effectTime += Time.deltaTime;
		degreeChangeTime += Time.deltaTime;
		// A long frame can cross several intervals. Each crossing picks a new interval and a new
		// heading, so no heading change is lost.
		while (degreeChangeTime > degreeChangePeriod) {
			degreeChangeTime -= degreeChangePeriod;
			UpdateDegreeChangePeriod();
			UpdateDir();
		}

		// dir already includes velocity, so the object moves velocity units per second.
		gameObject.transform.localPosition += dir * Time.deltaTime;
		if (effectTime >= effectEndTime) {
			Dispose();
		}
	}
	#endregion MonoBehaviour methods.

	#region Public methods.
	public void Build(tk2dSpriteCollectionData scData, System.Action _whenEnd, Vector3 _startPos, float _fallDegree, float _fallDegreeMax, float _velocity, float _degreeChangeMax, float _degreeChangePeriodMax, float _effectEndTime)
	{
		if (effCtrl == null ||
				ps == null) {
			return;
		}

		whenEnd = _whenEnd;
		fallDegree = _fallDegree;
		fallDegreeMax = _fallDegreeMax;
		velocity = _velocity;
		degreeChangeMax = _degreeChangeMax;
		degreeChangePeriodMax = _degreeChangePeriodMax;
		degreeChangeTime = 0f;
		UpdateDir();
		UpdateDegreeChangePeriod();
		effectEndTime = _effectEndTime;
		gameObject.transform.localPosition = _startPos;
		effCtrl.Play();
		effectTime = 0f;
		isEnd = false;
	}

	private void UpdateDir()
	{
		// The heading takes a random step and is then clamped to ±fallDegreeMax. With velocity 100
		// and a heading of 30 degrees, dir is about (50, -86.6, 0); a heading of 0 points straight
		// down.
		fallDegree += Random.Range(-degreeChangeMax, degreeChangeMax);
		if (fallDegree > fallDegreeMax) {
			fallDegree = fallDegreeMax;
		}
		if (fallDegree < -fallDegreeMax) {
			fallDegree = -fallDegreeMax;
		}

		float rad = fallDegree * Mathf.Deg2Rad;
		dir = new Vector3(Mathf.Sin(rad) * velocity, -Mathf.Cos(rad) * velocity, 0f);
	}

	private void UpdateDegreeChangePeriod()
	{
		// Intervals fall anywhere from 0 to degreeChangePeriodMax, so heading changes come at
		// uneven times.
		degreeChangePeriod = Random.Range(0f, degreeChangePeriodMax);
	}

	private void Dispose()
	{
		if (isEnd) {
			return;
		}
		isEnd = true;

		if (effCtrl != null) {
			effCtrl.Stop();
		}

		if (whenEnd != null) {
			// The field is cleared before the call. If the callback starts a new Build, the
			// callback that Build stores is not wiped afterwards.
			System.Action _whenEnd = whenEnd;
			whenEnd = null;
			_whenEnd();
		}
	}
	#endregion Public methods.
}
