/*
 * Polls groups of asset bundle loads once per frame and fires callbacks as they complete. A caller
 * gets an operation with an end callback from GetLoadOperation and adds AssetBundleRequests to it,
 * each with its own action. Each Update runs a request's action on the first frame it reports
 * isDone, and once every request in an operation is finished it invokes the end callback and drops
 * that operation.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The AssetLoadHelper
/// </summary>
public class AssetLoadHelper : MonoBehaviour
{
  System.Collections.Generic.List<AssetLoadOperaion> opes = new List<AssetLoadOperaion>();
  



  /// <summary>
  /// 生成
  /// </summary>
  public static AssetLoadHelper Create(GameObject obj)
  {
    return obj.AddComponent<AssetLoadHelper>();
  }

  /// <summary>
  /// 更新クラスを返す
  /// </summary>
  public AssetLoadOperaion GetLoadOperation(System.Action whenEnd)
  {
    // The operation starts empty; if no request is added to it before the next Update, its end
    // callback fires on that Update.
    AssetLoadOperaion operation = new AssetLoadOperaion(whenEnd);
    opes.Add(operation);
    return operation;
  }

  void Start ()
  {
  }
	
  void Update ()
  {
    if(opes == null || opes.Count == 0)
    {
      return;
    }

    System.Func<AssetLoadOperaion, bool> func = o =>
    {
      if(o == null)
      {
        return false;
      }

      // Load runs before Finished for each index, so a request that became done this frame already
      // counts as finished in the same pass.
      bool isWaiting = false;
      for(int i = 0; i < o.Count; ++i)
      {
        o.Load(i);
        if(!o.Finished(i))
        {
          isWaiting = true;
        }
      }
      if(isWaiting)
      {
        return true;
      }
      else
      {
        o.DoCallback();
        return false;
      }
    };
    // Snapshot then clear: callbacks run inside this loop may call GetLoadOperation, which appends
    // to opes, and those new operations are kept together with the unfinished ones re-added below.
    AssetLoadOperaion[] operations = opes.ToArray();
    opes.Clear();
    for(int i = 0; i < operations.Length; ++i)
    {
      AssetLoadOperaion o = operations[i];
      if(func(o))
      {
        opes.Add(o);
      }
    }
  }


  public class AssetLoadOperaion
  {
    System.Collections.Generic.List<AssetLoadData> datas =
      new System.Collections.Generic.List<AssetLoadData>(32);

    System.Action callback;

    public AssetLoadOperaion(System.Action whenEnd)
    {
      callback = whenEnd;
    }


    public int Count
    {
      get
      {
        return datas == null ? 0 : datas.Count;
      }
    }

    /// <summary>
    /// データの追加
    /// </summary>
    public void AddOperation(AssetBundleRequest r, System.Action action)
    {
      AssetLoadData data = new AssetLoadData();
      data.r = r;
      data.action = action;
      data.finish = false;

      datas.Add(data);
    }

    public void Load(int index)
    {
      if(datas.Count <= index)
      {
        return;
      }
      var data = datas[index];
      // The finish flag stops the action from running again on later frames.
      if(data == null || data.finish)
      {
        return;
      }

      if(!data.r.isDone)
      {
        return;
      }

      if(data.action != null)
      {
        data.action();
      }
      data.finish = true;
    }

    public bool Finished(int index)
    {
      if(datas.Count <= index)
      {
        return true;
      }
      var data = datas[index];
      return (data == null || data.finish);
    }

    public void DoCallback()
    {
      if(callback == null)
      {
        return;
      }
      callback();
    }

    class AssetLoadData
    {
      public AssetBundleRequest r;
      public System.Action action;
      public bool finish;
    }

  }


}
