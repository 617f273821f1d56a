using UnityEngine;
using System.Collections.Generic;

public class UnitFriendBuffController : MonoBehaviour
{
	private List<FriendBuffModel> items = new List<FriendBuffModel>();
	#region Property
	private List<FriendBuffModel> Items
	{
		get { return items; }
	}
	#endregion
	#region Public関数
	/// <summary>
	/// Checks whether any added entry has this buff as its aim.
	/// </summary>
	public bool HasBuff( FriendBuff buff )
	{
		foreach( FriendBuffModel p in items )
		{
			if( p.aim == buff )
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns the value of the first entry that matches, so duplicates added later are ignored.
	/// Returns 0 when nothing matches.
	/// </summary>
	public int GetVal( FriendBuff buff )
	{
		foreach( FriendBuffModel p in items )
		{
			if( p.aim == buff )
			{
				return p.val;
			}
		}
		return 0;
	}
	#endregion
	// Use this for initialization
	void Awake()
	{
	}
	void Start()
	{
	}
	// Update is called once per frame
	void Update()
	{
	}
	/// <summary>
	/// バフオンを追加。
	/// </summary>
	/// <param name='item'>
	/// 追加するオン.
	/// </param>
	public void SetOn( FriendBuffModel item )
	{
		// The same buff can be added more than once.
		items.Add( item );
	}
}
