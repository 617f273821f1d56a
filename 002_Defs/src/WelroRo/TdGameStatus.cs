/*
 * Single shared source of time, screen, device, user and server details that the console reporter
 * reads. Device details are copied from SystemInfo once, when Instance is constructed. The other
 * values are read live from game managers on every access, so those getters depend on the managers
 * being available; TdElementConsole wraps SceneName and UserId in try blocks for that reason.
 */
using UnityEngine;

namespace WelroRo
{
	public class TdGameStatus
	{
		/// <summary>
		/// Created when the type initializes, which is also when Setup first reads SystemInfo.
		/// </summary>
		public static readonly TdGameStatus Instance = new TdGameStatus();
		public long TdLog { get { return (int)(TreasureDataManager.TdLog)Od.sendFlag; } }
		/// <summary>
		/// ServerTime and LocalTime both return the device clock as UTC seconds since 1970; neither
		/// consults a server.
		/// </summary>
		public long ServerTime { get { System.DateTime epoch = new System.DateTime(1970, 1, 1); return (long)(System.DateTime.Now.ToUniversalTime() - epoch).TotalSeconds; } }
		public long LocalTime { get { System.DateTime epoch = new System.DateTime(1970, 1, 1); return (long)(System.DateTime.Now.ToUniversalTime() - epoch).TotalSeconds; } }
		public int ScreenWidth { get { return Screen.width; } }
		public int ScreenHeight { get { return Screen.height; } }
		private const string UnKnown = "unknown";
		public string SceneName { get { return SceneManager.Instance.Scene.ToString(); } }
		public string AppVer { get { return BuildManager.Instance.BundleVersion; } }
		public string BuildDate { get { return "94af06911"; } }
		public int AssetBundleVersion { get { return 0; } }

		/// <summary>
		/// A positive uid is passed through GameUtility.UserIdEncode; 0 or a negative uid is
		/// returned unchanged.
		/// </summary>
		public string FriendCode
		{
			get
			{
				int _uid = SaveManager.Instance.LoadUid();

				if (_uid > 0)
				{
					_uid = GameUtility.UserIdEncode(_uid);
				}

				return _uid.ToString();
			}
		}
		/// <summary>
		/// Raw uid widened to long; TdElementConsole shifts it into the upper 32 bits of the ocode.
		/// </summary>
		public long UserId { get { return SaveManager.Instance.LoadUid(); } }
		/// <summary>
		/// Returns empty when the manager has no instance or no user.
		/// </summary>
		public string UserName { 
			get {
				if (UserManager.IsNullInstance)
				{
					return string.Empty;
				}
				else
				{
					UserModel _userModel = UserManager.Instance.User;
					return _userModel != null ? _userModel.Name : string.Empty;
				}
			} 
		}
		public string ServerVersion { get { return WWWManager.Instance.Rt.ToString(); } }
		public string ApiVersion { get { return WWWManager.Instance.ApiVersion; } }
		public int Environment { get { return (int)WWWManager.Instance.environment; } }
		public int BuildLevel { get { return 1; } }
		public int Platform { get { return 2; } }	// fixed value
	
		/// <summary>
		/// Start as "unknown" or 0 until Setup overwrites them; calling Setup again refreshes them.
		/// </summary>
		private string operating_system_ = UnKnown;
		private string device_model_ = UnKnown;
		private string device_name_ = UnKnown;
		private string device_type_ = UnKnown;
		private string graphics_device_name_ = UnKnown;
		private string graphics_device_vendor_ = UnKnown;
		private string graphics_device_version_ = UnKnown;
		private string processor_ = UnKnown;
		private int system_memory_size_ = 0;
		private int graphics_memory_size_ = 0;

		public TdGameStatus()
		{
			Setup();
		}

		public void Setup()
		{
			operating_system_ = SystemInfo.operatingSystem;
			device_model_ = SystemInfo.deviceModel;
			device_name_ = SystemInfo.deviceName;
			device_type_ = SystemInfo.deviceType.ToString();
			graphics_device_name_ = SystemInfo.graphicsDeviceName;
			graphics_device_vendor_ = SystemInfo.graphicsDeviceVendor;
			graphics_device_version_ = SystemInfo.graphicsDeviceVersion;
			processor_ = SystemInfo.processorType;
			system_memory_size_ = SystemInfo.systemMemorySize;
			graphics_memory_size_ = SystemInfo.graphicsMemorySize;
		}

		/// <summary>
		/// While TdConsole's handler is registered, these Debug.Log lines also enter its rolling
		/// buffer.
		/// </summary>
		public void Dump()
		{
			Debug.Log("OperatingSystem: " + OperatingSystem);
			Debug.Log("DeviceModel: " + DeviceModel);
			Debug.Log("DeviceName: " + DeviceName);
			Debug.Log("DeviceType: " + DeviceType);
			Debug.Log("GraphicsDeviceName: " + GraphicsDeviceName);
			Debug.Log("GraphicsDeviceVendor: " + GraphicsDeviceVendor);
			Debug.Log("GraphicsDeviceVersion: " + GraphicsDeviceVersion);
			Debug.Log("Processor: " + Processor);
			Debug.Log("SystemMemorySize: " + SystemMemorySize);
			Debug.Log("GraphicsMemorySize: " + GraphicsMemorySize);
		}

		public string OperatingSystem { get { return operating_system_; } }
		public string DeviceModel { get { return device_model_; } }
		public string DeviceName { get { return device_name_; } }
		public string DeviceType { get { return device_type_; } }
		public string GraphicsDeviceName { get { return graphics_device_name_; } }
		public string GraphicsDeviceVendor { get { return graphics_device_vendor_; } }
		public string GraphicsDeviceVersion { get { return graphics_device_version_; } }
		public string Processor { get { return processor_; } }
		public int SystemMemorySize { get { return system_memory_size_; } }
		public int GraphicsMemorySize { get { return graphics_memory_size_; } }

		public string meta0 {
			get { return "11/20/2018 17:46:37"; }
		}

		/// <summary>
		/// meta0 to meta2 return fixed values: constant text, empty and null.
		/// </summary>
		public string meta1 { get { return string.Empty; } }
		public string meta2 { get { return null; } }
	}
}
