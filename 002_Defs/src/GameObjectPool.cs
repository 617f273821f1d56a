/*
 * Keeps GameObjects on a last-in-first-out stack for reuse. Push deactivates an object before
 * storing it, and Pop reactivates the object it takes out. PushRange stores objects exactly as
 * given.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameObjectをプールして再利用するためのクラス
/// </summary>
public class GameObjectPool
{
    private Stack<GameObject> gameObjects;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GameObjectPool()
    {
        this.gameObjects = new Stack<GameObject>();
    }
    public GameObjectPool(int capacity)
    {
        this.gameObjects = new Stack<GameObject>(capacity);
    }

    /// <summary>
    /// プールしてあるゲームオブジェクトの数を返す
    /// </summary>
    public int Count
    {
        get
        {
            return this.gameObjects.Count;
        }
    }

    /// <summary>
    /// プールにゲームオブジェクトを入れる
    /// </summary>
    /// <param name="obj">プールしたいゲームオブジェクト</param>
    public void Push(GameObject obj)
    {
        // Null is dropped here, so this path never stores a null entry.
        if (obj == null)
        {
            return;
        }

        obj.SetActive(false);
        this.gameObjects.Push(obj);
    }
    public void PushRange(IEnumerable<GameObject> objs)
    {
        if (objs == null)
        {
            return;
        }

        foreach (GameObject obj in objs)
        {
            // Entries keep their current active state, and null entries are not filtered out.
            this.gameObjects.Push(obj);
        }
    }

    /// <summary>
    /// プールからゲームオブジェクトを取り出す
    /// </summary>
    /// <returns>取り出したゲームオブジェクト</returns>
    public GameObject Pop()
    {
        // Stack<T>.Pop throws InvalidOperationException when the pool is empty, so check Count
        // first. The most recently pushed object comes out first.
        GameObject obj = this.gameObjects.Pop();

        // This guard matters for null entries that came in through PushRange.
        if (obj != null)
        {
            obj.SetActive(true);
        }

        return obj;
    }
}
