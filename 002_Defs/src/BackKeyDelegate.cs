using System;
using UnityEngine;

public class BackKeyDelegate : MonoBehaviour
{
    Action onReturnKey;

	public void Setup(Action onReturnKey_)
	{
	    onReturnKey = onReturnKey_;
	}

	public void Clear()
	{
	    onReturnKey = null;
	}

	/// <summary>
	/// GetKeyDown is true only on the frame the key is pressed, so the callback fires once per press.
	/// </summary>
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
		    Ext.ActionUtility.SafeInvoke(onReturnKey);
		}
	}

}
