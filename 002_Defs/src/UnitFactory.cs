/*
 * Loads unit art from asset bundles and hands out pooled instances of it. Downloads go through
 * WWWManager with this factory as the delegate. On success, AssetBundleLoad pulls named prefabs
 * out of the bundle asynchronously into dictionaries keyed by asset id. A cleanUp action, handed
 * to the load helper, then unloads the bundle and runs the caller's callback. Animation objects
 * are recycled: DestroyUnitAnim parks them inactive under pool and pushes them on a per-asset
 * stack, which CreateUnitAnimByAssetId pops from first; skill objects use the same scheme inside
 * CacheData. Dispose destroys pooled objects and clears every dictionary except the icon one, and
 * CacheClear follows it by unloading unused resources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
public class UnitFactory : AbstractFactory, WWWOperationDelegate
{
    /// <summary>
    /// Parent for inactive pooled objects; while it is unset, DestroyUnitAnim does nothing and
    /// returns false.
    /// </summary>
    public GameObject pool;
    
    private static UnitFactory instance;
    private static string TAG = "UnitFactory";
    /// <summary>
    /// The Pfb dictionaries hold prefabs loaded from bundles, keyed by asset id, except the
    /// intruder one, which is keyed by category id. animInsDictionary holds inactive animation
    /// instances ready for reuse, and cacheDictionary marks asset ids whose unit bundle has already
    /// been processed.
    /// </summary>
    private Dictionary<int, GameObject> animPfbDictionary = new Dictionary<int, GameObject>(UnityUtility.IntComparer);
    private Dictionary<int, Stack<GameObject>> animInsDictionary = new Dictionary<int, Stack<GameObject>>(UnityUtility.IntComparer);
    private Dictionary<int, GameObject> detailPfbDictionary = new Dictionary<int, GameObject>(UnityUtility.IntComparer);
    private Dictionary<int, GameObject> cutinPfbDictionary = new Dictionary<int, GameObject>(UnityUtility.IntComparer);
    private Dictionary<int, GameObject> boardPfbDictionary = new Dictionary<int, GameObject>(UnityUtility.IntComparer);
    private Dictionary<int, bool> cacheDictionary = new Dictionary<int, bool>(UnityUtility.IntComparer);
    [SerializeField]
    private tk2dSpriteCollectionData skillSpriteCollectionData = null;
    [SerializeField]
    private GameObject skillGameObjectData = null;
    /// <summary>
    /// Each icon entry carries the bundle version it was loaded with, and CachedUnitIcon compares
    /// that version.
    /// </summary>
    private Dictionary<int, SpriteData> unitIconDictionary = new Dictionary<int, SpriteData>(1, UnityUtility.IntComparer);
    private Dictionary<int, CacheData> unitSkillDictionary = new Dictionary<int, CacheData>(UnityUtility.IntComparer);
    private Dictionary<int, GameObject> intruderPfbDictionary = new Dictionary<int, GameObject>(UnityUtility.IntComparer);
    
    public static UnitFactory Instance { 
        // Fetched on first access; OnDestroy and Dispose reset it to null, so the next access
        // fetches it again.
        get { 
            if (instance == null)
            {
                instance = SingletonMonoBehaviour.GetFactory<UnitFactory>();
            }
            return instance; 
        }}
    public static bool isNullInstance { get { return instance == null; } }

    protected override void OnDestroy() {
        instance = null;
    }

    public override void Dispose() {

        // Only pooled instances are destroyed; instances that were handed out and never returned
        // are left alone.
        foreach(var key in animInsDictionary.Keys)
        {
            var stack = animInsDictionary[key];
            foreach(var obj in stack)
            {
                Destroy(obj);
            }
            stack.Clear();
        }
        foreach(var data in unitSkillDictionary.Values){
            data.Dispose();
        }
        unitSkillDictionary.Clear();
        animPfbDictionary.Clear();
        detailPfbDictionary.Clear();
        cutinPfbDictionary.Clear();
        animInsDictionary.Clear();
        boardPfbDictionary.Clear();
        intruderPfbDictionary.Clear();
        cacheDictionary.Clear();
        instance = null;
    }

    /// <summary>
    /// Resolves the unit's asset id through the master data and returns null for an unknown id.
    /// When a parent is given, the object is reparented, placed at the parent's origin, scaled
    /// uniformly and moved onto the parent's layer.
    /// </summary>
    public GameObject CreateUnitAnim(int id, bool playAutomatically, GameObject parent, float scale = 1f) {
        
        UnitMasterModel unit = MasterManager.Instance.GetUnit(id);
        if ( unit == null) {
            return null;
        }
        return CreateUnitAnimByAssetId(unit.AssetId, playAutomatically, parent, scale);
    }

    public GameObject CreateUnitAnimByAssetId(int assetId, bool playAutomatically, GameObject parent, float scale = 1f) {
        
        GameObject obj = CreateUnitAnimByAssetId(assetId, playAutomatically);
        if (obj != null && parent != null) {
            obj.transform.parent = parent.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(scale, scale, scale);
            obj.layer = parent.layer;
        }
        return obj;
    }
    
    public GameObject CreateUnitAnim(int id, bool playAutomatically) {
        
        UnitMasterModel unit = MasterManager.Instance.GetUnit(id);
        int assetId = unit.AssetId;
        return CreateUnitAnimByAssetId(assetId, playAutomatically);
    }
    
    /// <summary>
    /// Reuses a pooled instance of this asset when one exists, or builds a new one, which is null
    /// if no prefab was loaded. In both cases the playback flag and a white mesh color are set, so
    /// a recycled object does not keep the settings from its previous use.
    /// </summary>
    public GameObject CreateUnitAnimByAssetId(int assetId, bool playAutomatically) {
        
        Stack<GameObject> stack = UnityUtility.GetValue(animInsDictionary, assetId, null);
        GameObject obj = null;
        if (stack != null && stack.Count > 0) {
            obj = stack.Pop();
            obj.SetActive(true);
        }
        else {
            obj = BuildUnitAnim(assetId, playAutomatically);
        }
        
        if (obj != null) {
            AnimationController ac = obj.GetComponent<AnimationController>();
            ac.PlayAutomatically = playAutomatically;
            
            SmoothMoves.BoneAnimation smBA = obj.GetComponent<SmoothMoves.BoneAnimation>();
            smBA.SetMeshColor(Color.white);
        }
        return obj;
    }

    /// <summary>
    /// Prewarms the pool by building num instances and returning each one straight to it. If the
    /// prefab is not loaded, BuildUnitAnim returns null and DestroyUnitAnim ignores it, so nothing
    /// is cached.
    /// </summary>
    public void CreateUnitAnimCache(int id, int num)
    {
        UnitMasterModel unit = MasterManager.Instance.GetUnit(id);
        int assetId = unit.AssetId;
        
        for ( int i = 0; i < num; i++ ){
            GameObject obj = BuildUnitAnim(assetId, false);
            DestroyUnitAnim(obj);
        }
    }

    /// <summary>
    /// Returns null when no prefab has been loaded for assetId. The AnimationController added below
    /// is what DestroyUnitAnim later reads to choose the stack for the object.
    /// </summary>
    private GameObject BuildUnitAnim(int assetId, bool playAutomatically)
    {
        
        GameObject pfb = UnityUtility.GetValue<int, GameObject>(animPfbDictionary, assetId, null);
        if ( pfb == null ) {
            return null;
        }

        GameObject obj = Instantiate(pfb) as GameObject;
        if( obj == null ) {
            return null;
        }
        // idの保持用
        AnimationController controller = obj.AddComponent<AnimationController>();
        controller.Id = assetId;
        Animation an = obj.GetComponent<Animation>();
        // The Animation component's own autoplay is switched off.
        an.playAutomatically = false;
        
        return obj;
    }

    /// <summary>
    /// Returns an instance to the pool instead of destroying it. The object must carry the
    /// AnimationController added by BuildUnitAnim, because its Id chooses the stack; the object is
    /// stopped, parked at identity position and scale, deactivated and pushed.
    /// </summary>
    public bool DestroyUnitAnim(GameObject obj) {
        if ( obj == null || this.pool == null ) {
            return false;
        }

        AnimationController con = obj.GetComponent<AnimationController>();
        int assetId = con.Id;
        con.Stop();

        obj.transform.parent = this.pool.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.SetActive(false);

        Stack<GameObject> stack = UnityUtility.GetValue(animInsDictionary, assetId, null);
        if ( stack == null ) {
            stack = new Stack<GameObject>();
        }
        stack.Push(obj);
        
        // Stores the stack back so that a stack created on first use gets registered; for an
        // existing stack this reassigns the same reference.
        animInsDictionary[assetId] = stack;

        return true;
    }

    /// <summary>
    /// Returns the sprite collection on the detail prefab, or null when none was loaded for this
    /// asset id.
    /// </summary>
    public tk2dSpriteCollectionData GetUnitDetailSpriteByAssetId(int assetId) {
        GameObject pfb = UnityUtility.GetValue<int, GameObject>(detailPfbDictionary, assetId, null);
        if ( pfb == null ) {
            return null;
        }
        return pfb.GetComponent<tk2dSpriteCollectionData>();
    }

    public tk2dSpriteCollectionData GetUnitDetailSprite(int id) {
        UnitMasterModel unit = MasterManager.Instance.GetUnit(id);
        int assetId = unit.AssetId;
        return GetUnitDetailSpriteByAssetId(assetId);
    }

    public Material[] GetUnitCutinMaterials(int id) {
        UnitMasterModel unit = MasterManager.Instance.GetUnit(id);
        int assetId = unit.AssetId;
        GameObject pfb = UnityUtility.GetValue<int, GameObject>(this.cutinPfbDictionary, assetId, null);
        if ( pfb == null ) {
            return null;
        }
        // These are the prefab's shared materials, so changing them affects every renderer that
        // uses them.
        return pfb.GetComponent<Renderer>().sharedMaterials;
    }

    public GameObject GetIntruderCutIn(GameUtility.CategoryId id) {
        // The category id is cast to int, so the intruder bundle must have been loaded with an
        // asset id equal to that value.
        GameObject pfb = UnityUtility.GetValue<int, GameObject>(this.intruderPfbDictionary, (int)id, null);
        if ( pfb == null ) {
            return null;
        }
        return pfb;
    }

    /// <summary>
    /// Unlike animation objects, board instances are always instantiated fresh, are not pooled, and
    /// do not get their controller's Id set.
    /// </summary>
    public AnimationController CreateUnitBoard(int id)
    {
        UnitMasterModel unit = MasterManager.Instance.GetUnit(id);
        int assetId = unit.AssetId;
        GameObject pfb = UnityUtility.GetValue<int, GameObject>(this.boardPfbDictionary, assetId, null);
        if ( pfb == null ) {
            return null;
        }

        GameObject obj = Instantiate(pfb) as GameObject;
        if( obj == null ) {
            return null;
        }

        AnimationController controller = obj.AddComponent<AnimationController>();
        
        Animation an = obj.GetComponent<Animation>();
        an.playAutomatically = false;
        
        return controller;
    }

    
    /// <summary>
    /// Holds an icon sprite collection together with the bundle version it came from; the version
    /// defaults to 0.
    /// </summary>
    private struct SpriteData
    {
        public tk2dSpriteCollectionData spriteData;
        public int version;
        
        public SpriteData(GameObject asset,int _version =0){
            this.spriteData = asset.GetComponent<tk2dSpriteCollectionData>();
            this.version = _version;
        }
    }
    
    /// <summary>
    /// Per-asset pool for skill objects. Because this is a struct, copies read from the dictionary
    /// share the same cache stack reference, so DoCache on a copy still fills the stored pool.
    /// </summary>
    private struct CacheData
    {
        private GameObject pfb;
        private Stack<GameObject> cache;
        private GameObject pool;
        
        public CacheData(GameObject _pfb, GameObject _pool){
            this.pfb = _pfb;
            this.pool = _pool;
            this.cache = new Stack<GameObject>();
        }
        
        /// <summary>
        /// For tk2dSpriteCollectionData, returns the prefab's component. For GameObject, pops a
        /// cached instance or instantiates a new one, and a new instance gets its
        /// AnimationController sound hook wired to SoundManager. Any other type gets a fresh
        /// Instantiate of the prefab cast to T.
        /// </summary>
        public T GetData<T>() where T: UnityEngine.Object{
            if(typeof(T) == typeof(tk2dSpriteCollectionData)){
                return pfb.GetComponent<tk2dSpriteCollectionData>() as T;
            } else if(typeof(T) == typeof(GameObject)){
                GameObject obj = null;
                if(this.cache.Count > 0){
                    obj = cache.Pop();
                    UnityUtility.Active(obj);
                }else{
                    obj = GameObject.Instantiate(this.pfb) as GameObject;
                    var animCon = obj.GetComponent<AnimationController>();
                    if(animCon != null){
                        animCon.AttachSePlayer(se => {
                            SoundManager.Instance.PlayOneShot(se);
                        });
                    }
                }
                if(obj != null)return obj as T;

            }
            return GameObject.Instantiate(pfb) as T;
        }
        /// <summary>
        /// Parks the object inactive under pool for reuse; null is ignored.
        /// </summary>
        public void DoCache(GameObject obj){
            if(obj == null)return;
            obj.transform.parent = this.pool.transform;
            obj.transform.localPosition = Vector3.zero;
            UnityUtility.Deactive(obj);
            this.cache.Push(obj);
        }
        /// <summary>
        /// Destroys only pooled instances; objects that are still out are not touched.
        /// </summary>
        public void Dispose(){
            if(this.cache.Count == 0)return;
            foreach(var obj in this.cache){
                GameObject.Destroy(obj);
            }
            this.cache.Clear();
        }
    }
    
    /// <summary>
    /// True only when an icon for this asset id is loaded and its stored version is at least the
    /// master's current bundle version. For example, a stored version of 3 against a master version
    /// of 4 reports false, marking the icon as stale.
    /// </summary>
    public bool CachedUnitIcon(int assetId)
    {
        SpriteData data;
        if ( !unitIconDictionary.TryGetValue(assetId, out data) ) {
            return false;
        }
        int version = MasterManager.Instance.GetAssetBundleVersion(
            GameUtility.AssetBundleType.UnitIcon, assetId);
        if ( version > data.version ) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Ids below 3099900 are mapped through the master to unit.fid + 1, and any other id reads key
    /// 0. The indexer throws KeyNotFoundException when that icon was never loaded.
    /// </summary>
    public tk2dSpriteCollectionData GetUnitIconSprite(int id) {
        int fid = 0;
        if(id < 3099900){
            UnitMasterModel unit = MasterManager.Instance.GetUnit(id);
            fid=unit.fid+1;
        }
        return unitIconDictionary[fid].spriteData;
    }
    
    public T GetUnitSkillObject<T>(int assetId) where T: UnityEngine.Object{
        // Returns null when no skill prefab was loaded for this asset id.
        if(!unitSkillDictionary.ContainsKey(assetId))return null;
        return unitSkillDictionary[assetId].GetData<T>();
    }
    
    public bool HasUnitSkillObject<T>(int assetId) where T: UnityEngine.Object{
        return unitSkillDictionary != null && unitSkillDictionary.ContainsKey(assetId);
    }
    
    /// <summary>
    /// For a known asset id the object goes back into that id's pool; otherwise it is destroyed.
    /// </summary>
    public void DestroySkillObject(int assetId, GameObject _obj){
        if(unitSkillDictionary.ContainsKey(assetId)){
            unitSkillDictionary[assetId].DoCache(_obj);
        }else{
            if(_obj != null)Destroy(_obj);
        }
    }

    /// <summary>
    /// cacheKey becomes the operation's Id, which the callbacks receive, while assetId and the
    /// master version choose the bundle. When isMpBattle is set and WWWManager is already loading,
    /// the operation is appended with AddOperation; in every other case SetOperation is used.
    /// </summary>
    public void AssetBundleDownload(
        int assetId, int cacheKey,GameUtility.AssetBundleType type, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null, bool isMpBattle = false) {
            WWWAssetBundleOperation op = WWWManager.GetOperation<WWWAssetBundleOperation>(this,mgrTarget);
            op.Id = cacheKey;
            op.Initialize(assetId, type, MasterManager.Instance.GetAssetBundleVersion(type, assetId), callback);
            if(isMpBattle){
                if(WWWManager.Instance.IsLoading){
                    WWWManager.Instance.AddOperation(op);
                }else{
                    WWWManager.Instance.SetOperation(op);
                }
            }else{
                WWWManager.Instance.SetOperation(op);
            }
    }

    public void AssetBundleDownload(
        int id, GameUtility.AssetBundleType type, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null, bool isMpBattle = false) {
            
            // For unit bundles the id is converted to an asset id through UnitUtility, while the
            // original id stays as the cache key; other types use the id for both.
            int assetId = id;
            int key = assetId;
            if(type == GameUtility.AssetBundleType.Unit){
                assetId = UnitUtility.GetAssetId(key);
            }
            AssetBundleDownload(assetId,key,type,mgrTarget,callback, isMpBattle);
    }

    /// <summary>
    /// Passes the downloaded bundle and the operation's key, asset id, version and type to
    /// AssetBundleLoad. The wrapping callback runs the caller's callback first and then whenEnd.
    /// </summary>
    public void WWWSuccess(WWWOperation op, System.Action whenEnd) {

        WWWAssetBundleOperation assetOp = op as WWWAssetBundleOperation;

        AssetBundle texAsset = op.GetVals<AssetBundle>();

        this.AssetBundleLoad(texAsset, assetOp.Id, assetOp.AssetId, assetOp.Version, assetOp.Type,
            delegate(int localId, GameUtility.AssetBundleType type) {
                        if ( assetOp != null && assetOp.CallBack != null ) {
                            assetOp.CallBack(localId, type);
                        }
                        if(whenEnd != null)whenEnd();
            }
        );
    }

    /// <summary>
    /// When the bundle is null, only the callback runs. Otherwise cleanUp calls Unload(false),
    /// which keeps assets already loaded from the bundle alive, and then calls back. cleanUp is
    /// either handed to the helper's load operation or run at once when the unit is already cached.
    /// </summary>
    private void AssetBundleLoad(AssetBundle asset, int id, int assetId, int version, GameUtility.AssetBundleType type, AssetBundleLoadCallBack callBack) {
        if ( asset == null ) {
            if ( callBack != null ) {
                callBack(id, type);
            }
            return;
        }

        // The helper component is created on this GameObject on first use and reused after that.
        AssetLoadHelper loadHelper = this.gameObject.GetComponent<AssetLoadHelper>();
        if(loadHelper == null){
            loadHelper = AssetLoadHelper.Create(gameObject);
        }
        
        Action cleanUp = () => 
        {
            asset.Unload(false);
            if ( callBack != null ) {
                callBack(id,type);
            }
        };
        
        if (UnityUtility.isUnit(type)) {
            
            // CachedKey maps the key id through the master data; if this unit's asset id was
            // processed before, nothing is loaded again.
            if(CachedKey(id)){
                cleanUp();
                return;
            }
            
            AssetLoadHelper.AssetLoadOperaion oper = loadHelper.GetLoadOperation(cleanUp);
            
            // Names use the asset id modulo 3000000, padded to five digits: 3001234 gives u01234.
            // The ud, uc, ub and us names below follow the same rule.
            string animName = string.Format("u{0:D5}", assetId % 3000000);
            
            if (asset.Contains(animName)) {
                
                AssetBundleRequest animOption = asset.LoadAssetAsync<GameObject>(animName);
                oper.AddOperation(animOption,() => 
                {
                                    var obj = animOption.asset as GameObject;
                                    if ( obj == null ) {
                                        SaveManager.Instance.SaveAssetError(true);
                                        SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + animName, WWW_ERROR_CODE.AssetBundleNoPrefabs);
                                        return;
                                    }
                                    // Stored inside the completion callback, so the prefab is
                                    // available only after the async request finishes.
                                    animPfbDictionary[assetId] = obj;
                });
                
            }else{
                SaveManager.Instance.SaveAssetError(true);
                SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + animName, WWW_ERROR_CODE.AssetBundleNoContents);
            }

            string detailName = string.Format("ud{0:D5}", assetId % 3000000);
            if (asset.Contains(detailName)) {

                AssetBundleRequest detailOption = asset.LoadAssetAsync<GameObject>(detailName);
                oper.AddOperation(detailOption,() => 
                {
                                    var obj = detailOption.asset as GameObject;
                                    if ( obj == null ) {
                                        SaveManager.Instance.SaveAssetError(true);
                                        SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + detailName, WWW_ERROR_CODE.AssetBundleNoPrefabs);
                                        return;
                                    }
                                    detailPfbDictionary[assetId] = obj;
                });
            }
            
            string cutInName = string.Format("uc{0:D5}", assetId % 3000000);
            if (asset.Contains(cutInName)) {

                AssetBundleRequest cutInOption = asset.LoadAssetAsync<GameObject>(cutInName);
                oper.AddOperation(cutInOption,() => 
                                  {
                    var obj = cutInOption.asset as GameObject;
                    if ( obj == null ) {
                        SaveManager.Instance.SaveAssetError(true);
                        SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + cutInName, WWW_ERROR_CODE.AssetBundleNoPrefabs);
                        return;
                    }
                    cutinPfbDictionary[assetId] = obj;
                });
            }
            
            string boardName = string.Format("ub{0:D5}", assetId % 3000000);
            if (asset.Contains(boardName)) {

                AssetBundleRequest boardOption = asset.LoadAssetAsync<GameObject>(boardName);
                oper.AddOperation(boardOption,() => 
                                  {
                    var obj = boardOption.asset as GameObject;
                    if ( obj == null ) {
                        SaveManager.Instance.SaveAssetError(true);
                        SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + boardName, WWW_ERROR_CODE.AssetBundleNoPrefabs);
                        return;
                    }
                    boardPfbDictionary[assetId] = obj;
                });
            }
            
            string skillPfbName = string.Format("us{0:D5}", assetId % 3000000);
            if (asset.Contains(skillPfbName)) {

                AssetBundleRequest skillPfbOption = asset.LoadAssetAsync<GameObject>(skillPfbName);
                
                oper.AddOperation(skillPfbOption,() => 
                                  {
                    var obj = skillPfbOption.asset as GameObject;
                    if ( obj == null ) {
                        SaveManager.Instance.SaveAssetError(true);
                        SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + skillPfbName, WWW_ERROR_CODE.AssetBundleNoPrefabs);
                        return;
                    }
                    // The skill prefab is wrapped in a CacheData whose returned instances park
                    // under pool.
                    unitSkillDictionary[assetId] = new CacheData(obj, this.pool);
                });
            }
            
            // Marked straight away, before the async loads finish and whether or not they succeed,
            // so repeat calls skip loading.
            cacheDictionary[assetId] = true;
        }
        
        else if (UnityUtility.isUnitIcon(type)) {
            AssetLoadHelper.AssetLoadOperaion oper = loadHelper.GetLoadOperation(cleanUp);
            // Pads the asset id to two digits, so 7 gives ui07. The entry keeps the download's
            // version for CachedUnitIcon.
            string name = string.Format("ui{0:D2}", assetId);
            
            if (asset.Contains(name)) {
 
                AssetBundleRequest iconOption = asset.LoadAssetAsync<GameObject>(name);
                
                oper.AddOperation(iconOption,() => 
                                  {
                    var obj = iconOption.asset as GameObject;
                    if ( obj == null ) {
                        SaveManager.Instance.SaveAssetError(true);
                        SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
                        return;
                    }
                    unitIconDictionary[assetId] = new SpriteData(obj, version);
                });
            }else{
                SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
                SaveManager.Instance.SaveAssetError(true);
            }
        }
        else if (UnityUtility.isIntruder(type)) {

            AssetLoadHelper.AssetLoadOperaion oper = loadHelper.GetLoadOperation(cleanUp);
            
            // Pads to three digits, so 5 gives ic005.
            string intruder = string.Format("ic{0:D3}", assetId);
            
            if (asset.Contains(intruder)) {

                AssetBundleRequest intruderOption = asset.LoadAssetAsync<GameObject>(intruder);
                
                oper.AddOperation(intruderOption,() => 
                {
                                // The do-while(false) lets break skip the store when the loaded
                                // asset is missing.
                                do {
                                    var obj = intruderOption.asset as GameObject;
                                    if (obj == null)
                                    {
                                        SaveManager.Instance.SaveAssetError(true);
                                        SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + intruder, WWW_ERROR_CODE.AssetBundleNoPrefabs);
                                        break;
                                    }
                                    intruderPfbDictionary[assetId] = obj;
                                }
                                while(false);
                });
            }else{
                SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + intruder, WWW_ERROR_CODE.AssetBundleNoContents);
                SaveManager.Instance.SaveAssetError(true);
            }
        }
    }
    
    public void WWWCancel(WWWOperation op) {
        
        WWWAssetBundleOperation assetOp = op as WWWAssetBundleOperation;
        // Cancellation reports through the same callback as success, with the operation's key and
        // type, so waiting callers still finish even though nothing was loaded.
        if ( assetOp.CallBack != null ) {
            assetOp.CallBack(assetOp.Id, assetOp.Type);
        }
    }
    
    public void WWWFailed(WWWOperation op) {
        
        WWWAssetBundleOperation assetOp = op as WWWAssetBundleOperation;
        // Failure is reported the same way as cancellation.
        if ( assetOp.CallBack != null ) {
            assetOp.CallBack(assetOp.Id, assetOp.Type);
        }
    }
    
    /// <summary>
    /// Takes a unit id, not an asset id, and maps it through the master data; unknown ids count as
    /// not cached.
    /// </summary>
    public bool CachedKey(int id){
        UnitMasterModel unit = MasterManager.Instance.GetUnit(id);
        if(unit == null ){
            return false;
        }
        return cacheDictionary.ContainsKey(unit.AssetId);
    }
    
    public int CacheCount{
        get{
            // Counts unit asset ids already marked as processed.
            return cacheDictionary.Count;
        }
    }
    
    /// <summary>
    /// Disposes first, then starts UnloadUnusedAssets by name, so whenEnd runs only after Unity has
    /// freed assets that are no longer referenced.
    /// </summary>
    public void CacheClear(System.Action whenEnd){
        this.Dispose();
        this.StartCoroutine("UnloadUnusedAssets",whenEnd);
    }
    
    /// <summary>
    /// Waits one fixed update before starting the unload, then polls the async operation once per
    /// frame until it is done, and calls m once.
    /// </summary>
    private IEnumerator UnloadUnusedAssets(System.Action m)
    {
        yield return new WaitForFixedUpdate();
        var async = Resources.UnloadUnusedAssets();
        while(!async.isDone){
            yield return 0;
        }
        if(m != null){
            m();
            m = null;
        }
    }
}
