// Stand-in for the maker's library: platform services (.Platform, .GyroInput) answered as a desktop without them would, and the UniqueValue attribute (com.beltelor.ObroVia).
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Platform {
  public interface IPlatformPackageManager {
    bool hasAppInstalled(string bundleIdentifier);
    // The error, if the app couldn't be opened.
    Option<string> openApp(string bundleIdentifier);
  }

  public static class PlatformPackageManager {
    // A desktop has no other apps from the store.
    class NoPackages : IPlatformPackageManager {
      public bool hasAppInstalled(string bundleIdentifier) => false;
      public Option<string> openApp(string bundleIdentifier) => F.some($"Can't open {bundleIdentifier}: not installed");
    }

    public static readonly IPlatformPackageManager packageManager = new NoPackages();
  }

  public static class GooglePlayTracking {
    // The referrer part of a store link.
    public static string queryStringPart(string source, string campaign) =>
      $"referrer=utm_source%3D{source}%26utm_campaign%3D{campaign}";
  }
}

namespace com.beltelor.LORVARELLib.GyroInput {
  // Moves the view with the device's tilt; a desktop has no gyroscope, so it moves nothing.
  public class GyroOffset : MonoBehaviour {
    static GyroOffset _instance;
    public static GyroOffset instance {
      get {
        if (!_instance) {
          var go = new GameObject(nameof(GyroOffset));
          DontDestroyOnLoad(go);
          _instance = go.AddComponent<GyroOffset>();
        }
        return _instance;
      }
    }
  }
}

namespace com.beltelor.ObroVia {
  // Marks a serialized field whose value must differ from every other object's (within a category).
  [System.AttributeUsage(System.AttributeTargets.Field)]
  public class UniqueValueAttribute : System.Attribute {
    public readonly string category;
    public UniqueValueAttribute(string category) { this.category = category; }
  }
}
