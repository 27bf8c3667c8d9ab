/*
 * Runs a memory card game on a screen that lives in a loaded scene. Init.create passes the cars
 * and the card pair count to MiniGamesScreen.validate. If that succeeds, the constructor shuffles
 * the card positions, gives each card pair a randomly ordered car, spawns that car into both cards
 * and subscribes every card's click. A click goes through subscribeClick. The first open card is
 * stored in cardInMemory, and the second is compared with it and sent to onFlipSuccess or
 * onFlipFailure. Those two handlers share unflippedCardPairs and cardInMemory, and an empty list
 * fires allMatchedCorrectly.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using Assets.modules.code_events.Events;
using UnityEngine;
using AdvancedInspector;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Components;
using JetBrains.Annotations;

namespace Assets.Code.MiniGames {
    public sealed class MemoryScreenBinding : Screens.ScreenBehaviour {
        public class Init : Screens.DefaultScreen {
            private readonly MemoryScreenBinding backing;

            public override Option<Screens.IScreenAssociatedScene> associatedScene { get; }
            public override bool useBackground => false;

            private Init(
                [NotNull] NonEmpty<ImmutableList<CarBinding>> cars,
                MemoryScreenBinding backing,
                [NotNull] IObserver<ScreenEvent> eventStream,
                [NotNull] RuntimeSceneRefWithComponent<MemoryScreenBinding> sceneRef,
                [NotNull] LoadingCoverBinding.Init loading,
                [NotNull] CarMaterialFactory carMaterialFactory) 
            : base(ScreensEnum.MiniGameMemory) {
                this.backing = backing;
                associatedScene = F.some<Screens.IScreenAssociatedScene>(new Screens.ScreenAssociatedScene(sceneRef));
            
                // subscribe header
                backing.quitButton.onClick.subscribe(backing.gameObject, _ => eventStream.push(Screens.Events.ScreenEventBackClicked.default_));
                // Replay shows the loading cover, leaves this screen, and reloads the same scene.
                // When loading completes, it pushes a fresh Init built on the new binding with the
                // same cars and dependencies.
                backing.replayButton.onClick.subscribe(backing.gameObject, _ => {
                    loading.startedLoading(false);
                    eventStream.push(Screens.Events.ScreenEventBackClicked.default_);
                    var loadingResult = sceneRef.load();
                    loadingResult.onComplete(binding => {
                        eventStream.push(new ScreenEventChangeToScreen(new Init(cars, binding, eventStream, sceneRef, loading, carMaterialFactory)));
                        loading.finishedLoading();
                    });
                });

                gameObject = backing.gameObject;
                // One Rng is passed by ref through shuffleCards and the car ordering, so both
                // random draws continue a single sequence.
                var rng = Rng.now;
                var cardPairsOrdered =
                    backing._parts.ToImmutableList().toNonEmpty().get;
                // Only the cards' transform positions move; cardPairsOrdered keeps its list order
                // for the zip below.
                shuffleCards(cardPairsOrdered, ref rng);
                // Giving each car a random sort key yields a random order of cars, so the car a
                // pair shows is independent of its place in _parts.
                unflippedCardPairs = cars.a
                    .OrderBySafe(_ => rng.nextInt(ref rng))
                    .zip(cardPairsOrdered.a)
                    .Select(tpl => new MemoryCardPairWithCar(tpl._2, tpl._1.sprites))
                .ToList();
                
                // Car visuals are spawned into every card before any click handler exists.
                foreach (var memoryCardPairWithCar in unflippedCardPairs) memoryCardPairWithCar.instantiate(carMaterialFactory);
                foreach (var cardPair in unflippedCardPairs) {
                    subscribeClick(cardPair.memoryCardPair.firstPart, cardPair);
                    subscribeClick(cardPair.memoryCardPair.secondPart, cardPair);
                }
            }

            /// <summary>
            /// Returns the validation error as Left if there is one; otherwise the constructor runs
            /// and its Init is returned as Right.
            /// </summary>
            public static Either<ErrorMsg, Init> create(
                [NotNull] NonEmpty<ImmutableList<CarBinding>> cars,
                MemoryScreenBinding backing,
                [NotNull] IObserver<ScreenEvent> eventStream,
                [NotNull] RuntimeSceneRefWithComponent<MemoryScreenBinding> sceneRef,
                [NotNull] LoadingCoverBinding.Init loading,
                [NotNull] CarMaterialFactory carMaterialFactory
            ) =>
                MiniGamesScreen.validate(MiniGamesScreen.MiniGameType.Memory, cars, backing._parts.Length)
                    .toLeft(() => new Init(cars, backing, eventStream, sceneRef, loading, carMaterialFactory));

            #region Card game logic
    
            /// <summary>
            /// Holds the first card opened in the current attempt, or None while no card is waiting
            /// for a partner.
            /// </summary>
            private Option<ClickedMemoryCard> cardInMemory = Option<ClickedMemoryCard>.None;

            private static void shuffleCards(
                NonEmpty<ImmutableList<MemoryCardPair>> pairs,
                ref Rng rng
            ) {
                // A ref parameter can't be captured by a lambda, so the generator is copied into r
                // and written back at the end so the caller's rng advances.
                var r = rng;
                // Gathers both positions of every pair and shuffles them; with 3 pairs, 6
                // positions are dealt so that pair i takes slots 2i and 2i+1.
                var positions = pairs.a
                    .SelectMany(pair => new [] {
                        pair.firstPart.toggleable.transform.position,
                        pair.secondPart.toggleable.transform.position
                    }).OrderBySafe(_ => r.nextInt(ref r)).ToArray();
                for(var i = 0; i < pairs.a.Count; i++) {
                    var pair = pairs.a[i];
                    pair.firstPart.toggleable.transform.position = positions[i * 2];
                    pair.secondPart.toggleable.transform.position = positions[i * 2 + 1];
                }
                rng = r;
            }

            private void subscribeClick(
                MemoryCard card, MemoryCardPairWithCar clickedCardPair
            ) {
                var toggleable = card.toggleable;
                toggleable.click.subscribe(backing.gameObject, _ => {
                    // Only cards in state A react, so a card that is already open or matched
                    // cannot be counted a second time.
                    if (toggleable.state != TwoStateToggleable.State.A) return;
                
                    toggleable.playForward();
                    backing.onAnyCardOpened.invoke();
                    var clickedCard = new ClickedMemoryCard(card, clickedCardPair.carPrefab);
                    // With no card stored, this card becomes the stored one; otherwise it is
                    // compared with the stored card.
                    cardInMemory.voidFold(() => cardInMemory = clickedCard.some(), prevClicked => {
                        if (clickedCard.matches(prevClicked)) onFlipSuccess(clickedCardPair);
                        else onFlipFailure(card, prevClicked);
                    });
                });
            }

            private void onFlipSuccess(
                MemoryCardPairWithCar flippedCardPair
            ) {
                // Removal relies on struct field equality, so the entry built in the constructor
                // for this pair is the one removed.
                unflippedCardPairs.Remove(flippedCardPair);
                backing.onAnyCardMatched.invoke();
                flippedCardPair.memoryCardPair.firstPart.onMatch();
                flippedCardPair.memoryCardPair.secondPart.onMatch();
                // The list only becomes empty after every pair has been matched, so this event
                // fires once per game.
                if (unflippedCardPairs.isEmpty()) backing.allMatchedCorrectly.invoke();
                cardInMemory = Option<ClickedMemoryCard>.None;
            }

            /// <summary>
            /// The parameter shadows the field of the same name, which is why the field is reached
            /// through this at the end.
            /// </summary>
            private void onFlipFailure(
                MemoryCard flippedCard, 
                // last card in memory
                ClickedMemoryCard cardInMemory
            ) {
                backing.onAnyCardMismatched.invoke();
                flippedCard.onMismatch();
                cardInMemory.card.onMismatch();

                // Both cards stay open until each has finished its opening animation, and only
                // then are both rolled back together.
                onToggleableEndState(flippedCard.toggleable)
                    .flatMap(_ => onToggleableEndState(cardInMemory.card.toggleable))
                    .onComplete(_ => {
                        flippedCard.toggleable.rollBack();
                        cardInMemory.card.toggleable.rollBack();
                    });
                // Memory is cleared at once, so the next click starts a new attempt while the
                // rollback is still pending.
                this.cardInMemory = this.cardInMemory.none;
            }

            #endregion
        
            public override GameObject gameObject { get; }
            
            /// <summary>
            /// Completes immediately if the toggleable is already in state B; otherwise it waits
            /// for the toggleable's current transition.
            /// </summary>
            private static Future<Unit> onToggleableEndState(TwoStateToggleable toggleable) => 
                toggleable.state == TwoStateToggleable.State.B ? 
                    Future.successful(F.unit)
                    : toggleable.current.toFuture();

            /// <summary>
            /// Pairs that have not been matched yet; onFlipSuccess shrinks this list.
            /// </summary>
            private readonly List<MemoryCardPairWithCar> unflippedCardPairs;
        }
        
        /// <summary>
        /// Card pairs laid out in the scene; their count goes to validation, and their positions
        /// are shuffled on every start.
        /// </summary>
        [SerializeField, NotNull, com.beltelor.LORVARELLib.validations.NonEmpty] private MemoryCardPair[] _parts;
        [SerializeField, NotNull] private UIClickForwarder replayButton;
        [SerializeField, NotNull] private UIClickForwarder quitButton;

        #region Listeners to other cards interactions

        /// <summary>
        /// Inspector-configured events invoked for every opened card, every match and every
        /// mismatch.
        /// </summary>
        [SerializeField, NotNull, AdvancedInspector.CreateDerived] 
        private CodeEvent[] onAnyCardOpened = CodeEvent.empty;
        [SerializeField, NotNull, AdvancedInspector.CreateDerived]
        private CodeEvent[] onAnyCardMatched = CodeEvent.empty;
        [SerializeField, NotNull, AdvancedInspector.CreateDerived]
        private CodeEvent[] onAnyCardMismatched = CodeEvent.empty;
        
        #endregion

        #region Listeners to flipper computations

        /// <summary>
        /// Invoked from onFlipSuccess when the last unmatched pair is removed.
        /// </summary>
        [SerializeField, NotNull, AdvancedInspector.CreateDerived, AdvancedInspector.Help(AdvancedInspector.HelpType.Info, "Emitted when all the memory cards are filled correctly.")]
        private CodeEvent[] allMatchedCorrectly = CodeEvent.empty;

        #endregion

        /// <summary>
        /// Snapshot of an opened card together with the car it shows, used to compare two openings.
        /// </summary>
        private struct ClickedMemoryCard {
            public readonly MemoryCard card;
            private readonly CarSprites car;

            public ClickedMemoryCard(MemoryCard card, CarSprites car) {
                this.card = card;
                this.car = car;
            }

            /// <summary>
            /// Two cards match when they show the same car but are different toggleables; opening
            /// both cards of one pair gives the same car and different toggleables, so the result
            /// is true.
            /// </summary>
            public bool matches(ClickedMemoryCard other)
                => car == other.car &&
                   card.toggleable != other.card.toggleable;
        }

        /// <summary>
        /// Links one card pair to the car sprite prefab that both of its cards display.
        /// </summary>
        private struct MemoryCardPairWithCar {
            public readonly MemoryCardPair memoryCardPair;
            public readonly CarSprites carPrefab;

            public MemoryCardPairWithCar(MemoryCardPair memoryCardPair, CarSprites carPrefab) {
                this.memoryCardPair = memoryCardPair;
                this.carPrefab = carPrefab;
            }

            public void instantiate(CarMaterialFactory carMaterialFactory) {
                instantiateAt(memoryCardPair.firstPart.spawnCarInto, carMaterialFactory);
                instantiateAt(memoryCardPair.secondPart.spawnCarInto, carMaterialFactory);
            }

            private void instantiateAt(
                Transform t,
                CarMaterialFactory carMaterialFactory
            ) {
                // Instantiating with instantiateInWorldSpace false places the car relative to the
                // card's spawn transform.
                var car = Instantiate(carPrefab, t, false);
                car.applyIconOffsetAndScale();
                car.spawnCarParts(new CarSprites.LoaderArgs(
                    car.defaultCarParts(), 
                    F.none<UnityLayer>(),
                    carMaterialFactory
                ));
            }
        }
    }
    
    /// <summary>
    /// Serializable scene reference typed to MemoryScreenBinding; the replay button reloads the
    /// scene through it.
    /// </summary>
    [System.Serializable]
    public class MemoryGameSceneRef : RuntimeSceneRefWithComponent<MemoryScreenBinding> {}
}
