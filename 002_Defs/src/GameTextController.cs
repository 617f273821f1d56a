/*
 * Abstract base for game texts: stores a GameText index and offers an empty Build hook.
 */
using System;
using UnityEngine;

// ゲーム上で表示するテキストの基底クラス
public abstract class GameTextController : MonoBehaviour
{
	GameText index;
	public GameText Index
	{
		get { return index; }
		set { index = value; }
	}

	public virtual void Build (int prm)
	{
	}
}
