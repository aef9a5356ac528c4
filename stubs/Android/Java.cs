// Stands in for the Java bindings of Mono.Android: Java.Lang.Object, Java.IO.File and Java.Util.
namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
    }
}
