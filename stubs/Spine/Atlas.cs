// Stand-in for the Spine runtime (Spine): a texture atlas read from its text form (pages and their regions).
using System.Collections.Generic;
using System.Linq;

namespace Spine {
  public class AtlasPage {
    public string name;
    public int width, height;
    public object rendererObject;
  }

  public class AtlasRegion {
    public AtlasPage page;
    public string name;
    public int x, y, width, height;
    public float u, v, u2, v2;
    public bool rotate;
  }

  public class Atlas {
    public readonly List<AtlasPage> pages = new List<AtlasPage>();
    public readonly List<AtlasRegion> regions = new List<AtlasRegion>();

    // Pages start after a blank line; "key: value" lines describe the page, or, when indented, the region above.
    public Atlas(string text, IList<object> rendererObjects) {
      AtlasPage page = null;
      AtlasRegion region = null;
      foreach (var raw in (text ?? "").Replace("\r", "").Split('\n')) {
        var line = raw.Trim();
        if (line.Length == 0) { page = null; region = null; continue; }
        var colon = line.IndexOf(':');
        if (page == null) {
          page = new AtlasPage { name = line };
          page.rendererObject = pages.Count < rendererObjects.Count ? rendererObjects[pages.Count] : null;
          pages.Add(page);
        } else if (colon < 0) {
          region = new AtlasRegion { page = page, name = line };
          regions.Add(region);
        } else {
          var key = line.Substring(0, colon).Trim();
          var vals = line.Substring(colon + 1).Split(',').Select(s => s.Trim()).ToArray();
          int n(int i) => int.TryParse(vals[i], out var r) ? r : 0;
          if (raw.StartsWith(" ") || raw.StartsWith("\t")) {
            if (key == "rotate") region.rotate = vals[0] == "true" || vals[0] == "90";
            else if (key == "xy" || key == "bounds") { region.x = n(0); region.y = n(1); }
            if (key == "size" || key == "bounds") { region.width = n(key == "size" ? 0 : 2); region.height = n(key == "size" ? 1 : 3); }
            if (key == "xy" || key == "size" || key == "bounds" || key == "rotate") uv(region);
          } else if (key == "size") { page.width = n(0); page.height = n(1); }
        }
      }
    }

    static void uv(AtlasRegion r) {
      float w = r.page.width > 0 ? r.page.width : 1, h = r.page.height > 0 ? r.page.height : 1;
      r.u = r.x / w;
      r.v = r.y / h;
      r.u2 = (r.x + (r.rotate ? r.height : r.width)) / w;
      r.v2 = (r.y + (r.rotate ? r.width : r.height)) / h;
    }

    public AtlasRegion FindRegion(string name) => regions.FirstOrDefault(r => r.name == name);
  }
}
