/*
 * Exposes a persisted race counter that newRace raises by one, and passes through
 * TLPGameAnalytics' first-session flag.
 */
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Data;

namespace Code {
  public class GamePrefs {
    public int racesSinceInstallation => _racesSinceInstallation.value;
    readonly PrefVal<int> _racesSinceInstallation = PrefVal.player.integer("races-since-installation", 0, true);

    public bool firstSession => TLPGameAnalytics.firstSession;

    /// <summary>
    /// Reads the stored count and writes it back one higher, so 4 becomes 5.
    /// </summary>
    public void newRace() => _racesSinceInstallation.value += 1;
  }
}
