/*
 * Switches between the guard and weak combo labels, turning one on and the other off through
 * UnityUtility. Shake and alpha calls go to the ComboBuffTextController of the active label. The
 * controllers are fetched in Awake, so the Boot methods rely on Awake having run.
 */
using UnityEngine;

public class ComboBuffTextRootController : MonoBehaviour
{
	[SerializeField]    GameObject  objComboGuard;
	[SerializeField]    GameObject  objComboWeak;

    ComboBuffTextController ctlComboGuard;
	ComboBuffTextController ctlComboWeak;

	void Awake ()
    {
        ctlComboGuard = objComboGuard.GetComponent<ComboBuffTextController>();
		ctlComboWeak  = objComboWeak.GetComponent<ComboBuffTextController>();
	}

	// Use this for initialization
	void Start ()
    {
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void StopShake()
	{
		if(objComboWeak.activeSelf)
			ctlComboWeak.StopShake();
		
		if(objComboGuard.activeSelf)
			ctlComboGuard.StopShake();
	}

	/// <summary>
	/// Alpha is reset after the switch so that SetAlpha reaches the label just turned on, since it
	/// skips objects whose activeSelf is false.
	/// </summary>
	public void BootGuard(bool isUpOffset, bool withShake)
	{
		UnityUtility.Deactive(objComboWeak);
		UnityUtility.Active(objComboGuard);

		if(withShake)
			ctlComboGuard.StartShake(isUpOffset);
		else
			ctlComboGuard.StopShake();

		SetAlpha(1.0f);
	}

	public void BootWeak(bool isUpOffset, bool withShake)
	{
		UnityUtility.Active(objComboWeak);
		UnityUtility.Deactive(objComboGuard);

		if(withShake)
			ctlComboWeak.StartShake(isUpOffset);
		else
			ctlComboWeak.StopShake();
		
		SetAlpha(1.0f);
	}

	public void SetAlpha(float alpha)
	{
		if(ctlComboWeak  != null && objComboWeak != null  &&  objComboWeak.activeSelf)
			ctlComboWeak.SetAlpha(alpha);
		
		if(ctlComboGuard != null && objComboGuard != null && objComboGuard.activeSelf)
			ctlComboGuard.SetAlpha(alpha);
	}

}
