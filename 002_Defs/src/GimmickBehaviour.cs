/*
 * Abstract component base holding a type and two part-info callbacks.
 */
using UnityEngine;

public abstract class GimmickBehaviour : UnityEngine.MonoBehaviour
{
	protected int type;
	protected System.Action<GimmickPartsInfo> actionCallback;
	protected System.Action<GimmickPartsInfo> finishCallback;
}
