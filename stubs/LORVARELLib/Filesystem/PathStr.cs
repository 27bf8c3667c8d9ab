// Stand-in for the maker's library (com.beltelor.LORVARELLib.Filesystem): PathStr, a file system path.
using System.IO;

namespace com.beltelor.LORVARELLib.Filesystem {
  public readonly struct PathStr {
    public readonly string path;
    public PathStr(string path) { this.path = path; }
    public static PathStr a(string path) => new PathStr(path);
    public static explicit operator string(PathStr p) => p.path;
    public static PathStr operator /(PathStr p, string sub) => new PathStr(Path.Combine(p.path, sub));
    public PathStr basename => new PathStr(Path.GetFileName(path));
    public override string ToString() => path;
  }
}
