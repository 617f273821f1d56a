/*
 * Tracks, for one dungeon id, which floors the user has broken and cleared, keyed by floor id.
 * Constructors start with zero or one floor; AddFloor adds a floor only when its id is absent,
 * BreakFloor creates a floor if needed before flagging it, and ClearFloor expects the floor to
 * exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユーザークエスト情報
/// </summary>
[Serializable]
public sealed class UserDungeonModel
{
  private int id;
  private Dictionary<int, UserFloorModel> floorDic;

  private UserDungeonModel() {}

  public UserDungeonModel(LoadUserFloorModel loadModel)
  {
    id = loadModel.DungId;

    floorDic = new Dictionary<int, UserFloorModel>();
    UserFloorModel fModel = new UserFloorModel(loadModel.fid, loadModel.breaked, loadModel.cleared);
    floorDic.Add(fModel.Id, fModel);
  }

  public UserDungeonModel(int id)
  {
    this.id = id;

    floorDic = new Dictionary<int, UserFloorModel>(UnityUtility.IntComparer);
  }

  public UserDungeonModel(int id, int fId)
  {
    this.id = id;

    floorDic = new Dictionary<int, UserFloorModel>(UnityUtility.IntComparer);
    floorDic.Add(fId, new UserFloorModel(fId, 0, 0));
  }

  public int Id
  {
    get
    {
      return id;
    }
  }

  public UserFloorModel GetFloor(int id)
  {
    if(!floorDic.ContainsKey(id))
    {
      return null;
    }

    return floorDic[id];
  }

  public void AddFloor(int id)
  {
    if(!floorDic.ContainsKey(id))
    {
      // An existing floor is left as it is, so a repeated id does not reset its flags.
      floorDic.Add(id, new UserFloorModel(id, 0, 0));
    }
  }

  public void AddFloor(LoadUserFloorModel loadModel)
  {
    if(!floorDic.ContainsKey(loadModel.fid))
    {
      UserFloorModel fModel = new UserFloorModel(loadModel.fid, loadModel.breaked, loadModel.cleared);
      floorDic.Add(fModel.Id, fModel);
    }
  }

  public void BreakFloor(int id)
  {
    if(!floorDic.ContainsKey(id))
    {
      // A missing floor is created already broken; an existing floor keeps its cleared state.
      floorDic.Add(id, new UserFloorModel(id, 1, 0));
    }

    UserFloorModel fModel = floorDic[id];
    fModel.Breaked = true;
  }

  public void ClearFloor(int id)
  {
    // The dictionary indexer throws KeyNotFoundException when this floor was never added.
    UserFloorModel fModel = floorDic[id];
    fModel.Cleared = true;
  }
}

[Serializable]
public sealed class UserFloorModel
{
  private int id;
  private bool breaked;
  private bool cleared;

  public UserFloorModel(int id, int breaked, int cleared)
  {
    this.id = id;
    // Only exactly 1 maps to true, so 0, 2 or -1 all give false.
    this.breaked = (breaked == 1);
    this.cleared = (cleared == 1);
  }

  public int Id
  {
    get
    {
      return id;
    }
  }

  public bool Breaked
  {
    get
    {
      return breaked;
    }
    set
    {
      breaked = value;
    }
  }

  public bool Cleared
  {
    get
    {
      return cleared;
    }
    set
    {
      cleared = value;
    }
  }
}
