// Stand-in for the Spine runtime (Spine): reads skeleton data (slots, skins, attachments, animations) from Spine's JSON.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Spine {
  /// <summary>
  /// One static call reads the text here; spine-csharp's SkeletonJson is an instance built with an
  /// attachment loader or atlases and read through ReadSkeletonData.
  /// </summary>
  public static class SkeletonJson {
    public static SkeletonData read(string json, IList<Atlas> atlases) {
      var data = new SkeletonData();
      using var doc = JsonDocument.Parse(string.IsNullOrEmpty(json) ? "{}" : json);
      var root = doc.RootElement;
      if (root.TryGetProperty("slots", out var slots))
        foreach (var s in slots.EnumerateArray()) {
          var sd = new SlotData(data.slots.Count, str(s, "name"));
          sd.attachmentName = str(s, "attachment");
          var c = str(s, "color");
          if (c != null && c.Length >= 8) {
            float hex(int i) => int.Parse(c.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
            sd.r = hex(0); sd.g = hex(1); sd.b = hex(2); sd.a = hex(3);
          }
          data.slots.Add(sd);
        }
      if (root.TryGetProperty("skins", out var skins)) {
        var list = skins.ValueKind == JsonValueKind.Array
          ? skins.EnumerateArray().Select(s => (str(s, "name"), s.TryGetProperty("attachments", out var a) ? a : default))
          : skins.EnumerateObject().Select(p => (p.Name, p.Value));
        foreach (var (name, atts) in list) {
          var skin = new Skin(name);
          if (atts.ValueKind == JsonValueKind.Object)
            foreach (var slot in atts.EnumerateObject()) {
              var sd = data.slots.FirstOrDefault(d => d.name == slot.Name);
              if (sd == null) continue;
              foreach (var att in slot.Value.EnumerateObject()) {
                var a = attachment(att.Name, att.Value, atlases);
                if (a != null) skin.AddAttachment(sd.index, att.Name, a);
              }
            }
          data.skins.Add(skin);
          if (name == "default") data.defaultSkin = skin;
        }
      }
      if (root.TryGetProperty("animations", out var anims))
        foreach (var a in anims.EnumerateObject()) data.animations.Add(new Animation(a.Name, lastTime(a.Value)));
      return data;
    }

    static Attachment attachment(string name, JsonElement e, IList<Atlas> atlases) {
      var type = str(e, "type") ?? "region";
      var path = str(e, "path") ?? str(e, "name") ?? name;
      var region = atlases.Select(at => at.FindRegion(path)).FirstOrDefault(r => r != null);
      // A region missing from every atlas leaves RendererObject null here, whereas spine-csharp's
      // atlas attachment loader throws when a region is not found.
      if (type == "region") return new RegionAttachment(name) { RendererObject = region };
      // Bounding boxes, paths, points and clipping attachments come back null and are dropped
      // here; spine-csharp's reader builds attachments for them.
      if (type != "mesh" && type != "linkedmesh") return null;
      var uvs = e.TryGetProperty("uvs", out var u) ? u.GetArrayLength() : 8;
      return new MeshAttachment(name) { RendererObject = region, vertexCount = uvs / 2 };
    }

    // An animation lasts until its last key, wherever the key is.
    static float lastTime(JsonElement e) {
      float t = 0;
      if (e.ValueKind == JsonValueKind.Object)
        foreach (var p in e.EnumerateObject())
          t = System.Math.Max(t, p.Name == "time" && p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetSingle() : lastTime(p.Value));
      else if (e.ValueKind == JsonValueKind.Array)
        foreach (var i in e.EnumerateArray()) t = System.Math.Max(t, lastTime(i));
      return t;
    }

    static string str(JsonElement e, string key) =>
      e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
  }
}
