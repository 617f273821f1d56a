/*
 * Holds build settings as inspector fields on a component that lives on the ManagerCollection
 * object. It exposes a language code and picks the bundle and client versions from the WWWManager
 * environment. All access goes through Instance, which finds or creates that object on first use.
 */
using UnityEngine;

/// <summary>
/// ビルドの活動を整理管理する
/// </summary>
/// <remarks>
/// 主な役割 ：
/// ・リリースビルド時とデバック・QA配布用のビルドを選択
/// ・他にビルド時のフラグが必要になったらここで管理
/// </remarks>
public class BuildManager : MonoBehaviour
{
    // static local variable
    private const string TAG = "BuildManager";
    public LanguageType languageType;
    private string[] languages = { "ja", "en" };
    /// <summary>
    /// The code is read from languages by the integer value of languageType. 0 gives "ja" and 1
    /// gives "en"; any other value throws IndexOutOfRangeException.
    /// </summary>
    public string language {
        get{
            return languages[(int)languageType];
        }
    }

    /// <summary>
    /// Only the Distribution0 environment returns distAndBundleVersion; every other environment
    /// returns devBundleVersion.
    /// </summary>
    public string BundleVersion {
        get{
            if (WWWManager.Instance.environment == WWWManager.Environment.Distribution0)
                return distAndBundleVersion;
            else
                return devBundleVersion;
        }
    }

    public string devBundleVersion = "1.0.0";
    public int devClientVersion = 1;
    public string devApiVersion = "100";
    public string distIosBundleVersion = "1.0.0";
    public int distIosClientVersion = 1;
    public string distIosApiVersion = "100";
    public string distAndBundleVersion = "1.0.0";
    public int distAndClientVersion = 1;
    public string distAndApiVersion = "100";

    /// <summary>
    /// Uses the same environment test as BundleVersion: Distribution0 yields distAndClientVersion
    /// and anything else yields devClientVersion.
    /// </summary>
    public int ClientVersion {
        get{
            if (WWWManager.Instance.environment == WWWManager.Environment.Distribution0)
                return distAndClientVersion;
            else
                return devClientVersion;
        }
    }

    // static property
    private static BuildManager instance = null;
    /// <summary>
    /// The lookup runs only while the cached instance is null. It searches for a root-level
    /// ManagerCollection object, then instantiates the Resources prefab of that name, then falls
    /// back to an empty GameObject. Finally it gets or adds the BuildManager component, so the
    /// first access may create objects.
    /// </summary>
    public static BuildManager Instance {
        get {
            if (instance == null) {
                GameObject go = GameObject.Find ("/" + "ManagerCollection");
                if (go == null) {
                    Object prefab = Resources.Load ("ManagerCollection");
                    if (prefab) {
                        go = Instantiate (prefab) as GameObject;
                    }
                    if (go == null) {
                        go = new GameObject ("ManagerCollection");
                    }
                }
                if (go) {
                    instance = go.GetComponent<BuildManager> ();
                    if (instance == null) {
                        instance = go.AddComponent<BuildManager> ();
                    }
                }
            }
            return instance;
        }
    }

}
