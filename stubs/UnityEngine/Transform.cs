// Stand-in for the Unity engine (UnityEngine): Transform hierarchy and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public enum Space { World, Self }

  public class Transform : Component, IEnumerable {
    internal Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Transform parent { get => _parent; set => SetParent(value, true); }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays) {
      if (p == _parent) return;
      Vector3 pos = position, scale = lossyScale; var rot = rotation;
      var wasActive = gameObject.activeInHierarchy;
      var scene = gameObject.scene;
      if (_parent == null) Host.roots.Remove(gameObject);
      _parent?.children.Remove(this);
      _parent = p;
      if (p != null) p.children.Add(this); else Host.root(gameObject, scene);
      if (worldPositionStays) {
        position = pos; rotation = rot;
        localScale = divScale(scale, p == null ? Vector3.one : p.lossyScale);
      }
      Host.activeChanged(gameObject, wasActive);
    }
    static float div(float a, float b) => b == 0 ? 0 : a / b;
    internal static Vector3 divScale(Vector3 s, Vector3 p) => new Vector3(div(s.x, p.x), div(s.y, p.y), div(s.z, p.z));
    public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
    public int childCount => children.Count;
    public Transform GetChild(int i) => children[i];
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    public int GetSiblingIndex() => _parent == null ? Host.rootIndex(gameObject) : _parent.children.IndexOf(this);
    public void SetSiblingIndex(int i) {
      // A root object keeps its place in this stub and the call does nothing, whereas Unity
      // reorders root objects among their scene's roots.
      if (_parent == null) return;
      _parent.children.Remove(this);
      _parent.children.Insert(Math.Max(0, Math.Min(i, _parent.children.Count)), this);
    }
    public void SetAsFirstSibling() => SetSiblingIndex(0);
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    public Transform Find(string path) {
      var t = this;
      foreach (var part in path.Split('/')) {
        t = t.children.FirstOrDefault(c => c.name == part);
        if (t == null) return null;
      }
      return t;
    }

    public Matrix4x4 localToWorldMatrix {
      get { var m = Matrix4x4.TRS(localPosition, localRotation, localScale); return _parent == null ? m : _parent.localToWorldMatrix * m; }
    }
    public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
    public Vector3 position {
      get => _parent == null ? localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(localPosition);
      set => localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value);
    }
    public Quaternion rotation {
      get => _parent == null ? localRotation : _parent.rotation * localRotation;
      set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }
    public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
    public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
    public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

    public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
    public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
    public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
    public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
    public Vector3 TransformDirection(Vector3 d) => rotation * d;

    public void Translate(Vector3 t, Space relativeTo = Space.Self) {
      if (relativeTo == Space.World) position += t; else position += TransformDirection(t);
    }
    public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
    public void Translate(Vector3 t, Transform relativeTo) => position += relativeTo ? relativeTo.TransformDirection(t) : t;
    public void Rotate(Vector3 euler, Space relativeTo = Space.Self) {
      var q = Quaternion.Euler(euler);
      if (relativeTo == Space.Self) localRotation = localRotation * q;
      else rotation = rotation * (Quaternion.Inverse(rotation) * q * rotation);
    }
    public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
    public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) {
      if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
      else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
    }
    public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
    public void LookAt(Vector3 target) => LookAt(target, Vector3.up);
    public void LookAt(Vector3 target, Vector3 worldUp) => rotation = Quaternion.LookRotation(target - position, worldUp);
  }

  public class RectTransform : Transform {
    public enum Axis { Horizontal, Vertical }
    public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    Rect parentRect => parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
    Vector2 anchorRef {
      get {
        var pr = parentRect;
        var a = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
        return pr.position + Vector2.Scale(pr.size, a);
      }
    }
    public Rect rect {
      get {
        var size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, parentRect.size);
        return new Rect(-Vector2.Scale(pivot, size), size);
      }
    }
    public Vector2 anchoredPosition {
      get => (Vector2)localPosition - anchorRef;
      set { var r = anchorRef; localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
    }
    public void SetSizeWithCurrentAnchors(Axis axis, float size) {
      var i = (int)axis; var s = sizeDelta; var p = parentRect.size;
      s[i] = size - p[i] * (anchorMax[i] - anchorMin[i]);
      sizeDelta = s;
    }
    public void GetLocalCorners(Vector3[] corners) {
      var r = rect;
      corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
      corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
    }
    public void GetWorldCorners(Vector3[] corners) {
      GetLocalCorners(corners);
      for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
    }
  }
}
