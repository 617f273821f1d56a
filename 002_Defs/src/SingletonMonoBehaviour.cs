/*
 * Provides static lookups that return a component of type T hung on a named root GameObject. The
 * root is found in the scene, or instantiated from a Resources prefab of that name, or created
 * empty; T is then taken from it or added to it. GetManager uses the ManagerCollection root and
 * GetFactory uses Factory. GetDynamicFactory skips roots and searches the scene for any T. Once a
 * subclass instance gets OnApplicationQuit, all lookups return null, so shutdown code does not
 * spawn new objects.
 */
using UnityEngine;

/// <summary>
/// 各シーンで使用するシングルトンオブジェクトの親クラス.
/// 自らを取得するまでの流れは以下の通り
/// 1. シーン上に(動的に)存在しないかを確認
/// 2. Resourcesから取得
/// 3. GameObject自体を生成
/// </summary>
public abstract class SingletonMonoBehaviour : MonoBehaviour
{
    private static bool isQuitting = false;

    protected abstract void OnDestroy();

    private void OnApplicationQuit()
    {
        // The flag is static, so one quitting instance blocks lookups for every subclass.
        isQuitting = true;
    }

    public static T GetManager<T>(bool dontQuittingChkOnEditor = false) where T : Component
    {
        return GetInstance<T>("ManagerCollection", dontQuittingChkOnEditor);
    }

    public static T GetFactory<T>() where T : Component
    {
        return GetInstance<T>("Factory");
    }

    /// <summary>
    /// このシングルトンは動的に確認する場合に使用する
    /// </summary>
    public static T GetDynamicFactory<T>() where T : Component
    {
        // 終了していたら何もさせない
        if (isQuitting)
        {
            return null;
        }

        // ここではシーンで動的に見つけさせる
        return FindObjectOfType(typeof(T)) as T;
    }

    /// <summary>
    /// シングルトン取得を行う
    /// </summary>
    private static T GetInstance<T>(string typeName, bool dontQuittingChkOnEditor = false) where T : Component
    {
        // 終了していたら何もさせない
        if (isQuitting)
        {
            return null;
        }

        // スタート地点であるGameObjectをシーン内から検索したり、生成したりして取得
        GameObject managerGameObject = GameObject.Find("/" + typeName);
        if (managerGameObject == null)
        {
            // Resource直下から探してインスタンス化する。
            Object resource = Resources.Load(typeName);
            // Unity's implicit bool is false for a missing asset, so an empty GameObject is
            // created as the fallback.
            if (resource)
            {
                managerGameObject = Instantiate(resource) as GameObject;
            }
            if (managerGameObject == null)
            {
                managerGameObject = new GameObject(typeName);
            }
        }

        // 生成したGameObjectにコンポーネントをつけて返却
        if (managerGameObject)
        {
            // An existing T is reused; otherwise exactly one is added, so repeated calls do not
            // stack components.
            if (managerGameObject.GetComponent(typeof(T)))
            {
                return managerGameObject.GetComponent(typeof(T)) as T;
            }
            else
            {
                return managerGameObject.AddComponent(typeof(T)) as T;
            }
        }

        // 生成失敗
        return null;
    }
}
