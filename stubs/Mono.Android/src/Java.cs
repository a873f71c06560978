// Stand-in for Android (Mono.Android): the Java.* types the app uses.
using System;
using System.Globalization;

namespace Java.Lang
{
    /// <summary>Base of every Android object; Class describes the object's type.</summary>
    public class Object : IDisposable
    {
        public Class Class { get { return new Class(GetType()); } }

        public virtual void Dispose() { }
    }

    public sealed class Class
    {
        readonly Type type;

        internal Class(Type type) { this.type = type; }

        public string Name { get { return type.FullName; } }

        public string SimpleName { get { return type.Name; } }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language, string country)
        {
            Language = language ?? "";
            Country = country ?? "";
        }

        public string Language { get; private set; }

        public string Country { get; private set; }

        /// <summary>
        /// The host's current culture, e.g. de-DE gives "de" and "DE"; the invariant culture (as
        /// under LANG=C) gives Android's default locale en_US.
        /// </summary>
        public static Locale Default
        {
            get
            {
                var c = CultureInfo.CurrentCulture;
                var parts = (c.Name == "" ? "en-US" : c.Name).Split('-');
                return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
            }
        }

        public override string ToString() { return Country == "" ? Language : Language + "_" + Country; }
    }
}

namespace Java.IO
{
    /// <summary>A path on the host's disk.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

        public File(File dir, string name) : this(System.IO.Path.Combine(dir.AbsolutePath, name)) { }

        public string AbsolutePath { get; private set; }

        public bool Exists() { return System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath); }

        public bool Mkdirs()
        {
            if (Exists()) return false;
            System.IO.Directory.CreateDirectory(AbsolutePath);
            return true;
        }

        public override string ToString() { return AbsolutePath; }
    }
}
