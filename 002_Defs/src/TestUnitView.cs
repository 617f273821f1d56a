using UnityEngine;
using System.Collections;

public class TestUnitView : MonoBehaviour {

  public int ShowUnitId = 1;
  
  IEnumerator Start() {
    
    // The bundle and asset name is the unit id padded to five digits, so 1 gives "u00001".
    string name = string.Format ("u{0:D5}",ShowUnitId);
    string url = "";
    
    url = GameUtility.LocalAssetBundlePath + "/" + name + GameUtility.AssetBundleExt;
    
    
    var www = new WWW (url);
    yield return www;
    
    AssetBundle bundle = www.assetBundle;
    // Loads the bundle and plays the unit's animation 10 units in front of this object.
    GameObject obj = Instantiate(bundle.Load(name, typeof(GameObject))) as GameObject;
    obj.transform.parent = gameObject.transform;
    obj.transform.localPosition = new Vector3(0,0,-10);
    Animation anim = obj.GetComponent<Animation>();
    anim.Play();
  }

  // Update is called once per frame
  void Update () {
  }
}
