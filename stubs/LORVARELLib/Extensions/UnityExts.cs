// Stand-in for the maker's library (com.beltelor.LORVARELLib.Extensions): extension methods on engine types.
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class VectorExts {
    public static Vector2 withX(this Vector2 v, float x) => new Vector2(x, v.y);
    public static Vector2 withY(this Vector2 v, float y) => new Vector2(v.x, y);
    public static Vector3 withX(this Vector3 v, float x) => new Vector3(x, v.y, v.z);
    public static Vector3 withY(this Vector3 v, float y) => new Vector3(v.x, y, v.z);
    public static Vector3 withZ(this Vector3 v, float z) => new Vector3(v.x, v.y, z);
    public static Vector3 withZ(this Vector2 v, float z) => new Vector3(v.x, v.y, z);
    public static Vector3 with3(this Vector3 v, float? x = null, float? y = null, float? z = null) =>
      new Vector3(x ?? v.x, y ?? v.y, z ?? v.z);
    public static Vector3 addX(this Vector3 v, float x) => new Vector3(v.x + x, v.y, v.z);
    public static Vector2 addX(this Vector2 v, float x) => new Vector2(v.x + x, v.y);
    // The z of the 3D cross product: positive when b lies counter-clockwise of a.
    public static float cross(this Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;
    public static Vector2 rotate90(this Vector2 v) => new Vector2(-v.y, v.x);
    public static Vector2 rotate270(this Vector2 v) => new Vector2(v.y, -v.x);
  }

  public static class ColorExts {
    public static Color withAlpha(this Color c, float a) => new Color(c.r, c.g, c.b, a);
    // Hue, saturation and value in r, g and b; alpha stays.
    public static Color RGBToHSV(this Color c) {
      Color.RGBToHSV(c, out var h, out var s, out var v);
      return new Color(h, s, v, c.a);
    }
    public static Color HSVToRGB(this Color hsv) {
      var c = Color.HSVToRGB(hsv.r, hsv.g, hsv.b);
      return new Color(c.r, c.g, c.b, hsv.a);
    }
    public static Color mult(this Color c, float hue = 1, float saturation = 1, float value = 1, float alpha = 1) =>
      new Color(c.r * hue, c.g * saturation, c.b * value, c.a * alpha);
  }

  public static class UIExts {
    public static void applyAlpha(this Graphic g, float alpha) => g.color = g.color.withAlpha(alpha);
    // The image shows the whole texture, keeping the old sprite's pivot and pixels per unit.
    public static void replaceSpriteTexture(this Image image, Texture2D texture) {
      var old = image.sprite;
      var pivot = old && old.rect.width > 0 && old.rect.height > 0
        ? new Vector2(old.pivot.x / old.rect.width, old.pivot.y / old.rect.height) : new Vector2(0.5f, 0.5f);
      image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), pivot, old ? old.pixelsPerUnit : 100f);
    }
    public static Sprite toSprite(this Texture2D t, float pixelsPerUnit = 100f) =>
      Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
  }

  public static class GameObjectExts {
    public static void setLayerRecursively(this GameObject go, int layer) {
      go.layer = layer;
      foreach (Transform child in go.transform) child.gameObject.setLayerRecursively(layer);
    }
    public static A EnsureComponent<A>(this GameObject go) where A : Component {
      var a = go.GetComponent<A>();
      return a ? a : go.AddComponent<A>();
    }
    public static Option<A> GetComponentSafe<A>(this GameObject go) where A : Component => F.opt(go.GetComponent<A>());
    public static A getComponentInChildren<A>(this GameObject go, bool includeInactive) where A : Component =>
      go.GetComponentInChildren<A>(includeInactive);
  }

  public static class UnitySceneExts {
    // Every A on the scene's objects, active or not.
    public static IEnumerable<A> findObjectsOfTypeAll<A>(this Scene scene) where A : Component =>
      scene.GetRootGameObjects().SelectMany(go => go.GetComponentsInChildren<A>(true));
  }

  public static class TransformExts {
    public static void resetLocalAll(this Transform t) {
      t.localPosition = Vector3.zero;
      t.localRotation = Quaternion.identity;
      t.localScale = Vector3.one;
    }
  }

  public static class ComponentExts {
    public static Option<A> GetComponentOption<A>(this Component c) where A : Component => F.opt(c.GetComponent<A>());
    public static Option<A> GetComponentInChildrenOption<A>(this Component c) where A : Component =>
      F.opt(c.GetComponentInChildren<A>());
    public static A clone<A>(
      this A a, Vector3? position = null, Quaternion? rotation = null, Transform parent = null,
      int? siblingIndex = null, bool? setActive = null
    ) where A : Object {
      var c = parent ? Object.Instantiate(a, parent, false) : Object.Instantiate(a);
      var t = c is Component comp ? comp.transform : c is GameObject go ? go.transform : null;
      if (t) {
        if (position.HasValue) t.position = position.Value;
        if (rotation.HasValue) t.rotation = rotation.Value;
        if (siblingIndex.HasValue) t.SetSiblingIndex(siblingIndex.Value);
        if (setActive.HasValue) t.gameObject.SetActive(setActive.Value);
      }
      return c;
    }
  }
}
