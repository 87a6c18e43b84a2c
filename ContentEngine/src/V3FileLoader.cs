/*
 * Resolves asset requests by path and extension through one lookup chain and loads them as
 * textures, asset bundles, XML, text, bytes or prefabs; it also saves, deletes and copies files.
 * SearchForFile checks the persistent data folder first, then StreamingAssets, then Resources.
 * Each loader switches on the FileSearchResult it returns: disk hits are read from the file path,
 * and Resources hits use the loaded object. Saves write into the persistent data folder, so a
 * saved file takes precedence on later loads, and deleting it lets lookups fall back again. Shared
 * state is the Unity folder paths captured once when the class is initialized.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using UnityEngine;

// -- All Asset Access In V3 Should Go Through This Class
// -- So Please Don't Use Resources.Load()

public class V3FileLoader
{
	private static System.Collections.Generic.Dictionary<string, int> cachedLookup;
	/// <summary>
	/// Read once by the static initializer; every path built in this class derives from these three
	/// values.
	/// </summary>
	static string dataPath = Application.dataPath;
	private static string persistentDataPath = Application.persistentDataPath;
	private static string streamingAssetsPath = Application.streamingAssetsPath;

	/// <summary>
	/// resourcePath holds a full file path for disk hits, the Resources-relative path for Resources
	/// hits, and null when nothing was found; loadedObject is set only for Resources hits.
	/// </summary>
	private struct FileSearchResult
	{
		public FileSearchResultCode resultCode;
		public string resourcePath;
		public UnityEngine.Object loadedObject;

		public static FileSearchResult Create(FileSearchResultCode code, string path, UnityEngine.Object obj = null)
		{
			FileSearchResult result;
			result.resultCode = code;
			result.resourcePath = path;
			result.loadedObject = obj;
			return (result);
		}

		/// <summary>
		/// Gives e.g. "PersistentData @ &lt;path&gt;", or just the code name when there is no path.
		/// </summary>
		public override string ToString()
		{
			if (resourcePath != null)
				return (resultCode.ToString() + " @ " + resourcePath);
			else
				return (resultCode.ToString());
		}
	}

	private enum FileSearchResultCode
	{
		NotFound = 0,
		Resources = 1,
		StreamingAssets = 2,
		EditorRaw = 3,
		PersistentData = 4,
	}
	
	/// <summary>
	/// The extension may come with or without a dot; a null extension counts as not found, while a
	/// null resourcePath throws on StartsWith. Example: "/ui/icon" with ".png" checks
	/// persistentDataPath + "/ui/icon.png", then streamingAssetsPath + "/ui/icon.png", then
	/// Resources.Load("ui/icon"), and the first hit wins.
	/// </summary>
	static FileSearchResult SearchForFile(string resourcePath, string fileExtension, bool includeResources = true, bool searchResourcesOnly = false)
	{
		if (fileExtension == null)
			return (FileSearchResult.Create(FileSearchResultCode.NotFound, null));
		
		// REMOVE LEADING '.' FROM FILE EXTENSION (IF IT STARTS WITH '.')
		if (fileExtension.StartsWith("."))
			fileExtension = fileExtension.Substring(1);

		// REMOVE POSSIBLE LEADING SLASH (BREAKS RESOURCE LOADING, WORKS WITH NORMAL FILE PATHS)
		if (resourcePath.StartsWith("\\") || resourcePath.StartsWith("/"))
			resourcePath = resourcePath.Substring(1);
		
		// searchResourcesOnly skips both disk locations, so only Resources can answer.
		if (!searchResourcesOnly)
		{
			// FIRST LOAD PERSISTENT FILE (IF IT EXISTS)
			string persistentFilePath = GetLocalPersistentPathForFile(resourcePath, fileExtension);
			if (FileExistsAtFilePath(persistentFilePath))
				return (FileSearchResult.Create(FileSearchResultCode.PersistentData, persistentFilePath));
		}

		if (!searchResourcesOnly)
		{
			// PROBABLY A BETTER WAY
			string streamingAsset = streamingAssetsPath + "/" + resourcePath + "." + fileExtension;
			if (FileExistsAtFilePath(streamingAsset))
			return (FileSearchResult.Create(FileSearchResultCode.StreamingAssets, streamingAsset));
		}
		
		// Resources.Load runs only when includeResources is set and
		// RunOnMainThread.RunningOnMainThread is true; otherwise a file missing on disk is
		// reported as not found.
		if (includeResources && RunOnMainThread.RunningOnMainThread)
		{
			// LOAD FROM RESOURCES
			UnityEngine.Object loadedObject = Resources.Load(resourcePath);
			if (loadedObject != null)
				return (FileSearchResult.Create(FileSearchResultCode.Resources, resourcePath, loadedObject));
		}
		
		// COULD NOT FIND FILE ANYWHERE!
		return (FileSearchResult.Create(FileSearchResultCode.NotFound, null));
	}

    public static string GetEditorRawFolderPath()
	{
		// Keeps dataPath up to its last slash, e.g. "/proj/Assets" gives "/proj/Raw/".
		return dataPath.Substring(0, dataPath.LastIndexOf("/")) + "/Raw/";
	}
	
	/// <summary>
	/// Builds the first location SearchForFile checks, the same path SaveFile writes for the same
	/// arguments.
	/// </summary>
	public static string GetLocalPersistentPathForFile(string resourcePath, string fileExtension)
	{
		return persistentDataPath + "/" + resourcePath + "." + fileExtension;
	}

	public static string GetLocalPersistentPathForFolder(string resourcePath)
	{
		return persistentDataPath + "/" + resourcePath;
	}

    static bool FileExistsAtFilePath(string path)
	{
		return File.Exists(path);
	}

    public static Texture2D LoadTexture2D(string resourcePath, string fileExtension)
	{
		FileSearchResult result = SearchForFile(resourcePath, fileExtension);
		
		// Disk hits are decoded with LoadImage, which resizes the 4x4 placeholder to the image's
		// size; a Resources hit that isn't a Texture2D gives null through the as cast.
		switch (result.resultCode)
		{
		case FileSearchResultCode.StreamingAssets:
		case FileSearchResultCode.EditorRaw:
		case FileSearchResultCode.PersistentData:
			byte[] data = File.ReadAllBytes(result.resourcePath);
			Texture2D tex = new Texture2D(4, 4);
			tex.LoadImage(data);
			return (tex);
		case FileSearchResultCode.Resources:
			return (Resources.Load(resourcePath) as Texture2D);
		default:
			return (null);
		}
	}
	
	public static AssetBundle LoadAssetBundle(string resourcePath, string fileExtension)
	{
		Debug.Log(resourcePath);
		FileSearchResult result = SearchForFile(resourcePath, fileExtension);
		
		switch (result.resultCode)
		{
		case FileSearchResultCode.StreamingAssets:
		case FileSearchResultCode.EditorRaw:
		case FileSearchResultCode.PersistentData:
			Debug.Log(result.resourcePath);
			byte[] data = File.ReadAllBytes(result.resourcePath);
			// The whole bundle file is read into memory before AssetBundle.LoadFromMemory parses
			// it.
			return (AssetBundle.LoadFromMemory(data));
		case FileSearchResultCode.Resources:
			return (Resources.Load(resourcePath) as AssetBundle);
		default:
			return (null);
		}
	}
	
	public static string GetPathToFile(string resourcePath, string fileExtension)
	{
		// includeResources is false, so only real file paths from the persistent or
		// StreamingAssets folders come back; otherwise null.
		FileSearchResult result = SearchForFile(resourcePath, fileExtension, false);
		
		if (result.resultCode != FileSearchResultCode.NotFound)
			return (result.resourcePath);
		else
			return (null);
	}

    public static string GetResourcePathFromFilePath(string filePath)
	{
		// Strips only the last extension: "a/b.c.xml" gives "a/b.c"; a path with no dot comes back
		// unchanged.
		int dotPos = filePath.LastIndexOf(".");
		
		if (dotPos >= 0)
			return (filePath.Substring(0, dotPos));
		
		return (filePath);
	}

    public static string GetFileExtensionFromFilePath(string filePath)
	{
		// Returns the text after the last dot, so "a/b.c.xml" gives "xml"; with no dot it returns
		// the whole path, not an empty string.
		int dotPos = filePath.LastIndexOf(".");
		
		if (dotPos >= 0)
			return (filePath.Substring(dotPos + 1));
		
		return (filePath);
	}
	
	public static XmlDocument LoadXml(string resourcePath)
	{
		XmlDocument doc = new XmlDocument();
		// A null resolver keeps the loader from fetching external DTDs or entities that the XML
		// refers to.
		doc.XmlResolver = null;
		
		FileSearchResult result = SearchForFile(resourcePath, "xml");
		
		switch (result.resultCode)
		{
		case FileSearchResultCode.StreamingAssets:
		case FileSearchResultCode.EditorRaw:
		case FileSearchResultCode.PersistentData:
			doc.Load(result.resourcePath);
			break;
		case FileSearchResultCode.Resources:
			// Resources hits are TextAssets holding the XML text; the cast throws if the asset is
			// of another type.
			if (result.loadedObject != null)
				doc.LoadXml(((TextAsset)result.loadedObject).text);
			break;
		default:
			return (null);
		}
		
		return (doc);
	}

    public static string LoadText(string resourcePath, string fileExtension)
	{
		FileSearchResult result = SearchForFile(resourcePath, fileExtension);
		
		switch (result.resultCode)
		{
		case FileSearchResultCode.StreamingAssets:
		case FileSearchResultCode.EditorRaw:
		case FileSearchResultCode.PersistentData:
			// StreamReader picks the encoding from a byte order mark and otherwise reads UTF-8.
			StreamReader sr = new StreamReader(result.resourcePath);
			string txt = sr.ReadToEnd();
			sr.Close();
			sr.Dispose();
			return (txt);
		case FileSearchResultCode.Resources:
			if (result.loadedObject != null)
				return (((TextAsset)result.loadedObject).text);
			break;
		}
		return (null);
	}

	public static byte[] LoadData(string resourcePath, string fileExtension)
	{
		FileSearchResult result = SearchForFile(resourcePath, fileExtension);
		
		switch (result.resultCode)
		{
		case FileSearchResultCode.StreamingAssets:
		case FileSearchResultCode.EditorRaw:
		case FileSearchResultCode.PersistentData:
			return (File.ReadAllBytes(result.resourcePath));
		case FileSearchResultCode.Resources:
			// A Resources hit returns the raw bytes of the TextAsset.
			if (result.loadedObject != null)
				return (((TextAsset)result.loadedObject).bytes);
			break;
		}
		return (null);
	}

    public static GameObject LoadPrefab(string resourcePath)
	{
		// Prefabs are looked up only in Resources, so both disk locations are skipped; the
		// extension plays no part in Resources.Load but must be non-null to pass the first check.
		FileSearchResult result = SearchForFile(resourcePath, ".prefab", true, true);
		
		switch (result.resultCode)
		{
		case FileSearchResultCode.Resources:
			if (result.loadedObject != null)
				return ((GameObject)result.loadedObject);
			break;
		}
		return (null);
	}

    // SAVING

    public static void SaveXml(string resourcePath, XmlNode xmlNode, System.Text.Encoding encoding = null)
	{
		if (encoding == null) // IF ENCODING ISN'T SPECIFIED, TRY TO FIND THE XML'S ENCODING
 		{
			// A node's encoding is taken from the document that owns it; a document stands for
			// itself.
			XmlDocument xmlDocument = xmlNode is XmlDocument ? (XmlDocument)xmlNode : xmlNode.OwnerDocument;
			
			if (xmlDocument.FirstChild.NodeType != XmlNodeType.XmlDeclaration) // IF NO XML DECLARATION, PREPEND ONE (BELIEVING IT TO BE THE DEFAULT ENCODING)
			{
				encoding = Encoding.Unicode;
				// The caller's document is changed in place and keeps this declaration after
				// saving; OuterXml below includes it only when xmlNode is the document itself.
				xmlDocument.PrependChild(xmlDocument.CreateXmlDeclaration("1.0", "UTF-16", "no"));
			}
			else // IF XML DECLARATION EXISTS, TAKE THE ENCODING FROM THERE (BECAUSE WHY NOT)
			{
				XmlDeclaration xmlDeclaration = xmlDocument.FirstChild as XmlDeclaration;
				
				// Any other declared encoding is looked up by its name; none declared is UTF-8, as
				// in XML.
				switch (xmlDeclaration.Encoding.ToUpper())
				{
				// ToUpper makes the match case-insensitive, so "utf-8" also selects Encoding.UTF8.
				case "UTF-16":
					encoding = Encoding.Unicode;
					break;
				case "UTF-8":
					encoding = Encoding.UTF8;
					break;
				case "UTF-32":
					encoding = Encoding.UTF32;
					break;
				case "UTF-7":
					encoding = Encoding.UTF7;
					break;
				default:
					// Encoding.GetEncoding throws ArgumentException for a name it doesn't know.
					encoding = xmlDeclaration.Encoding == "" ? Encoding.UTF8 : Encoding.GetEncoding(xmlDeclaration.Encoding);
					break;
				}
			}
		}
		
		// The node's serialized text is written with the chosen encoding.
		SaveFile(resourcePath, "xml", xmlNode.OuterXml, encoding);
	}

    public static void SaveFile(string resourcePath, string fileExtension, string data, System.Text.Encoding encoding = null)
	{
		// The file goes under the persistent data folder, which SearchForFile checks first, so it
		// overrides StreamingAssets and Resources assets with the same path.
		string filePath = FileSaveRootDirectory + "/" + resourcePath + "." + fileExtension;
		
		// Without an explicit encoding, text is written as ASCII, and characters outside ASCII
		// become '?'.
		if (encoding == null)
			encoding = Encoding.ASCII;
		
		// Creates any missing parent folders, e.g. "saves" for "saves/slot1"; existing folders are
		// left alone.
		Directory.CreateDirectory(Path.GetDirectoryName(filePath));
		
		// append is false, so an existing file is truncated before writing.
		StreamWriter sw = new StreamWriter(filePath, false, encoding);
		
		sw.Write(data);
		sw.Close();
		sw.Dispose();
	}
	
	static string FileSaveRootDirectory
	{
		get { return persistentDataPath; }
	}

	public static void SaveFile(string resourcePath, string fileExtension, byte[] data)
	{
		string filePath = FileSaveRootDirectory + "/" + resourcePath + "." + fileExtension;
		Directory.CreateDirectory(Path.GetDirectoryName(filePath));
		// An existing file at this path is overwritten.
		File.WriteAllBytes(filePath, data);
	}

	public static void DeleteOrRevertFile(string resourcePath, string fileExtension)
	{
		DeleteOrRevertFile(SearchForFile(resourcePath, fileExtension));
	}

	/// <summary>
	/// Removes the folder and everything under it; a missing folder is ignored.
	/// </summary>
	public static void DeleteOrRevertPersistentDataFolder(string directoryName)
	{
		string dirPath = GetLocalPersistentPathForFolder(directoryName);
		if (Directory.Exists(dirPath))
		{
			Directory.Delete(dirPath, true);
		}
	}
	
	static void DeleteOrRevertFile(FileSearchResult file)
	{
		// Only disk hits are deleted, and a Resources hit or a miss changes nothing. Once a
		// persistent copy is gone, later lookups fall back to StreamingAssets or Resources, which
		// is the revert.
		if (file.resultCode == FileSearchResultCode.PersistentData || 
			file.resultCode == FileSearchResultCode.EditorRaw || 
			file.resultCode == FileSearchResultCode.StreamingAssets)
		{
			File.Delete(file.resourcePath);
		}
	}

    /// <summary>
    /// Copies the files of sourceDirName into destDirName, creating it if needed, and recurses into
    /// subfolders when copySubDirs is set, passing the flag down so the whole tree is copied.
    /// </summary>
    public static void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs)
    {
        DirectoryInfo dir = new DirectoryInfo(sourceDirName);
        DirectoryInfo[] dirs = dir.GetDirectories();

        // If the source directory does not exist, throw an exception.
        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException(
                "Source directory does not exist or could not be found: "
                + sourceDirName);
        }

        // If the destination directory does not exist, create it.
        if (!Directory.Exists(destDirName))
        {
            Directory.CreateDirectory(destDirName);
        }

        // Get the file contents of the directory to copy.
        FileInfo[] files = dir.GetFiles();

        foreach (FileInfo file in files)
        {
            // Create the path to the new copy of the file.
            string temppath = Path.Combine(destDirName, file.Name);

            // Copy the file, skipping files that already exist.
            try
            {
                // overwrite is false, so an existing destination file throws and the empty catch
                // leaves it untouched; any other copy error is swallowed the same way.
                file.CopyTo(temppath, false);
            }
            catch
            {

            }
        }

        // If copySubDirs is true, copy the subdirectories.
        if (copySubDirs)
        {

            foreach (DirectoryInfo subdir in dirs)
            {
                // Create the subdirectory.
                string temppath = Path.Combine(destDirName, subdir.Name);

                // Copy the subdirectories.
                CopyDirectory(subdir.FullName, temppath, copySubDirs);
            }
        }
    }
}
