using UnityEngine;

/// <summary>
/// CopyFile has an empty body, so calling it does nothing.
/// </summary>
public class ExtrasFileCopier : MonoBehaviour
{
	public static void CopyFile(string fileName, string folderName)
	{
	}
}
