/*
 * Asset, created from the Build/Sound module menu, that holds a startSoundDelay value and ten
 * SoundInfo slots. The slots are private serialized fields, and callers read them only through
 * getters that wrap each one in an Option with F.opt.
 */
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Functional;

using AdvancedInspector;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Build/Sound module")]
[AdvancedInspector(true)]
public class SoundModule : ScriptableObject {
  public float startSoundDelay;
  
  /// <summary>
  /// FormerlySerializedAs lets assets saved under the unprefixed field names still load into these
  /// fields.
  /// </summary>
  [SerializeField, FormerlySerializedAs("startScreenSound")] private SoundInfo _startScreenSound;
  [SerializeField, FormerlySerializedAs("carScreenSound")] private SoundInfo _carScreenSound;
  [SerializeField, FormerlySerializedAs("levelScreenSound")] private SoundInfo _levelScreenSound;
  [SerializeField, FormerlySerializedAs("levelSelectedSound")] private SoundInfo _levelSelectedSound;
  [SerializeField, FormerlySerializedAs("boxShownSound")] private SoundInfo _boxShownSound;
  [SerializeField, FormerlySerializedAs("wonCoinsSound")] private SoundInfo _wonCoinsSound;
  [SerializeField, FormerlySerializedAs("wonCarSound")] private SoundInfo _wonCarSound;
  [SerializeField, FormerlySerializedAs("finishedAllLevels")] private SoundInfo _finishedAllLevels;
  [SerializeField, FormerlySerializedAs("watchAdToGetMoreCoins")] private SoundInfo _watchAdToGetMoreCoins;
  /// <summary>
  /// There are two FormerlySerializedAs attributes here, so data stored under either earlier name
  /// loads into this field.
  /// </summary>
  [SerializeField, FormerlySerializedAs("getBackForMoreCoinsSound"), FormerlySerializedAs("coinsCountedSound")] private SoundInfo _getBackForMoreCoinsSound;

  /// <summary>
  /// Each getter gives an Option built by F.opt instead of the raw field.
  /// </summary>
  public Option<SoundInfo> startScreenSound => F.opt(_startScreenSound);
  public Option<SoundInfo> carScreenSound => F.opt(_carScreenSound);
  public Option<SoundInfo> levelScreenSound => F.opt(_levelScreenSound);
  public Option<SoundInfo> levelSelectedSound => F.opt(_levelSelectedSound);
  public Option<SoundInfo> boxShownSound => F.opt(_boxShownSound);
  public Option<SoundInfo> wonCoinsSound => F.opt(_wonCoinsSound);
  public Option<SoundInfo> wonCarSound => F.opt(_wonCarSound);
  public Option<SoundInfo> finishedAllLevels => F.opt(_finishedAllLevels);
  public Option<SoundInfo> watchAdToGetMoreCoins => F.opt(_watchAdToGetMoreCoins);
  public Option<SoundInfo> getBackForMoreCoinsSound => F.opt(_getBackForMoreCoinsSound);
}
