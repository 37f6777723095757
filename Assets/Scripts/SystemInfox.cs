using UnityEngine;

/// <summary>
/// Platform facts that UnityEngine.SystemInfo does not give directly.
/// </summary>
public static class SystemInfox
{
	/// <summary>
	/// True when the game renders through Direct3D. Its pixel centres sit half a pixel off those of
	/// OpenGL, which NodeCamera corrects.
	/// </summary>
	public static bool IsD3D
	{
		get
		{
			string device = SystemInfo.graphicsDeviceVersion;
			return device != null && device.StartsWith("Direct3D");
		}
	}
}
