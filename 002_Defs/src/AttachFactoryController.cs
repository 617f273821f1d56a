using UnityEngine;

/// <summary>
/// Attach factory controller.
/// </summary>
public class AttachFactoryController : MonoBehaviour
{
	/// <summary>
	/// The name of the factory.
	/// </summary>
	public string factoryName = string.Empty;

	/// <summary>
	/// The index.
	/// </summary>
	public int index = default(int);

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// The factory is looked up in Awake, so it has to exist before this object wakes, or
		// nothing is attached.
		AbstractFactory abstractFactory = GameUtility.GetFactory(this.factoryName);
		if (abstractFactory != null)
		{
			abstractFactory.AttachRoot(base.gameObject, this.index);
		}
	}
}
