/*
 * Fires bullets at a target unit. Each shot waits its delay, then spawns a bullet that flies for
 * one second. On arrival it applies gun damage, spawns the hit effect and damage number and plays
 * the hit sound. A counter rises per launched bullet and falls one second after each hit, so
 * Shooting is true while any bullet is in flight or within that second.
 */
using UnityEngine;
using System.Collections;

public class GvmGunEmitter : MonoBehaviour
{
	
	// 作成する弾プレハブ
	public GameObject[]	bulletPfb;
	
	// 作成するダメージ表示プレハブ
	public GameObject damageTextPfb;
	public GameObject damageEffectPfb;
	// 起点	
	public GameObject EmittPos;

	// 射撃SE
	public AudioClip shootSE;
	public AudioClip hitSE;

	// 連続攻撃中を表すセマフォ
	int		countingSemaphore = 0;
	public	bool	Shooting { get { return countingSemaphore > 0; } }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public	void	OnShot( int kind, Dmg atk, UnitController target, float delayTime = 0.0f, bool isLastBullet = false )
	{
		// kind 0 means no shot; other values are 1-based indices into bulletPfb.
		if( kind == 0 )
			return;
		
		StartCoroutine( DoShot( kind, atk, target, delayTime, isLastBullet ) );
	}
	
	IEnumerator DoShot( int kind, Dmg atk, UnitController target, float delayTime, bool isLastBullet = false  )
	{

		// The target position is read after the delay, so the shot aims at where the target is
		// then.
		yield return new WaitForSeconds( delayTime );

		// 攻撃相手の位置
		Vector3		targetPosition = target.SpritePosition;
		// 起点
		Vector3 startPos = EmittPos.transform.localPosition;

		// The end point scatters up to ±60 in x and ±100 in y around the target sprite. The
		// control point lies past it by a tenth of the horizontal distance times 5 to 7, because
		// integer Random.Range excludes its upper bound, and 190 to 910 above it; for example,
		// start x 0 and end x 200 give a control x of 300 to 340.
		Vector3		endPos = new Vector3( targetPosition.x + UnityEngine.Random.Range( -60f, 60f ), targetPosition.y + UnityEngine.Random.Range( -100f, 100f ), 0f );
		Vector3		offPos = new Vector3( endPos.x + Mathf.Abs( endPos.x - startPos.x ) / 10f * UnityEngine.Random.Range( 5, 8 ), endPos.y + 150f + UnityEngine.Random.Range( 1, 20 ) * 40f, 0f );

		// 弾プレハブの作成
		GameObject obj = GameObject.Instantiate( bulletPfb[ kind - 1 ] ) as GameObject;
		obj.transform.parent		= gameObject.transform;
		obj.transform.localPosition	= Vector3.zero;

		GvmBulletController bullet = obj.GetComponent<GvmBulletController>();

		// 射撃SE
		SoundManager.Instance.PlayOneShot( shootSE );
		// セマフォを一つインクリメントする
		countingSemaphore++;
		// The counter rises before launch, and the damage is applied only when the bullet arrives
		// one second later.
		bullet.Play( startPos, endPos, offPos, 1.0f, delegate () {
			
			// ダメージ表示＋ダメージ処理
			ReceiveAttackParam param = target.ReceiveAttack( atk, GameUtility.DamageType.Val, GameUtility.AttackType.Gun, GameUtility.MoveDir.None, false );
			
			//特殊シュート演出の為に強制的にスリープ状態に戻す
			if( isLastBullet == true )
				target.UnitRoot.RemoveSleep( target );
			
			// 攻撃エフェクトプレハブ
			GameObject effect = GameObject.Instantiate( damageEffectPfb );
			effect.transform.parent = gameObject.transform;
			effect.transform.localPosition = new Vector3( endPos.x, endPos.y, endPos.z - 30.0f );
			
			// 命中SE
			SoundManager.Instance.PlayOneShot( hitSE );
			
			// ダメージ数を表示するプレハブ
			GameObject pop = Instantiate( damageTextPfb );
			pop.transform.parent = gameObject.transform;
			pop.transform.localPosition = new Vector3( endPos.x, endPos.y, endPos.z - 60.0f );
			
			PopDamageTextController controller = pop.GetComponent<PopDamageTextController>();
			// Displays the final damage computed by ReceiveAttack, converted to long.
			controller.Play( (long)param.finalDmg.Val );
			
			// 1秒後にセマフォを減算する
			Invoke( "Finish", 1.0f );
		} );

	}
	
	// セマフォを減算する
	void Finish()
	{
		countingSemaphore--;
		
		// Clamping keeps surplus Finish calls from driving the count below zero.
		if (0 > countingSemaphore) {
			countingSemaphore = 0;
		}
	}
}
