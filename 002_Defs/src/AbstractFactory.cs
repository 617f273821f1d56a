using UnityEngine;

/// <summary>
/// Base class for factories.
/// </summary>
public abstract class AbstractFactory : SingletonMonoBehaviour
{
	/// <summary>
	/// Attaches the root.
	/// </summary>
	/// <param name="root">Root.</param>
	public void AttachRoot(GameObject root, int index)
	{
		// The array is made on first attach with rootNum slots, so a later change to rootNum does
		// not resize it.
		if (this.root == null)
		{
			this.root = new GameObject[this.rootNum];
		}
		// index must be below rootNum; attaching twice at one index replaces the earlier root.
		this.root[index] = root;
	}

	/// <summary>
	/// The root.
	/// </summary>
	protected GameObject[] root;

	/// <summary>
	/// Dispose this instance.
	/// </summary>
	public virtual void Dispose()
	{
	}

	/// <summary>
	/// The root number.
	/// </summary>
	public int rootNum = 1;
}
