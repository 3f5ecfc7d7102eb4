using System;

namespace RENSAREN.CLSJVM.RefResolution
{
    /// <summary>
    /// Configuration settings for the <see cref="RENSAREN.CLSJVM.RefResolution.CodeAssetsLibrary"/> class.
    /// </summary>
    public class LibraryConfiguration
    {
        public LibraryConfiguration()
        {
            // The CLASSPATH variable is read once at construction, and later environment changes
            // do not reach this instance. If the variable is unset, the classpath is empty.
            this.Classpath = Environment.GetEnvironmentVariable("CLASSPATH") ?? string.Empty;
            this.Verbose = false;
        }


        public LibraryConfiguration(string classpath, bool verbose)
        {
            // classpath is stored as given, null included.
            this.Classpath = classpath;
            this.Verbose = verbose;
        }


        /// <summary>
        /// Gets or sets the classpath to use for resolving references. Can be a directory or a jar file.
        /// </summary>
        public string Classpath { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether the resolution should emit verbose messages (warning, errors).
        /// </summary>
        public bool Verbose { get; set; }

        public override string ToString()
        {
            return $"Classpath: {this.Classpath}, Verbose: {this.Verbose}";
        }
    }
}
