// The game's legal gates at start: the player agrees, then gives a year of birth.
// Both answers are kept; until they are given the game does not start.
using System;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.modules.legal_gates {
  public class ConsentGate : MonoBehaviour {
    // The pages the player agrees to (the maker's own addresses are not known here).
    public const string PRIVACY_POLICY_LINK = "https://example.com/privacy-policy", TERMS_OF_USE_LINK = "https://example.com/terms-of-use";
    [SerializeField] UIClickForwarder _agree;

    // Completes once the player agrees.
    public Future<Unit> ask() => Future<Unit>.async(p => {
      gameObject.SetActive(true);
      var dt = new DisposableTracker();
      _agree.onClick.subscribe(dt, _ => {
        dt.Dispose();
        gameObject.SetActive(false);
        p.complete(F.unit);
      });
    });
  }

  public class AgeGate : MonoBehaviour {
    [SerializeField] UIClickForwarder _older, _younger, _confirm;
    [SerializeField] Text _yearText;
    [SerializeField] int _oldestAge = 100;

    // Completes with the first day of the year of birth the player picks.
    public Future<DateTime> ask() => Future<DateTime>.async(p => {
      gameObject.SetActive(true);
      var thisYear = DateTime.Now.Year;
      var year = thisYear;
      void show() => _yearText.text = year.ToString();
      show();
      var dt = new DisposableTracker();
      _older.onClick.subscribe(dt, _ => { year = Math.Max(thisYear - _oldestAge, year - 1); show(); });
      _younger.onClick.subscribe(dt, _ => { year = Math.Min(thisYear, year + 1); show(); });
      _confirm.onClick.subscribe(dt, _ => {
        dt.Dispose();
        gameObject.SetActive(false);
        p.complete(new DateTime(year, 1, 1));
      });
    });
  }

  public static class LegalGatesInitProcess {
    static readonly PrefVal<bool> consentGiven = PrefVal.player.boolean("legal-consent-given", false);
    static readonly PrefVal<DateTime> bornOn = PrefVal.player.dateTime("legal-born-on", DateTime.MinValue);

    // Asks what has not been answered yet and completes with the date of birth.
    public static Future<DateTime> startConsentGate(ConsentGate consentGate, AgeGate ageGate, LORVARELAnalytics analytics) {
      var consent = consentGiven.value ? Future.successful(F.unit) : consentGate.ask();
      return consent.flatMap(_ => {
        consentGiven.value = true;
        if (bornOn.value != DateTime.MinValue) return Future.successful(bornOn.value);
        return ageGate.ask().map(date => {
          bornOn.value = date;
          return date;
        });
      });
    }
  }
}
