/*
 * Builds and drives a co-op field map view. When Setup gets a map core, it creates one point
 * controller per map node, keyed by map path id, and registers each with the drag view. It then
 * creates the local player's avatar and lays out up to two map sprites. Later calls from the owner
 * push server state in: map point, member, weather, time and asset-loaded updates fan out to the
 * points and avatars. An avatar is placed by asking the point at a path id to hold it, so the
 * points must exist before any avatar is created. The weather effect is built lazily in Update
 * after WeatherEffect is turned on, and the map sprites are hidden while a raster effect shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CoopFieldMapController : MonoBehaviour
{
  /// <summary>
  /// Z value given to every point's local position, so all points sit at the same depth.
  /// </summary>
  private static readonly float PointPosZ = -0.2f;
  /// <summary>
  /// Setup indexes entries 0 and 1 whatever the sprite count, so at least two renderers must be
  /// assigned.
  /// </summary>
  [SerializeField]
  private SpriteRenderer[] mapSpriteRenderers;
  [SerializeField]
  private GameObject weatherEffectRoot;
  private CoopMapViewController eventReceiver;
  /// <summary>
  /// Keyed by map path id, not by node index; null until Setup runs with a map core.
  /// </summary>
  private Dictionary<int, FieldMapPointController> fieldMapPoints;
  /// <summary>
  /// Keyed by user uid, and includes the local player's own avatar.
  /// </summary>
  private Dictionary<int, FieldMapAvatarController> fieldMapAvatars;
  private Camera listCamera;
  private tk2dCustomCamera tk2dListCamera;
  private Sprite[] mapSprites;
  /// <summary>
  /// Local scale of the first sprite collection; the renderers get its inverse, and weather effects
  /// receive it as is.
  /// </summary>
  private Vector2 mapScale = Vector2.zero;
  private MpWeatherRotationModel weather;
  private GameObject weatherEffectObj;
  /// <summary>
  /// Id of the weather effect currently instantiated, or 0 when there is none; CreateWeather skips
  /// a weather whose id matches it.
  /// </summary>
  private int loadedWeatherId;
  private bool weatherEffect;
  /// <summary>
  /// Set by the WeatherEffect setter and consumed by the next Update, so effect creation happens
  /// one frame after the switch.
  /// </summary>
  private bool requestCreateWeather;

  public Dictionary<int, FieldMapPointController> FieldMapPoints
  {
    get
    {
      return this.fieldMapPoints;
    }
  }

  public Dictionary<int, FieldMapAvatarController> FieldMapAvatars
  {
    get
    {
      return this.fieldMapAvatars;
    }
  }

  public bool WeatherEffect
  {
    get
    {
      return this.weatherEffect;
    }
    // Assigning the current value does nothing. Turning the effect on only queues creation for
    // Update. Turning it off destroys the effect at once and cancels any queued request, so an on
    // then off within one frame creates nothing.
    set
    {
      if (this.weatherEffect == value)
        return;
      this.weatherEffect = value;
      if (this.weatherEffect)
      {
        this.requestCreateWeather = true;
      }
      else
      {
        this.DestroyWeather();
        this.requestCreateWeather = false;
      }
    }
  }

  /// <summary>
  /// Points are built before the player avatar, because placing an avatar indexes fieldMapPoints.
  /// OnUpdateMap at the end then applies the runtime point models, and it does nothing when
  /// mapPoints is null. The weather argument goes only to the points; the weather field is set by
  /// OnUpdateWeather.
  /// </summary>
  public void Setup(CoopMapViewController eventReceiver_, FmMapCore fmCore, UIDragViewController dragView, Dictionary<int, MpRtMapPointModel> mapPoints, List<MpRtMemberModel> members, MpWeatherRotationModel weather, tk2dSpriteCollectionData[] mapSpriteCollections)
  {
    this.eventReceiver = eventReceiver_;
    this.listCamera = dragView.ListCamera;
    this.tk2dListCamera = dragView.Tk2dListCamera;
    if (fmCore != null)
    {
      this.fieldMapPoints = new Dictionary<int, FieldMapPointController>();
      MpEventMapMasterModel mapMaster = MpUtility.GetMapMaster();
      using (Dictionary<int, FmNode>.ValueCollection.Enumerator enumerator = MpManager.Instance.NodeDic.Values.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          FmNode current = enumerator.Current;
          GameObject pointObject = MenuFactory.Instance.CreateCoopFieldMapPoint();
          pointObject.transform.parent = this.transform;
          // Each point sits at its node's DOT_C_X/DOT_C_Y coordinates in this object's local
          // space.
          pointObject.transform.SetLocalPosition(new Vector3(current.DOT_C_X, current.DOT_C_Y, CoopFieldMapController.PointPosZ));
          pointObject.transform.localScale = Vector3.one;
          // Puts the point on this object's layer so it renders with the rest of the map.
          GameUtility.ChangeLayersRecursively(pointObject, this.gameObject.layer);
          FieldMapPointController point = pointObject.GetComponent<FieldMapPointController>();
          // Dictionary.Add throws if two nodes map to the same path id.
          int mapPathId = mapMaster.GetMapPathId(current.m_index);
          // A point whose path id has no runtime model is set up with null.
          point.Setup(current, UnityUtility.GetValue<int, MpRtMapPointModel>(mapPoints, mapPathId, null), weather, dragView);
          this.fieldMapPoints.Add(mapPathId, point);
          dragView.BuildCell(point, this.gameObject);
        }
      }
      Vector2 mapSize = fmCore.GetMapSize();
      this.fieldMapAvatars = new Dictionary<int, FieldMapAvatarController>();
      this.CreatePlayerAvatar();
      this.mapScale = (Vector2) mapSpriteCollections[0].transform.localScale;
      this.mapSprites = MpUtility.CreateSpriteBySpriteCollectionData(mapSpriteCollections, mapSize, this.mapScale);
      // Only two renderers exist. Each renderer with a matching sprite is shown; any left over is
      // deactivated.
      for (int index = 0; index < 2; ++index)
      {
        if (index < this.mapSprites.Length)
        {
          this.mapSpriteRenderers[index].gameObject.SetActive(true);
          this.mapSpriteRenderers[index].sprite = this.mapSprites[index];
          // Inverse scale: a collection scale of (2, 2) gives the renderer (0.5, 0.5).
          this.mapSpriteRenderers[index].transform.SetLocalScaleXY(1f / this.mapScale.x, 1f / this.mapScale.y);
        }
        else
          this.mapSpriteRenderers[index].gameObject.SetActive(false);
      }
      Vector3 localPosition;
      // Maps wider than 4096 use two sprites side by side on x. For example, a width of 6000 puts
      // sprite 0 at x = 3000 - 952 = 2048 and sprite 1 at x = -3000 + 2048 = -952.
      if (mapSize.x > 4096f)
      {
        localPosition = this.mapSpriteRenderers[0].gameObject.transform.localPosition;
        localPosition.x = mapSize.x / 2f - (mapSize.x - 4096f) / 2f;
        localPosition.y = 0.0f;
        this.mapSpriteRenderers[0].gameObject.transform.localPosition = localPosition;
        localPosition = this.mapSpriteRenderers[1].gameObject.transform.localPosition;
        localPosition.x = -mapSize.x / 2f + 2048f;
        localPosition.y = 0.0f;
        this.mapSpriteRenderers[1].gameObject.transform.localPosition = localPosition;
      }
      else if (mapSize.y > 4096f)
      {
        localPosition = this.mapSpriteRenderers[0].gameObject.transform.localPosition;
        localPosition.x = 0.0f;
        localPosition.y = mapSize.y / 2f - (mapSize.y - 4096f) / 2f;
        this.mapSpriteRenderers[0].gameObject.transform.localPosition = localPosition;
        localPosition = this.mapSpriteRenderers[1].gameObject.transform.localPosition;
        localPosition.x = 0.0f;
        localPosition.y = -mapSize.y / 2f + 2048f;
        this.mapSpriteRenderers[1].gameObject.transform.localPosition = localPosition;
      }
      else
      {
        localPosition = this.mapSpriteRenderers[0].gameObject.transform.localPosition;
        localPosition.x = localPosition.y = 0.0f;
        this.mapSpriteRenderers[0].gameObject.transform.localPosition = localPosition;
      }
    }
    this.OnUpdateMap(mapPoints);
  }

  /// <summary>
  /// Collects the distinct asset ids of points that report NeedsAssetLoad; returns an empty list
  /// before any points exist.
  /// </summary>
  public List<int> GetAssetIds()
  {
    List<int> intList = new List<int>();
    if (this.fieldMapPoints != null)
    {
      using (Dictionary<int, FieldMapPointController>.ValueCollection.Enumerator enumerator = this.fieldMapPoints.Values.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          FieldMapPointController current = enumerator.Current;
          if (current.NeedsAssetLoad && !intList.Contains(current.AssetId))
            intList.Add(current.AssetId);
        }
      }
    }
    return intList;
  }

  /// <summary>
  /// Ignores null models and path ids that have no point.
  /// </summary>
  public void OnUpdateMapPoint(MpRtMapPointModel mapPoint)
  {
    if (mapPoint == null)
      return;
    FieldMapPointController pointController;
    if (!this.fieldMapPoints.TryGetValue(mapPoint.map_path_id, out pointController))
      return;
    pointController.OnUpdate(mapPoint, false);
  }

  /// <summary>
  /// Makes the avatars match rtMembers in two passes. First, every avatar whose uid is absent is
  /// destroyed, and its key is removed only after enumeration, since a Dictionary cannot change
  /// while it is enumerated; this includes the local player's avatar. Second, each other member
  /// with loaded details is moved or created. Flags are refreshed only when an avatar was created.
  /// </summary>
  public void OnUpdateMember(List<MpRtMemberModel> rtMembers)
  {
    int uid = WWWManager.Instance.Uid;
    List<int> removedUids = null;
    using (Dictionary<int, FieldMapAvatarController>.Enumerator enumerator = this.fieldMapAvatars.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        KeyValuePair<int, FieldMapAvatarController> current = enumerator.Current;
        int key = current.Key;
        bool found = false;
        for (int index = 0; index < rtMembers.Count; ++index)
        {
          if (rtMembers[index].uid == key)
          {
            found = true;
            break;
          }
        }
        if (!found)
        {
          if (removedUids == null)
            removedUids = new List<int>();
          removedUids.Add(key);
          this.DestroyAvatar(current.Value);
        }
      }
    }
    if (removedUids != null)
    {
      for (int index = 0; index < removedUids.Count; ++index)
        this.fieldMapAvatars.Remove(removedUids[index]);
    }
    bool avatarCreated = false;
    for (int index = 0; index < rtMembers.Count; ++index)
    {
      MpRtMemberModel rtMember = rtMembers[index];
      // Skips the local player, who is moved through SetPlayerAvatarPos, and members whose details
      // are not loaded yet; those get avatars on a later call.
      if (rtMember.uid != uid && rtMember.isDetailLoaded)
      {
        FieldMapAvatarController avatarController;
        if (this.fieldMapAvatars.TryGetValue(rtMember.uid, out avatarController))
        {
          // The jump-in plays only when the point reports that it took the avatar.
          if (this.SetAvatarPos(avatarController, rtMember.map_path_id))
            avatarController.StartJumpIn(null);
        }
        else
        {
          avatarController = this.CreateAvatar(rtMember);
          avatarCreated = true;
        }
        // New avatars also get OnUpdate, after Setup(member) inside CreateAvatar.
        avatarController.OnUpdate(rtMember);
      }
    }
    if (!avatarCreated)
      return;
    this.RefreshFlags();
  }

  /// <summary>
  /// Refreshes flags and avatars on every entry except the first.
  /// </summary>
  public void OnMapEnter(bool isFirst)
  {
    if (isFirst)
      return;
    this.RefreshFlags();
    this.RefreshAvatars();
  }

  /// <summary>
  /// Returns null for an unknown path id.
  /// </summary>
  public FieldMapPointController GetPoint(int mapPathId)
  {
    FieldMapPointController pointController = null;
    this.fieldMapPoints.TryGetValue(mapPathId, out pointController);
    return pointController;
  }

  /// <summary>
  /// Returns null before Setup has created the avatar dictionary.
  /// </summary>
  public FieldMapAvatarController GetAvatar(int uid)
  {
    if (this.fieldMapAvatars == null)
      return null;
    return UnityUtility.GetValue<int, FieldMapAvatarController>(this.fieldMapAvatars, uid, null);
  }

  public int GetPlayerAvatarPos()
  {
    // The indexer in GetPlayerAvatar throws KeyNotFoundException if the player's avatar is absent.
    return this.GetPlayerAvatar().StayPoint.MapPathId;
  }

  public void SetPlayerAvatarPos(int mapPathId)
  {
    FieldMapAvatarController playerAvatar = this.GetPlayerAvatar();
    if (!this.SetAvatarPos(playerAvatar, mapPathId))
      return;
    playerAvatar.StartJumpIn(null);
  }

  public void StartPlayerAvatarJumpOut(Action onCompleted = null)
  {
    this.GetPlayerAvatar().StartJumpOut(onCompleted);
  }

  public void OnUpdateWeather(MpWeatherRotationModel weather_)
  {
    // Returns early when both values are null or both have the same id.
    if ((this.weather != null && weather_ != null && this.weather.id == weather_.id) || this.weather == null && weather_ == null)
      return;
    this.weather = weather_;
    // DestroyWeather resets loadedWeatherId to 0, so CreateWeather rebuilds even for a previously
    // loaded id. A null weather simply leaves no effect.
    if (this.WeatherEffect)
    {
      this.DestroyWeather();
      this.CreateWeather(this.weather);
    }
    this.UpdateMapPointWeather(this.weather);
  }

  /// <summary>
  /// Resetting loadedWeatherId lets the same weather be created again, and the sprites that a
  /// raster effect hid are shown again.
  /// </summary>
  public void DestroyWeather()
  {
    // Unity's overloaded != also treats an already destroyed object as null.
    if (!(this.weatherEffectObj != null))
      return;
    this.weatherEffectObj.GetComponent<MapEfcBase>().Destroy();
    UnityEngine.Object.Destroy(this.weatherEffectObj);
    this.weatherEffectObj = null;
    this.loadedWeatherId = 0;
    this.SetMapSpritesVisible(true);
  }

  public void OnUpdateTime(DateTime now)
  {
    using (Dictionary<int, FieldMapPointController>.ValueCollection.Enumerator enumerator = this.fieldMapPoints.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.OnUpdateTime(now);
    }
  }

  public void OnAssetLoaded(int assetId)
  {
    using (Dictionary<int, FieldMapPointController>.ValueCollection.Enumerator enumerator = this.fieldMapPoints.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.OnAssetLoaded(assetId);
    }
  }

  /// <summary>
  /// Unlike OnUpdateMapPoint, the indexer here throws if a model's path id has no point.
  /// </summary>
  private void OnUpdateMap(Dictionary<int, MpRtMapPointModel> mapPoints)
  {
    if (mapPoints == null)
      return;
    using (Dictionary<int, MpRtMapPointModel>.ValueCollection.Enumerator enumerator = mapPoints.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        MpRtMapPointModel current = enumerator.Current;
        this.fieldMapPoints[current.map_path_id].OnUpdate(current, false);
      }
    }
  }

  /// <summary>
  /// Creation is attempted once per request; the flag is cleared even if no effect prefab exists.
  /// </summary>
  private void Update()
  {
    if (!this.requestCreateWeather)
      return;
    this.CreateWeather(this.weather);
    this.requestCreateWeather = false;
  }

  /// <summary>
  /// Passes the selected point object on to the view controller given to Setup.
  /// </summary>
  private void TriggerMapPoint(GameObject obj)
  {
    this.eventReceiver.OnMapPointSelected(obj);
  }

  private void TriggerMapPointLong(GameObject obj)
  {
    this.eventReceiver.OnMapPointLongSelected(obj);
  }

  /// <summary>
  /// The avatar is registered before it is placed; Add throws for a uid that already has an avatar.
  /// </summary>
  private FieldMapAvatarController CreateAvatar(int uid, int mapPathId)
  {
    GameObject avatarObject = MenuFactory.Instance.CreateCoopFieldMapAvatar();
    FieldMapAvatarController avatar = avatarObject.GetComponent<FieldMapAvatarController>();
    avatarObject.transform.parent = this.transform;
    avatarObject.transform.localScale = Vector3.one;
    this.fieldMapAvatars.Add(uid, avatar);
    this.SetAvatarPos(avatar, mapPathId);
    return avatar;
  }

  private FieldMapAvatarController CreatePlayerAvatar()
  {
    // The player avatar starts at the game manager's current map path id.
    FieldMapAvatarController avatar = this.CreateAvatar(WWWManager.Instance.Uid, GameManager.Instance.MapPathId);
    avatar.SetupPlayer();
    return avatar;
  }

  private FieldMapAvatarController CreateAvatar(MpRtMemberModel member)
  {
    FieldMapAvatarController avatar = this.CreateAvatar(member.uid, member.map_path_id);
    avatar.Setup(member);
    return avatar;
  }

  /// <summary>
  /// Detaches the avatar from its current point before notifying it and destroying its object.
  /// </summary>
  private void DestroyAvatar(FieldMapAvatarController avatar)
  {
    avatar.StayPoint.LeaveAvatar(avatar);
    avatar.OnLeaveMap();
    UnityEngine.Object.Destroy(avatar.gameObject);
  }

  private bool SetAvatarPos(FieldMapAvatarController avatar, int mapPathId)
  {
    // Throws KeyNotFoundException when no point exists for the path id; returns the point's
    // StayAvatar result.
    return this.fieldMapPoints[mapPathId].StayAvatar(avatar);
  }

  private FieldMapAvatarController GetPlayerAvatar()
  {
    return this.fieldMapAvatars[WWWManager.Instance.Uid];
  }

  private void UpdateMapPointWeather(MpWeatherRotationModel weather_)
  {
    using (Dictionary<int, FieldMapPointController>.ValueCollection.Enumerator enumerator = this.fieldMapPoints.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.OnUpdateWeather(weather_);
    }
  }

  /// <summary>
  /// Builds the effect only when the weather id differs from the loaded one. The effect receives
  /// the map size, the list camera, the tk2d forced resolution, the map scale, the map sprite
  /// textures and the per-weather parameters. When no prefab exists, loadedWeatherId stays
  /// unchanged, but the weather sound still plays.
  /// </summary>
  private void CreateWeather(MpWeatherRotationModel weather)
  {
    if (weather != null && weather.id != this.loadedWeatherId)
    {
      GameObject effectPrefab = MpFactory.Instance.GetWeatherMapEffect(weather.id);
      if (effectPrefab != null)
      {
        this.weatherEffectObj = UnityEngine.Object.Instantiate<GameObject>(effectPrefab);
        this.weatherEffectObj.transform.parent = this.weatherEffectRoot.transform;
        this.weatherEffectObj.transform.localPosition = Vector3.zero;
        this.weatherEffectObj.transform.localScale = Vector3.one;
        GameUtility.ChangeLayersRecursively(this.weatherEffectObj, this.weatherEffectRoot.layer);
        MapEfcBase mapEffect = this.weatherEffectObj.GetComponent<MapEfcBase>();
        Texture2D[] mapEffectTextures = new Texture2D[this.mapSprites.Length];
        for (int index = 0; index < this.mapSprites.Length; ++index)
          mapEffectTextures[index] = this.mapSprites[index].texture;
        FmMapCore mapCore = MpUtility.GetMapCore();
        Vector2 mapSize = mapCore.GetMapSize();
        mapEffect.Create(mapSize.x, mapSize.y, this.listCamera, new Vector2(this.tk2dListCamera.forceResolution.x, this.tk2dListCamera.forceResolution.y), this.mapScale, mapEffectTextures, mapCore.m_efcPrmPack.GetParam(weather.id));
        this.loadedWeatherId = weather.id;
        // Map sprites are hidden while IsRaster is true; DestroyWeather shows them again.
        this.SetMapSpritesVisible(!mapEffect.IsRaster());
      }
      AudioClip weatherSeAudioClip = MpFactory.Instance.GetWeatherSeAudioClip(weather.id);
      SoundManager.Instance.PlayOneShot(weatherSeAudioClip);
    }
  }

  private void RefreshFlags()
  {
    using (Dictionary<int, FieldMapPointController>.ValueCollection.Enumerator enumerator = this.fieldMapPoints.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.RefreshFlag();
    }
  }

  private void RefreshAvatars()
  {
    using (Dictionary<int, FieldMapAvatarController>.ValueCollection.Enumerator enumerator = this.fieldMapAvatars.Values.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.Refresh();
    }
  }

  /// <summary>
  /// Touches only as many renderers as there are map sprites.
  /// </summary>
  private void SetMapSpritesVisible(bool visible)
  {
    for (int index = 0; index < this.mapSprites.Length; ++index)
      this.mapSpriteRenderers[index].enabled = visible;
  }
}
