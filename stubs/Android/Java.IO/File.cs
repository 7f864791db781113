// Stand-in for Java.IO.File (Mono.Android): a path on the machine's file system.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string aPath) { Path = aPath; }
        public File(File aDir, string aName) { Path = System.IO.Path.Combine(aDir.Path, aName); }
        public string Path { get; private set; }
        public string AbsolutePath { get { return System.IO.Path.GetFullPath(Path); } }
        public string Name { get { return System.IO.Path.GetFileName(Path); } }
        public bool Exists() { return System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path); }
        /// <summary>
        /// Always true here; Java gives false when nothing was created.
        /// </summary>
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(Path); return true; }
        public override string ToString() { return Path; }
    }
}
