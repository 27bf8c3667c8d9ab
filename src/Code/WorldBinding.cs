// The game's world prefab: its levels, cars, screens, look, sounds, camera settings and prices.
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code {
  /// <summary>
  /// Holds one world's inspector settings, read through the properties below. Several properties
  /// wrap fields in Option so that callers must handle a missing value.
  /// </summary>
  public class WorldBinding : MonoBehaviour {
    public enum AchievementType { TIME, STAR, BACKFLIPS, FRONTFLIPS }
    public enum CameraSpeedZoomMode { XY, OnlyX }

    // A level's extra goal: finish within value seconds, pick the star, or do value flips.
    [Serializable] public class Achievment {
      public AchievementType type;
      public int value;

      /// <summary>
      /// TIME and both flip types put value into the text, and STAR ignores it. For example, TIME
      /// with value 30 gives "Finish in 30 seconds". The default branch serves FRONTFLIPS, the only
      /// member left.
      /// </summary>
      public string description() {
        switch (type) {
          case AchievementType.TIME: return $"Finish in {value} seconds";
          case AchievementType.STAR: return "Collect the star";
          case AchievementType.BACKFLIPS: return $"Do {value} backflips";
          default: return $"Do {value} frontflips";
        }
      }
    }

    /// <summary>
    /// Every level has exactly two achievement slots, and both are created up front so they are
    /// never null.
    /// </summary>
    [Serializable] public class LevelAchievments { public Achievment achievement1 = new Achievment(), achievement2 = new Achievment(); }
    /// <summary>
    /// hp is unsigned and defaults to 1. It takes effect only when _hasPlayerStartingHp is set.
    /// </summary>
    [Serializable] public class PlayerHp { public uint hp = 1; }
    [Serializable] public class BackgroundColors { public Color blackBackgroundColor = Color.black, whiteBackgroundColor = Color.white; }
    /// <summary>
    /// This is a named UnityOption subclass for the colours, and backgroundColors returns it as the
    /// generic UnityOption&lt;BackgroundColors&gt;.
    /// </summary>
    [Serializable] public class UnityOptionBackgroundColors : UnityOption<BackgroundColors> { }
    [Serializable] public class CustomizationBackgroundData {
      public UnityOptionGameObject customizationScreenBackgroundPrefab = new UnityOptionGameObject();
      public bool showCustomizationShadow = true;
    }
    [Serializable] public class UnityOptionCustomizationBackgroundData : UnityOption<CustomizationBackgroundData> { }

    // One block of a level made of blocks: a scene placed after the previous one, moved by offset.
    [Serializable] public class LevelBlock { public string scenePath; public Vector2 offset; }

    // A level is either its own scene or a row of blocks.
    [Serializable] public class LevelData {
      public string sceneName;
      /// <summary>
      /// Defaults to an empty array rather than null.
      /// </summary>
      public LevelBlock[] blocks = new LevelBlock[0];
      public bool supportsEnemyBikers;
      public LevelAchievments achievements = new LevelAchievments();
    }

    [SerializeField] string _title = "World", _prefix = "w";
    [SerializeField] CarBinding[] _cars = new CarBinding[0];
    /// <summary>
    /// Returned unchanged by unlockedCarCount and defaults to one.
    /// </summary>
    [SerializeField] int _unlockedCarCount = 1;
    [SerializeField] LevelData[] _levels = new LevelData[0];
    [SerializeField] string _worldDataScenePath;
    [SerializeField] PermanentIAP _iapData = new PermanentIAP();
    [SerializeField] NotificationTexts _notificationTexts;
    [SerializeField] CarSelectScreenBase _carSelectScreenPrefab;
    [SerializeField] LevelSelectScreen _levelSelectScreenPrefab;
    [SerializeField] LevelFinishedScreenBase _finishScreenPrefab;
    [SerializeField] Screens.PlayUI.PlayUI _playUIPrefab;
    [SerializeField] BaseCar _carPhysics;
    /// <summary>
    /// The flag and the value together stand for an optional starting hp, which playerStartingHp
    /// turns into an Option.
    /// </summary>
    [SerializeField] bool _hasPlayerStartingHp;
    [SerializeField] PlayerHp _playerStartingHp = new PlayerHp();
    [SerializeField] float _gravity = -9.81f;
    [SerializeField] UnityEither<Sprite, GameObject> _backgroundEither = new UnityEither<Sprite, GameObject>();
    [SerializeField] Color _backgroundImageColorInMenu = Color.white;
    [SerializeField] UnityOptionBackgroundColors _backgroundColors = new UnityOptionBackgroundColors();
    [SerializeField] Ferr2DT_TerrainMaterial _menuGroundTerrain;
    [SerializeField] AudioMixerGroup _backgroundAudioGroup;
    [SerializeField] AudioMixerSnapshot _defaultAMSnapshot;
    [SerializeField] Cars.assets.SickCarAudioData _sickCarAudioData;
    [SerializeField] UnityOption<AudioClip> _backgroundMusic = new UnityOption<AudioClip>();
    [SerializeField] UnityOptionCustomizationBackgroundData _customizationBackgroundData = new UnityOptionCustomizationBackgroundData();
    /// <summary>
    /// The menu camera starts at (0, 0, -10) and the offset starts at zero.
    /// </summary>
    [SerializeField] Vector3 _menuCameraPosition = new Vector3(0, 0, -10), _cameraOffset;
    [SerializeField] Sprite _playIcon, _levelButtonImage, _lockIcon, _lockIconLevelSelect;
    [SerializeField] GraphicStyle _levelNumberStyle;
    [SerializeField] UnityOptionGraphicStyle _tricksGraphicStyleOpt;
    /// <summary>
    /// By default the far clip is 1000, the initial zoom is -10, and the speed-zoom and the two
    /// change speeds are 0.1.
    /// </summary>
    [SerializeField] float _cameraFarClip = 1000, _carZ, _initialCameraZoom = -10, _cameraSpeedZoom = 0.1f,
      _cameraMoveChangeSpeed = 0.1f, _cameraZoomChangeSpeed = 0.1f;
    [SerializeField] CameraSpeedZoomMode _cameraSpeedZoomMode;
    [SerializeField] bool _enableCameraShake = true;

    public string title => _title;
    public string prefix => _prefix;
    /// <summary>
    /// Copies _cars into a new immutable list on every read, then takes the value out of toNonEmpty
    /// with get, so it relies on the array holding at least one car.
    /// </summary>
    public NonEmpty<ImmutableList<CarBinding>> cars => _cars.ToImmutableList().toNonEmpty().get;
    public int unlockedCarCount => _unlockedCarCount;
    public int numberOfLevels => _levels.Length;
    /// <summary>
    /// Indexes _levels with id.value directly, with no range check, so valid ids run from 0 to
    /// numberOfLevels - 1.
    /// </summary>
    public LevelData level(LevelId id) => _levels[id.value];
    public string worldDataScenePath => _worldDataScenePath;
    public PermanentIAP iapData => _iapData;
    public NotificationTexts notificationTexts => _notificationTexts;
    public CarSelectScreenBase carSelectScreenPrefab => _carSelectScreenPrefab;
    public LevelSelectScreen levelSelectScreenPrefab => _levelSelectScreenPrefab;
    public LevelFinishedScreenBase finishScreenPrefab => _finishScreenPrefab;
    public Screens.PlayUI.PlayUI playUIPrefab => _playUIPrefab;
    public BaseCar carPhysics => _carPhysics;
    /// <summary>
    /// Returns None whenever the flag is off, even if an hp value has been entered, and otherwise
    /// returns the same PlayerHp instance.
    /// </summary>
    public Option<PlayerHp> playerStartingHp => _hasPlayerStartingHp ? F.some(_playerStartingHp) : Option<PlayerHp>.None;
    public float gravity => _gravity;
    public UnityEither<Sprite, GameObject> backgroundEither => _backgroundEither;
    public Color backgroundImageColorInMenu => _backgroundImageColorInMenu;
    public UnityOption<BackgroundColors> backgroundColors => _backgroundColors;
    public Ferr2DT_TerrainMaterial menuGroundTerrain => _menuGroundTerrain;
    /// <summary>
    /// F.opt wraps a reference that may be unassigned, so callers get an Option instead of the raw
    /// field. The same holds for the other F.opt properties here.
    /// </summary>
    public Option<AudioMixerGroup> backgroundAudioGroup => F.opt(_backgroundAudioGroup);
    public Option<AudioMixerSnapshot> defaultAMSnapshot => F.opt(_defaultAMSnapshot);
    // How a car sounds while it is sick (its material changed); worlds without it have no sick cars.
    public Option<Cars.assets.SickCarAudioData> sickCarAudioData => F.opt(_sickCarAudioData);
    public UnityOption<AudioClip> backgroundMusic => _backgroundMusic;
    public UnityOption<CustomizationBackgroundData> customizationBackgroundData => _customizationBackgroundData;
    public Vector3 menuCameraPosition => _menuCameraPosition;
    public Vector3 cameraOffset => _cameraOffset;
    public Sprite playIcon => _playIcon;
    public Sprite levelButtonImage => _levelButtonImage;
    public Sprite lockIcon => _lockIcon;
    /// <summary>
    /// Only the level-select lock icon is optional, and lockIcon is returned as it is.
    /// </summary>
    public Option<Sprite> optionalLockIconLevelSelect => F.opt(_lockIconLevelSelect);
    public GraphicStyle levelNumberStyle => _levelNumberStyle;
    public UnityOptionGraphicStyle tricksGraphicStyleOpt => _tricksGraphicStyleOpt;
    public float cameraFarClip => _cameraFarClip;
    public float carZ => _carZ;
    public float initialCameraZoom => _initialCameraZoom;
    public float cameraSpeedZoom => _cameraSpeedZoom;
    public float cameraMoveChangeSpeed => _cameraMoveChangeSpeed;
    public float cameraZoomChangeSpeed => _cameraZoomChangeSpeed;
    public CameraSpeedZoomMode cameraSpeedZoomMode => _cameraSpeedZoomMode;
    public bool enableCameraShake => _enableCameraShake;

    /// <summary>
    /// Goes through level, so the same index rules apply.
    /// </summary>
    public LevelAchievments getAchievements(LevelId id) => level(id).achievements;

    // What the world's prefab runs each time one of its levels has loaded.
    public IOnLevelLoad[] onLoadCallbacks => GetComponentsInChildren<IOnLevelLoad>(true);
  }
}
