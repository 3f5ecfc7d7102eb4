/*
 * Reads and writes an Eclipse-style classpath XML file with XmlSerializer: a classpath root whose
 * classpathentry elements carry kind and path attributes. LoadAsXML deserializes a new handler.
 * Load copies that handler's entries into this one and keeps this instance's ProjectDirectory,
 * which is excluded from XML. Classpath joins every entry's path, whatever its Kind, into a
 * platform path list resolved against ProjectDirectory.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace RENSAREN.CLSJVM.RefResolution
{
    [XmlRoot(ElementName="classpath")]
    public class EclipseClassPathHandler
    {
        private List<EclipseClassPathEntry> entries = new List<EclipseClassPathEntry>();
        
        public EclipseClassPathHandler()
        {
        }

        public void Add(EclipseClassPathEntry one)
        {
            entries.Add(one);
        }

        /// <summary>
        /// The stream is closed in finally even when deserialization throws.
        /// </summary>
        public static EclipseClassPathHandler LoadAsXML(string filepath)
        {
            FileStream stream = null;

            stream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            XmlSerializer serializer = new XmlSerializer(typeof(EclipseClassPathHandler));
            EclipseClassPathHandler response = null;
            try
            {
                response = (EclipseClassPathHandler)serializer.Deserialize(stream);
            }
            finally
            {
                stream.Close();
            }

            return response;
        }

        public void Load(FileSystemItem file)
        {
            Load(file.Path);
        }
        
        public void Load(string filepath)
        {
            EclipseClassPathHandler loaded;

            loaded = LoadAsXML(filepath);
            // Only the entries are replaced, so set ProjectDirectory before or after loading and
            // it still applies to Classpath.
            this.entries = loaded.entries;
        }
        public void Save(string filepath)
        {
            FileStream stream = null;
            stream = new FileStream(filepath, FileMode.Create);
            XmlSerializer serializer = new XmlSerializer(typeof(EclipseClassPathHandler));
            serializer.Serialize(stream, this);
            stream.Close();
        }

        /// <summary>
        /// The getter returns a copy, so editing that array does not change the handler. The setter
        /// replaces the whole list, which is how the serializer fills it.
        /// </summary>
        [XmlElement("classpathentry")]
        public EclipseClassPathEntry [] Entries
        {
            get
            {
                return entries.ToArray();
            }
            set
            {
                entries.Clear();
                foreach (EclipseClassPathEntry one in value)
                {
                    entries.Add(one);
                }
            }
        }
        /// <summary>
        /// Entries are joined with FileSystemItem.PathSeparator, each converted by
        /// ConvToPlatformPath. With no entries the result is ".", the current directory.
        /// </summary>
        public virtual String Classpath
        {
            get
            {
                int index = 0;
                int numberOfEntries = entries.Count;
                StringBuilder builder = new StringBuilder();
                for (index = 0; index < numberOfEntries; index++)
                {
                    if (index > 0)
                    {
                        builder.Append(FileSystemItem.PathSeparator);
                    }
                    builder.Append(ConvToPlatformPath(entries[index].Path));
                }
                if (builder.Length == 0)
                {
                    builder.Append(".");
                }
                return builder.ToString();
            }
        }
        [XmlIgnore]
        public FileSystemItem ProjectDirectory
        {
            get; set;
        }

        /// <summary>
        /// Forward slashes become the platform separator. A path that is neither absolute nor
        /// starts with a backslash is resolved against ProjectDirectory when one is set, and
        /// otherwise stays relative.
        /// </summary>
        private string ConvToPlatformPath(string input)
        {
            string result = input;
            FileSystemItem fsi = null;
            result = input.Replace('/', Path.DirectorySeparatorChar);

            fsi = new FileSystemItem(result);
            if (this.ProjectDirectory != null && (!(result.StartsWith("\\")) && !(fsi.Absolute)))
            {
                FileSystemItem newfsi = new FileSystemItem(this.ProjectDirectory, fsi.Path);
                result = newfsi.AbsolutePath;
            }
            return result;
        }
    }

    public class EclipseClassPathEntry
    {
        [XmlAttribute("kind")]
        public string Kind
        {
            get; set;
        }

        private string path;
        [XmlAttribute("path")]
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }

        public EclipseClassPathEntry()
        {
        }
    }
}
