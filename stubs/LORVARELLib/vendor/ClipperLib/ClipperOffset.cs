// Stand-in for the vendored ClipperLib (com.beltelor.LORVARELLib.vendor.ClipperLib): polygon offsetting, done by Clipper2.
using System.Collections.Generic;
using System.Linq;
using C2 = Clipper2Lib;

namespace com.beltelor.LORVARELLib.vendor.ClipperLib {
  public struct IntPoint {
    public long X, Y;
    public IntPoint(long x, long y) { X = x; Y = y; }
    public IntPoint(double x, double y) { X = (long) x; Y = (long) y; }
  }

  public enum JoinType { jtSquare, jtRound, jtMiter }
  public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound }

  public class ClipperOffset {
    readonly C2.ClipperOffset offset;
    public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25) { offset = new C2.ClipperOffset(miterLimit, arcTolerance, false, false); }

    public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType) =>
      offset.AddPath(new C2.Path64(path.Select(p => new C2.Point64(p.X, p.Y))),
        joinType == JoinType.jtSquare ? C2.JoinType.Square : joinType == JoinType.jtRound ? C2.JoinType.Round : C2.JoinType.Miter,
        new[] { C2.EndType.Polygon, C2.EndType.Joined, C2.EndType.Butt, C2.EndType.Square, C2.EndType.Round }[(int) endType]);

    public void Execute(ref List<List<IntPoint>> solution, double delta) {
      var result = new C2.Paths64();
      offset.Execute(delta, result);
      solution = result.Select(p => p.Select(q => new IntPoint(q.X, q.Y)).ToList()).ToList();
    }
  }
}
