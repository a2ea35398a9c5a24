// Stand-in for UnityEngine.SystemInfo (engine not available): a plain desktop with no graphics device; processors, memory and the
// device id come from this machine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in desktop"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		/// <summary>
		/// Unity derives this id per device; here it is an SHA-1 hex digest of machine and user
		/// names.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant(); } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
		public static int graphicsMemorySize { get { return 256; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int maxTextureSize { get { return 4096; } }
		public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return "Stand-in CPU"; } }
		public static int supportedRenderTargetCount { get { return 4; } }
		public static bool supports3DTextures { get { return true; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static bool supportsComputeShaders { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsInstancing { get { return false; } }
		public static bool supportsLocationService { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsRenderToCubemap { get { return true; } }
		public static bool supportsShadows { get { return true; } }
		public static bool supportsStencil { get { return true; } }
		public static bool supportsVertexPrograms { get { return true; } }
		public static bool supportsVibration { get { return false; } }
		/// <summary>
		/// Unity reports installed RAM; here it is the GC's available-memory figure, which a
		/// container limit can lower.
		/// </summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
	}
}
