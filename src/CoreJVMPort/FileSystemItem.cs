/*
 * Wraps a single path string and answers questions about it through System.IO calls made on every
 * access; nothing is cached, so results reflect the file system at the time of the call. The
 * listing methods first check Directory, which needs the path to exist and be a directory, and
 * otherwise return an empty array. Entries come back as full paths as produced by
 * Directory.EnumerateFileSystemEntries, and ListFiles wraps each one in a new item. AbsoluteFile,
 * ParentFile and the parent-and-child constructor each create a new instance from string
 * operations on Path.
 */
using System.IO;
using System.Collections.Generic;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// A .NET port of the JVM File contract, wrapping a path on the file system.
    /// 
    /// It does not follow the JVM contract strictly: for instance, properties 
    /// like Absolute stand in for isAbsolute(), and CanRead always reports true.
    /// </summary>
    public class FileSystemItem
    {
        #region - fields

        private string path;
    
        #endregion

        #region - ctor

        /// <summary>
        /// "." resolves against the process's current directory whenever a System.IO call uses it.
        /// </summary>
        public FileSystemItem() : this(".") {}

        public FileSystemItem(string path) { this.path = path; }
    
        /// <summary>
        /// Path.Combine returns last unchanged when last is rooted, so the parent is dropped in
        /// that case.
        /// </summary>
        public FileSystemItem(FileSystemItem parent, string last) { path = System.IO.Path.Combine(parent.Path, last); }
    
        #endregion // - ctor
    
        #region - property

        public bool Exists { get { return File.Exists(Path) || System.IO.Directory.Exists(Path); } }

        public bool Directory
        {
          get
          {
            bool selected = false;
            // The Exists check comes first, so a missing path reports false without a second
            // lookup.
            if (Exists) 
                selected = System.IO.Directory.Exists(path);
            return selected;
          }
        }

        #endregion

        #region - method

        public bool Mkdirs() { return System.IO.Directory.CreateDirectory(AbsolutePath).Exists; }

        public FileSystemItem[] ListFiles()
        {
            string[] list = List();

            FileSystemItem[] results = null;
            // One wrapper per entry; a non-directory yields a zero-length array.
            results = new FileSystemItem[list.Length];
            for (int i = 0; i < list.Length; i++)
                results[i] = new(list[i]);
            return results;
        }

        public string[] List()
        {
            List<string> list = new List<string>();
            string[] results = new string[0];
            if (Directory)
            {
                // Each entry is the directory path joined with the entry name, not the bare name,
                // so callers that need names must apply Name.
                foreach (var filePath in System.IO.Directory.EnumerateFileSystemEntries(path))
                {
                    list.Add(filePath);
                }
                results = list.ToArray();
            }
            return results;
        }
    
        public string[] List(DetectFilenameFilter filter)
        {
            List<string> list = new List<string>();
            string[] results = new string[0];
            if (Directory)
            {
                foreach (var filePath in System.IO.Directory.EnumerateFileSystemEntries(path))
                {
                    // The filter receives this directory and the full entry path; only accepted
                    // entries are kept, in enumeration order.
                    if (filter.Accept(this, filePath))
                        list.Add(filePath);
                }
                results = list.ToArray();
            }
            return results;
        }
    
        public override string ToString() { return Path; }
        
        #endregion

        #region - prop

        public string Name { get { return System.IO.Path.GetFileName(path); } }
        public string Path { get { return path; } }
        public bool Absolute { get { return System.IO.Path.IsPathRooted(Path); } }
    
        public FileSystemInfo FileSystemInfo
        { 
          get 
          {
            FileSystemInfo info = null;
            // A path that does not exist is not a directory, so it gets a FileInfo.
            if (Directory)
              info = new DirectoryInfo(path);
            else
              info = new FileInfo(path);
            return info;
          }
        }

        public string AbsolutePath { get { return System.IO.Path.GetFullPath(Path); } }

        public bool CanRead { get { return true; } }

        public FileSystemItem AbsoluteFile { get { return new FileSystemItem(AbsolutePath); } }
    
        /// <summary>
        /// For a root path, GetDirectoryName returns null, and the result then wraps a null path.
        /// </summary>
        public FileSystemItem ParentFile { get { return new FileSystemItem(System.IO.Path.GetDirectoryName(Path)); } }

        #endregion

        #region - static
        
        public static string Separator = System.IO.Path.DirectorySeparatorChar.ToString();
        public static string PathSeparator = System.IO.Path.PathSeparator.ToString();
    
        #endregion
    }
}
