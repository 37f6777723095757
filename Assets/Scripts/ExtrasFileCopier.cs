using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Copies a file (a full path) into a folder of the given name in the user's documents, creating the folder.
/// </summary>
public class ExtrasFileCopier : MonoBehaviour
{
	public static void CopyFile(string fileName, string folderName)
	{
		string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify), folderName);
		Directory.CreateDirectory(folder);
		File.Copy(fileName, Path.Combine(folder, Path.GetFileName(fileName)), true);
	}
}
