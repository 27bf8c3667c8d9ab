/*
 * Wires the About screen's buttons to a screen event stream, and shows the data collection toggle
 * only when the legal check allows it. The nested Init takes the serialized component holder and
 * subscribes each button click to push an event: an open-URL event tagged with the screen name, or
 * a back event. It also exposes the holder's game object as the screen's own.
 */
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.modules.legal_gates;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  public class AboutScreen : ScreenBehaviour {
    #region components

    [SerializeField, NotNull] private UIClickForwarder close;
    [SerializeField, NotNull] private UIClickForwarder termsOfService;
    [SerializeField, NotNull] private UIClickForwarder privacyPolicy;
    [SerializeField, NotNull] private DataCollectionToggle dataCollection;

    #endregion

    /// <summary>
    /// The private constructor stops other classes from creating this with new.
    /// </summary>
    private AboutScreen() { }

    // ReSharper disable once ClassTooWideVisibility
    public class Init : DefaultScreen {
      private readonly AboutScreen backing;

      public Init(
        AboutScreen backing, IObserver<ScreenEvent> eventStream, DataCollectionAllowedByLaw dataCollectionAllowedByLaw,
        LazyVal<DialogFactory> dialogFactory
      ) : base(ScreensEnum.About) {
        this.backing = backing;

        // Both link buttons push the same event type and differ only in the ConsentGate URL
        // constant.
        backing.privacyPolicy.onClick.subscribe(backing.gameObject, _ =>
          eventStream.push(new ScreenEventOpenUrl(ConsentGate.PRIVACY_POLICY_LINK, baseScreenName)));
        backing.termsOfService.onClick.subscribe(backing.gameObject, _ =>
          eventStream.push(new ScreenEventOpenUrl(ConsentGate.TERMS_OF_USE_LINK, baseScreenName)));
        backing.close.onClick.subscribe(backing.gameObject, _ =>
          eventStream.push(ScreenEventBackClicked.default_));

        // When canMonetize13Plus is false, the toggle is deactivated and no
        // DataCollectionToggle.Init is created, so dialogFactory is not passed on.
        var dataCollectionAllowed = dataCollectionAllowedByLaw.canMonetize13Plus;
        backing.dataCollection.gameObject.SetActive(dataCollectionAllowed);
        if (dataCollectionAllowed) {
          new DataCollectionToggle.Init(backing.dataCollection, dialogFactory)
            .forSideEffects();
        }
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
