/*
 * Implements FileSystemJSONStore's file handler over UnifiedIO, resolving each relative path
 * against a root directory that the constructor creates if it is missing. Reads and deletes
 * combine the root with the given path. Writes go through PrepareSavePath, so the parent folders
 * exist before the file is opened. GetExistingPaths walks the tree depth first and returns the
 * combined paths.
 */
using System.Collections.Generic;
using System.Linq;

using ContentEngine.App;

using System.IO;

public class UnityFileHandler : FileSystemJSONStore.IFileHandler
{
    private string rootPath;
    public UnityFileHandler(string rootPath)
    {
        this.rootPath = rootPath;

        if (!UnifiedIO.Directory.Exists(rootPath))
        {
            UnifiedIO.Directory.Create(rootPath);
        }
    }

    public Stream GetReadStream(string path)
    {
        // The caller owns the returned stream.
        return UnifiedIO.File.GetReadStream(Path.Combine(this.rootPath, path));
    }

    public string Get(string path)
    {
        return UnifiedIO.File.ReadText(Path.Combine(this.rootPath, path));
    }

    public string[] GetExistingPaths()
    {
        var paths = new List<string>();
        // Starts the recursive walk at the root, so each result is prefixed with rootPath.
        CrawlPaths(rootPath, paths);
        return paths.ToArray();
    }

    /// <summary>
    /// Adds this directory's files first, then recurses into each subdirectory.
    /// </summary>
    private void CrawlPaths(string dir, List<string> paths)
    {
        var files = UnifiedIO.Directory.EnumerateFiles(dir);
        for (var i = 0; i < files.Length; i++)
        {
            paths.Add(Path.Combine(dir, files[i]));
        }

        var dirs = UnifiedIO.Directory.EnumerateDirectories(dir);

        for (var i = 0; i < dirs.Length; i++)
        {
            CrawlPaths(Path.Combine(dir, dirs[i]), paths);
        }
    }

    /// <summary>
    /// Missing parent directories are created before the stream is opened.
    /// </summary>
    public Stream GetWriteStream(string path)
    {
        return UnifiedIO.File.GetWriteStream(PrepareSavePath(path));
    }

    public void Put(string path, string text)
    {
        UnifiedIO.File.WriteText(PrepareSavePath(path), text);
    }

    /// <summary>
    /// Resolves the path under rootPath and creates its missing parent directories.
    /// </summary>
    private string PrepareSavePath(string path)
    {
        // Path.Combine keeps the second argument as it is when that argument is already rooted.
        var pathToSaveTo = Path.Combine(this.rootPath, path);

        var dirName = Path.GetDirectoryName(pathToSaveTo);

        if (!UnifiedIO.Directory.Exists(dirName))
        {
            UnifiedIO.Directory.Create(dirName);
        }

        return pathToSaveTo;
    }

    public void Delete(string path)
    {
        // No parent directories are created or removed here.
        UnifiedIO.File.Delete(Path.Combine(this.rootPath, path));
    }
}
