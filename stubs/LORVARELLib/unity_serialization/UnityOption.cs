// Stand-in for the maker's library (com.beltelor.LORVARELLib.unity_serialization): options and eithers that the engine can serialize.
using System;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.unity_serialization {
  [Serializable] public class UnityOption<A> {
    [SerializeField] bool _isSome;
    [SerializeField] A _value;

    public UnityOption() { }
    public UnityOption(Option<A> value) { _isSome = value.isSome; _value = value.__unsafeGetValue; }

    public bool isSome => _isSome;
    public A __unsafeGetValue => _value;
    public Option<A> value => _isSome ? new Option<A>(_value) : Option<A>.None;
    public static implicit operator Option<A>(UnityOption<A> o) => o.value;
    public override string ToString() => value.ToString();
  }

  [Serializable] public class UnityOptionFloat : UnityOption<float> { }
  [Serializable] public class UnityOptionUInt : UnityOption<uint> {
    public UnityOptionUInt() { }
    public UnityOptionUInt(Option<uint> value) : base(value) { }
  }
  [Serializable] public class UnityOptionULong : UnityOption<ulong> { }
  [Serializable] public class UnityOptionUIntArray : UnityOption<uint[]> { }
  [Serializable] public class UnityOptionVector2 : UnityOption<Vector2> { }
  [Serializable] public class UnityOptionGameObject : UnityOption<GameObject> { }
  [Serializable] public class UnityOptionTransform : UnityOption<Transform> { }
  [Serializable] public class UnityOptionText : UnityOption<Text> { }
  [Serializable] public class UnityOptionUIClickForwarder : UnityOption<UIClickForwarder> { }
  [Serializable] public class UnityOptionGraphicStyle : UnityOption<GraphicStyle> { }

  [Serializable] public class UnityEither<A, B> {
    [SerializeField] bool _isRight;
    [SerializeField] A _left;
    [SerializeField] B _right;

    public UnityEither() { }
    public UnityEither(Either<A, B> either) {
      _isRight = either.isRight; _left = either.__unsafeGetLeft; _right = either.__unsafeGetRight;
    }

    public Either<A, B> value => _isRight ? new Either<A, B>(_right) : new Either<A, B>(_left);
    // How the inspector names the left case.
    protected virtual AdvancedInspector.Description isADescription => new AdvancedInspector.Description(typeof(A).Name);
    public override string ToString() => value.ToString();
  }

  // Named by the callers' using aliases.
  public static class UnityOption { }
}
