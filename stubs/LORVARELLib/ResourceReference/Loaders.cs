// Stand-in for the maker's library (com.beltelor.LORVARELLib.ResourceReference): asset references and loaders that hand out the assets registered with the engine's Resources.
using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.ResourceReference {
  // An asset that points at another asset.
  public class ResourceReference<A> : ScriptableObject where A : UnityEngine.Object {
    [SerializeField] A _reference;
    public A reference => _reference;
  }

  public static class BuildPaths {
    // Where the build places the resources that asset loaders load.
    public static readonly PathStr GENERATED_RESOURCES_DIR = new PathStr("Assets/Generated/Resources");
  }

  public enum LoadPriority : byte { NORMAL, HIGH }

  public interface ILoader<A> {
    A loadSync();
  }

  public interface IAssetLoader<A> : ILoader<A> {
    // The first part cancels the load.
    Tpl<IDisposable, Future<A>> loadASync();
  }

  // Loads the asset at Resources/folder/name.
  public class AssetLoader<A> : IAssetLoader<A> where A : UnityEngine.Object {
    public readonly string path;

    public AssetLoader(string name, string folder = null, PathStr generatedResources = default) {
      path = string.IsNullOrEmpty(folder) ? name : $"{folder}/{name}";
    }

    public A loadSync() => Resources.Load<A>(path);
    public Tpl<IDisposable, Future<A>> loadASync() => F.t(F.emptyDisposable, Future.successful(loadSync()));
    public override string ToString() => $"AssetLoader({path})";
  }

  public static class LoaderExts {
    class Mapped<A, B> : IAssetLoader<B> {
      readonly ILoader<A> loader;
      readonly Fn<A, B> f;
      public Mapped(ILoader<A> loader, Fn<A, B> f) { this.loader = loader; this.f = f; }
      public B loadSync() => f(loader.loadSync());
      public Tpl<IDisposable, Future<B>> loadASync() => F.t(F.emptyDisposable, Future.successful(loadSync()));
    }

    public static IAssetLoader<B> map<A, B>(this IAssetLoader<A> l, Fn<A, B> f) => new Mapped<A, B>(l, f);
    public static ILoader<B> map<A, B>(this ILoader<A> l, Fn<A, B> f) => new Mapped<A, B>(l, f);
  }

  // Left while there is nothing to show: value says whether a load is under way.
  public readonly struct IsLoading {
    public readonly bool value;
    public IsLoading(bool value) { this.value = value; }
  }

  // Holds at most one item: the one its current loader gives.
  public class SingleItemLoader<A> : IDisposable {
    public readonly IRxRef<Option<ILoader<A>>> currentLoader = RxRef.a(F.none<ILoader<A>>());
    public readonly IRxRef<LoadPriority> priority = RxRef.a(LoadPriority.NORMAL);
    readonly IRxRef<Either<IsLoading, A>> _itemState = RxRef.a(F.left<IsLoading, A>(new IsLoading(false)));
    public IRxVal<Either<IsLoading, A>> itemState => _itemState;
    readonly ISubscription sub;

    public SingleItemLoader() {
      sub = currentLoader.subscribe(NoOpDisposableTracker.instance, loaderOpt => {
        if (loaderOpt.isNone) { _itemState.value = F.left<IsLoading, A>(new IsLoading(false)); return; }
        _itemState.value = F.left<IsLoading, A>(new IsLoading(true));
        _itemState.value = F.right<IsLoading, A>(loaderOpt.get.loadSync());
      });
    }

    public void Dispose() => sub.unsubscribe();
  }
}
