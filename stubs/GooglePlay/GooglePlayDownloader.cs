// Stand-in for GooglePlayDownloader (Google Play OBB Downloader plug-in, global namespace): the stand-in
// device already has its expansion file. The expansion folder is <persistentDataPath>/Android/obb/<package>;
// GetMainOBBPath gives the main OBB file in it, creating an empty placeholder there when missing (the device
// has it); FetchOBB does nothing, as the file is already present.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	// The game's Android package (its Java classes live under com.sellaria.cops).
	public const string PackageName = "com.sellaria.cops";
	public const int VersionCode = 1;

	public static string GetExpansionFilePath()
	{
		return Path.Combine(Application.persistentDataPath, "Android", "obb", PackageName);
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (string.IsNullOrEmpty(expansionFilePath))
		{
			return null;
		}
		string path = Path.Combine(expansionFilePath, "main." + VersionCode + "." + PackageName + ".obb");
		if (!File.Exists(path))
		{
			Directory.CreateDirectory(expansionFilePath);
			File.WriteAllBytes(path, new byte[0]);
		}
		return path;
	}

	public static void FetchOBB()
	{
	}
}
