/*
 * Produces a jittered position around a fixed origin for a set time. StartShake sets the duration
 * and a ±power square around the origin. Each Update then picks a random X and Y inside it,
 * keeping the origin's Z, until the time runs out and newPos returns to the origin.
 */
using UnityEngine;

public class FieldShake
{
	//定数.
	public const float DEFAULT_SHAKE_TIME = 0.5f;
	public const float DEFAULT_POWER = 2;

	//変数.
	private float lifeTime;

	private Vector3 initPos;

	public Vector3 newPos;

	private float lowRangeX;				//-X方向のランダムな範囲最低値.
	private float maxRangeX;				//-X方向のランダムな範囲最高値.

	private float lowRangeY;				//-Y方向のランダムな範囲最低値.
	private float maxRangeY;				//-Y方向のランダムな範囲最高値.

	private float pow = DEFAULT_POWER;

	public FieldShake(Vector3 _initPos)
	{
		initPos = _initPos;
	}

	public Vector3 InitPos{ get{return initPos;} }
	public float Power{ get{return pow;} set{pow = value;} }

	// 開始.
	//ShakeTime・・・揺れる時間.
	//_pow・・・ゆれの大きさ.(少ない方が小さい揺れ)
	public void StartShake(float shakeTime = DEFAULT_SHAKE_TIME, float _pow = DEFAULT_POWER)
	{
		newPos = initPos;
		pow = _pow;

		//X・Y座標のランダムな範囲設定
		lowRangeY = initPos.y - pow;
		maxRangeY = initPos.y + pow;
		lowRangeX = initPos.x - pow;
		maxRangeX = initPos.x + pow;

		//揺れる時間を設定
		lifeTime = shakeTime;
	}

	public void Update()
	{
		// Once the time is used up it is clamped to exactly 0, which IsShake compares against.
		// IsShake therefore stays true for the one frame whose subtraction went below zero.
		if(lifeTime <= 0){
			//時間終了
			newPos = initPos;
			lifeTime = 0;
		}else if(lifeTime > 0){
			//時間を減算
			lifeTime -= Time.deltaTime;

			float X = Random.Range(lowRangeX, maxRangeX);
			float Y = Random.Range(lowRangeY,maxRangeY);
			newPos.Set(X, Y, initPos.z);
		}
	}

	public bool IsShake()
	{
		if(lifeTime == 0){
			return false;
		}
		return true;
	}

	public void Stop()
	{
		lifeTime = 0;
		newPos = initPos;
	}

}
