/*
 * Runs the mystery-box round: the MonoBehaviour holds the box prefab, its slots and the confirm
 * button, and forwards Unity's per-frame Update to subscribers. The nested Init clones one box per
 * slot and wires the click handlers. play() picks up to three distinct random locked skins and
 * prepares a box for each. The first box click pays, unlocks that skin and opens it, then
 * openInWave reveals the rest one at a time and finally shows the confirm button. Confirming plays
 * the box tweens backwards and then pushes the back event. The handlers share the round flags, and
 * play must run before any click, since it fills randomCars.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Lottery {
  public class LotteryScreen : ScreenBehaviour, IMB_Update {
    [SerializeField] private LotteryBoxBinding prefab;
    [SerializeField] private Transform[] targets;
    [SerializeField] private com.beltelor.LORVARELLib.Components.UIClickForwarder greatButton;

    /// <summary>
    /// Raised every frame by Update; Init adds its shine rotation here.
    /// </summary>
    event Action onUpdate;

    public void Update() {
      this.onUpdate?.Invoke();
    }

    public class Init : DefaultScreen, IScreen, IUsableScreen {
      private static readonly ScreenEventBackClicked backEvent = new ScreenEventBackClicked(
        ImmutableSortedSet.Create(ScreenTag.Lottery)
      );
      
      private readonly LotteryScreen backing;
      /// <summary>
      /// One clone per slot; boxes[i] shows randomCars[i].
      /// </summary>
      private readonly List<LotteryBoxBinding> boxes = new List<LotteryBoxBinding>();
      private readonly CoinsSettings.Lottery lotteryCfg;
      private readonly IRxVal<WorldModel> selectedWorld;
      /// <summary>
      /// Filled by play; it can hold fewer entries than boxes when few skins are locked.
      /// </summary>
      private readonly List<CarsSkinModel> randomCars = new List<CarsSkinModel>();
      private readonly CarMaterialFactory carMaterialFactory;
      private bool boxesOpened;
      private bool allBoxesOpened;
      private bool greatPressed;
      private bool backEventPushed;
      /// <summary>
      /// Lets handleBack drive the same confirm handler as a button click.
      /// </summary>
      private readonly Subject<Unit> backClickOnGreatShown = new Subject<Unit>();

      public Init(
        LotteryScreen backing, GameCoinsModel gameCoins, GameCoinsView.Init gameCoinsView,
        CoinsSettings.Lottery lotteryCfg, GameFreeBoxesModel gameFreeBoxesModel,
        IObserver<ScreenEvent> eventStream,
        IRxVal<WorldModel> selectedWorld, CarMaterialFactory carMaterialFactory
      ) : base(ScreensEnum.Lottery, null) {
        this.backing = backing;
        this.lotteryCfg = lotteryCfg;
        this.selectedWorld = selectedWorld;
        this.carMaterialFactory = carMaterialFactory;

        backing.onUpdate += onUpdate;
        for (var b = 0; b < backing.targets.Length; b++) {
          boxes.Add(backing.prefab.clone(parent: backing.targets[b]));
          var lotteryBoxBinding = boxes[b];
          // Copies b because a for-loop variable is shared by every iteration, so each closure
          // needs its own index.
          var boxIndex = b;
          lotteryBoxBinding.gameObject.uiClick().subscribe(backing.gameObject, _ => {
            if (lotteryBoxBinding.opened) return;
            // Only the first click of a round charges and unlocks. Later clicks during the wave
            // just reveal a box early.
            if (!boxesOpened) {
              // A free box is used before coins.
              if (gameFreeBoxesModel.isFreeBoxAvailable) gameFreeBoxesModel.boxes--;
              else gameCoins.coins -= lotteryCfg.boxPrice;
              randomCars[boxIndex].unlockPermanently();
              gameCoinsView.setActive(true);
              openBox(lotteryBoxBinding, randomCars[boxIndex], true);
              boxesOpened = true;
              ASync.WithDelay(1.5f, openInWave);
            }
            else {
              openBox(lotteryBoxBinding, randomCars[boxIndex]);
            }
          });
          // Buys a revealed skin for additionalCarPrice while it is still locked; otherwise asks
          // for more coins.
          lotteryBoxBinding.carButton.gameObject.uiClick().subscribe(backing.gameObject, _ => {
            if (randomCars[boxIndex].isUnlocked.value) return;
            if (gameCoins.coins >= lotteryCfg.additionalCarPrice) {
              lotteryBoxBinding.openingFlashBang.gameObject.SetActive(true);
              lotteryBoxBinding.openingFlashBang.Play();
              gameCoins.coins -= lotteryCfg.additionalCarPrice;
              randomCars[boxIndex].unlockPermanently();
            }
            else
              eventStream.push(ScreenEventNeedMoreCoins.instance);
          });
        }

        backing.greatButton.onClick.join(backClickOnGreatShown).subscribe(backing.gameObject, _ => {
          // Blocks repeated clicks or back presses while the closing animation runs.
          if (greatPressed) return;
          greatPressed = true;
          const float scaleDuration = 0.25f;
          backing.greatButton.transform.DOScale(Vector3.zero, scaleDuration).OnComplete(() => {
            backing.greatButton.gameObject.SetActive(false);
            backing.greatButton.transform.localScale = Vector3.one;

            // Seeded with 1, so the wait is at least one second: durations 0.5 and 0.8 give 1, and
            // 1.2 gives 1.2.
            var delayBackDuration = boxes.Select(box => box.boxDoTween.duration).Aggregate(1f, Mathf.Max);
            foreach (var box in boxes) {
              box.boxDoTween.DOPlayBackwards();
            }

            ASync.WithDelay(delayBackDuration, () => {
              backEventPushed = true;
              eventStream.push(backEvent);
            });
          });
        });
      }

      void onUpdate() {
        foreach (var box in boxes) {
          // Turns each shine 15 degrees per second about z.
          box.spinningShine.Rotate(new Vector3(0, 0, 1), Time.deltaTime * 15);
        }
      }

      public override bool handleBack() {
        // Before any box is opened, or once the back event is pushed, normal back handling
        // applies. During the wave, back is swallowed. After every box has opened, it acts as the
        // confirm button.
        if (backEventPushed || !boxesOpened) return base.handleBack();
        if (allBoxesOpened && !this.greatPressed) backClickOnGreatShown.push(F.unit);
        return true;
      }

      public override bool backButtonEnabled => false;

      public override GameObject gameObject => backing.gameObject;

      public void play() {
        allBoxesOpened = false;
        boxesOpened = false;
        greatPressed = false;
        backEventPushed = false;
        // boxesOpened was just cleared, so this hides the button.
        backing.greatButton.gameObject.SetActive(boxesOpened);

        var closedCars = selectedWorld.value.carsSkinModelsWithoutDefaultCars
                                      .Where(car => !car.isUnlocked.value).ToList();

        randomCars.Clear();

        // With two locked skins, two boxes are used and the third is hidden. Indexing up to
        // boxes[2] requires at least three slots.
        var numBox = Math.Min(closedCars.Count, 3);
        for (var i = 0; i < numBox; i++) {
          var car = closedCars[UnityEngine.Random.Range(0, closedCars.Count)];
          randomCars.Add(car);
          // Removing each pick keeps the chosen skins distinct.
          closedCars.Remove(car);
        }

        for (var n = 0; n < numBox; n++) {
          boxes[n].gameObject.SetActive(true);
          prepareBox(boxes[n]);
        }

        for (var n = numBox; n < 3; n++) {
          boxes[n].gameObject.SetActive(false);
        }
      }

      /// <summary>
      /// Resets a box to its closed look and restarts its intro tween.
      /// </summary>
      static void prepareBox(LotteryBoxBinding lotteryBoxBinding) {
        lotteryBoxBinding.opened = false;
        lotteryBoxBinding.openingFlash.gameObject.SetActive(false);
        lotteryBoxBinding.openingFlashBang.gameObject.SetActive(false);
        lotteryBoxBinding.carButton.showCarSprite.value = false;
        lotteryBoxBinding.carButton.gameObject.SetActive(false);
        lotteryBoxBinding.box.SetActive(true);
        lotteryBoxBinding.glitter.Play();
        lotteryBoxBinding.boxDoTween.gameObject.transform.localScale = Vector3.one;
        lotteryBoxBinding.boxDoTween.CreateTween();
        lotteryBoxBinding.boxDoTween.DORestart(false);
        // A random 0.25–2 s delay keeps the boxes from shaking in unison.
        ASync.WithDelay(UnityEngine.Random.Range(0.25f, 2f), () => {
          lotteryBoxBinding.boxShake.CreateTween();
          lotteryBoxBinding.boxShake.DORestart(false);
        });
      }

      /// <summary>
      /// Flashes immediately and swaps the box for the car button 0.25 s later. Fireworks mark only
      /// the paid box.
      /// </summary>
      void openBox(LotteryBoxBinding subLotteryBoxBinding, CarsSkinModel carToshow, bool fireworks = false) {
        subLotteryBoxBinding.opened = true;
        if (fireworks) {
          subLotteryBoxBinding.openingFlashBang.gameObject.SetActive(true);
          subLotteryBoxBinding.openingFlashBang.Play();
        }
        subLotteryBoxBinding.openingFlash.gameObject.SetActive(true);
        subLotteryBoxBinding.openingFlash.Play();
        ASync.WithDelay(0.25f, () => {
          // Skips the reveal if play reset the round in the meantime.
          if (!boxesOpened) return;
          subLotteryBoxBinding.box.SetActive(false);
          subLotteryBoxBinding.carButton.setModel(carToshow, lotteryCfg.additionalCarPrice, carMaterialFactory);
          subLotteryBoxBinding.carButton.showCarSprite.value = true;
          subLotteryBoxBinding.carButton.gameObject.SetActive(true);
          // The last reveal sets allBoxesOpened, which lets back trigger the confirm handler.
          if (!getClosedBox.isSome) allBoxesOpened = true;
        });
      }

      /// <summary>
      /// Hidden boxes do not count as closed.
      /// </summary>
      Option<LotteryBoxBinding> getClosedBox => boxes.find(
        box => !box.opened && box.gameObject.activeSelf
      );

      /// <summary>
      /// Opens the first closed box and calls itself again after 1.5 s. Once none remain, it shows
      /// the confirm button.
      /// </summary>
      void openInWave() {
        if (!boxesOpened) return;
        var closedBox = getClosedBox;
        // The loop over an Option runs at most once.
        foreach (var box in closedBox) {
          var boxIndex = boxes.IndexOf(box);
          if (boxIndex < 0 || boxIndex >= randomCars.Count) {
            Log.d.error($"LotteryScreen bad index: [{boxIndex}], {nameof(randomCars)}.Count == [{randomCars.Count}]");
            return;
          }

          openBox(box, randomCars[boxIndex]);
          ASync.WithDelay(1.5f, openInWave);
          return;
        }

        backing.greatButton.gameObject.SetActive(boxesOpened);
        backing.greatButton.transform.localScale = Vector3.one;
        // From() grows the button from zero to the scale of one set just above.
        backing.greatButton.transform.DOScale(Vector3.zero, 0.25f).From();
      }
    }
  }
}
