/*
 * Turns two "not enough coins" modal dialogs into Future<bool> answers, and drives a buy-box popup
 * through the nested Init screen. Init takes the box price and an event stream. It shows the
 * price, forwards buy clicks as events and hides the popup until showAnimated is called. The box's
 * resting position is read once at construction. showAnimated tweens the box back to that
 * position; hideAnimated shrinks the popup, hides it and pushes a back event. isActive turns true
 * only once the show tween has finished.
 */
using System.Collections.Immutable;
using Assets.Code.Currency;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Coins {
public class BuyBoxScreen : ScreenBehaviour {

  [SerializeField]
  private BuySupriseBoxBinding buySupriseBoxBinding;

  BuyBoxScreen() {}

  public static Future<bool> notEnoughCoinsDialog(DialogFactory dialogFactory) {
    Future<bool> answerF;
    Promise<bool> promise;
    // The returned future stays pending until a dialog button's action completes the promise.
    answerF = Future<bool>.async(out promise);
    var yesButton = new ModalDialog.ButtonData(
      new ModalDialog.ButtonCommonData("Yes", ModalDialog.ButtonColor.GREEN),
      action: new ModalDialog.BA_Code(() => promise.complete(true)));
    var noButton = new ModalDialog.ButtonData(
      new ModalDialog.ButtonCommonData("No", ModalDialog.ButtonColor.ORANGE),
      action: new ModalDialog.BA_Code(() => promise.complete(false)));
    dialogFactory.createQuestion("Not enough coins.\nDo you want to buy more?", yesButton, noButton, null,
      true);
    return answerF;
  }

  public static Future<bool> notEnoughCoinsInfo(DialogFactory dialogFactory) {
    Future<bool> answerF;
    Promise<bool> promise;
    answerF = Future<bool>.async(out promise);

    var closeAction = new ModalDialog.BA_Code(() =>
    {
      promise.complete(true);
    });
    
    var closeButtonData = new ModalDialog.ButtonData(
      new ModalDialog.ButtonCommonData("Close", ModalDialog.ButtonColor.GREEN),
      action: closeAction);
    var buttons = F.thiz<ModalDialog.ButtonData, ModalDialog.ButtonData>(closeButtonData);

    // closeAction is passed both as the button action and as the dialog's close action, so either
    // path resolves the future with true.
    ModalDialog.run("Not enough coins.", buttons, dialogFactory.pool, closeAction);

    return answerF;
  }

  public class Init : DefaultScreen, IScreen, IUsableScreen {

    private readonly BuyBoxScreen backing;
    private readonly int lotteryBoxPrice;
    private readonly Vector3 stopAnimationPosition;
    private readonly IObserver<ScreenEvent> eventStream;

    public override GameObject gameObject { get { return backing.gameObject; } }

    public override ImmutableSortedSet<ScreenTag> tags { get; } = ImmutableSortedSet.Create(
      ScreenTag.Shop
    );

    public Init(BuyBoxScreen backing, int lotteryBoxPrice, IObserver<ScreenEvent> eventStream) :
    base(ScreensEnum.BuyBox) {

      this.backing = backing;
      this.lotteryBoxPrice = lotteryBoxPrice;
      this.eventStream = eventStream;

      // A buy click only pushes the shared click event onto the stream.
      buyBoxButton.onClick.subscribe(gameObject, _ => eventStream.push(ScreenEventBuyBoxClicked.instance));
      backing.buySupriseBoxBinding.boxPriceText.text = lotteryBoxPrice.ToString();
      // The popup and its delayed content start hidden until showAnimated runs.
      backing.buySupriseBoxBinding.gameObject.SetActive(false);
      backing.buySupriseBoxBinding.delayStuff.SetActive(false);

      // This designer-placed position is the end point of every show tween, so it is read here,
      // before any tween has moved the box.
      stopAnimationPosition = backing.buySupriseBoxBinding.boxGameObject.transform.localPosition;
      backing.buySupriseBoxBinding.closeButton.onClick.subscribe(gameObject, _ => hideAnimated());
    }

    public bool isActive { get { return backing.buySupriseBoxBinding.delayStuff.activeSelf;} }

    private UIClickForwarder buyBoxButton {
      get {
        return backing.buySupriseBoxBinding.buyBoxButton;
      }
    }

    /// <summary>
    /// Also enables the GameObject
    /// </summary>
    public void showAnimated(Transform startAnimationPositionParam, bool isNextBoxFree) {
      backing.buySupriseBoxBinding.gameObject.SetActive(true);
      // A free box shows "Free!" instead of the price set in the constructor.
      backing.buySupriseBoxBinding.boxPriceText.text = isNextBoxFree ? "Free!" : lotteryBoxPrice.ToString();

      backing.buySupriseBoxBinding.delayStuff.gameObject.SetActive(false);

      // From() tweens end at the transform's current values, so position and scale are reset
      // first; otherwise a box left mid-tween would settle in the wrong place.
      backing.buySupriseBoxBinding.boxGameObject.transform.localPosition = stopAnimationPosition;
      backing.buySupriseBoxBinding.boxGameObject.transform.localScale = Vector3.one;
      // Over one second the box moves from the start transform's local position to the stored
      // resting position.
      backing.buySupriseBoxBinding.boxGameObject.transform.DOLocalMove(startAnimationPositionParam.localPosition, 1f).From();
      // The box also grows from 0.11 to full scale over the same second, and only then is
      // delayStuff shown, which is what makes isActive true.
      backing.buySupriseBoxBinding.boxGameObject.transform.DOScale(Vector3.one * 0.11f, 1f).From().OnComplete(() => {
        backing.buySupriseBoxBinding.delayStuff.gameObject.SetActive(true);
      });
    }

    void hideAnimated() {
      float time = 0.25f;
      // Shrinks the whole popup to zero over 0.25 s. On completion it hides everything and puts
      // the scale back to one, so the next show is not invisible. The back event is pushed last.
      backing.buySupriseBoxBinding.transform.DOScale(Vector3.zero, time).OnComplete(() => {
        backing.buySupriseBoxBinding.gameObject.SetActive(false);
        backing.buySupriseBoxBinding.delayStuff.gameObject.SetActive(false);
        backing.buySupriseBoxBinding.transform.localScale = Vector3.one;
        eventStream.push(ScreenEventBackClicked.default_);
      });
    }
  }
}
}
