/*
 * Holds serialized weakness-mark objects in normal and large variants, plus a sound-effect table
 * indexed by AwkSe. It plays a chosen clip as a one-shot through SoundManager.
 */
using UnityEngine;

public class AwakenUiObj : MonoBehaviour
{
	public enum AwkSe
	{
		WeakAttch,

		Num
	}

	public GameObject[]	m_wknMarkNormal = new GameObject[16];
	public GameObject[] m_wknMarkLarge  = new GameObject[16];
	[SerializeField]
	AudioClip[]			m_awkSE = new AudioClip[(int)AwkSe.Num];

	void Awake() {}

	void Start() {}

	void Update() {}

	public AudioClip GetSe( AwkSe _se ) {
		// Num is the table size, not a real effect. Values from Num upward return null, and PlaySe
		// then plays nothing.
		if( _se >= AwkSe.Num ) {
			return null;
		}

		return m_awkSE[(int)_se];
	}

	public void PlaySe( AwkSe _se ) {
		AudioClip audioClip = GetSe( _se );
		if( audioClip == null ) {
			return;
		}

		SoundManager.Instance.PlayOneShot( audioClip );
	}
}
