// Stand-in for DOTween (DG.Tweening.Plugins.Options): the options a tweener's plug-in reads.
namespace DG.Tweening.Plugins.Options {
  public struct NoOptions { }

  public enum OrientType { None, ToPath, LookAhead, LookAt }

  public struct PathOptions {
    public bool isClosedPath;
    public OrientType orientType;
  }
}
