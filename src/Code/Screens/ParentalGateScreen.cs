/*
 * Shows a parental gate: a multiplication question above six numeric buttons, only one of which
 * holds the answer. The nested Init clones the six buttons once from a template. Each show call
 * draws a new question, relabels the buttons and waits for a single click. That click reports the
 * outcome to analytics and pushes a back event, then runs the success callback or opens a short
 * info dialog. disable disposes the tracker that holds the click subscription.
 */
using Assets.Code.Init;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
    public class ParentalGateScreen : ScreenBehaviour {
        [SerializeField] GameObject grid;
        [SerializeField] ParentalButton button;
        [SerializeField] Text questionText;

        ParentalGateScreen() {}

        public class Init : DefaultScreen, IUsableScreen {
            const int BUTTON_COUNT = 6;
            readonly ParentalGateScreen backing;
            readonly LORVARELAnalytics analytics;
            readonly LazyVal<DialogFactory> dialogFactory;
            readonly com.beltelor.LORVARELLib.Reactive.IObserver<ScreenEvent> eventStream;
            readonly List<ParentalButton> buttons = new List<ParentalButton>();
            readonly Subject<int> buttonClickIdx = new Subject<int>();
            readonly DisposableTracker disposableTracker = new DisposableTracker();
            Option<string> callSource = F.none<string>();

            public Init(ParentalGateScreen backing, LORVARELAnalytics analytics, LazyVal<DialogFactory> dialogFactory, com.beltelor.LORVARELLib.Reactive.IObserver<ScreenEvent> eventStream)
            : base(enums.ScreensEnum.ParentalGate) {
                this.backing = backing;
                this.analytics = analytics;
                this.dialogFactory = dialogFactory;
                this.eventStream = eventStream;

                for (var idx = 0; idx < BUTTON_COUNT; idx++) {
                    var b = UnityEngine.Object.Instantiate(backing.button);
                    b.transform.SetParent(backing.grid.transform, false);
                    b.gameObject.SetActive(true);
                    // The loop variable is copied so each click handler pushes its own button
                    // index.
                    var localIdx = idx;
                    b.gameObject.uiClick().subscribe(
                        b.gameObject,
                        _ => buttonClickIdx.push(localIdx)
                    );
                    buttons.Add(b);
                }

                // The template is hidden so only the clones act as answer buttons.
                backing.button.gameObject.SetActive(false);
            }

            public override GameObject gameObject { get { return backing.gameObject; } }

            public override Option<string> analyticsAdditionalData {
                // Stays empty until show stores a source; for example "shop" becomes
                // "parental-gate-source-shop".
                get { return callSource.map(s => $"parental-gate-source-{s}"); }
            }

            public Init show(Action onSuccess, string callSource) {
                this.callSource = callSource.some();
                // Range with integers excludes the upper bound, so x is 5 to 9 and the answer is
                // 25 to 45; for example x = 7 gives 35.
                var x = UnityEngine.Random.Range(5, 10);
                var y = 5;
                backing.questionText.text = $"{x} x {y} = ?";
                var ans = x * y;
                var answerIndex = UnityEngine.Random.Range(0, BUTTON_COUNT);
                for (var idx = 0; idx < BUTTON_COUNT; idx++) {
                    // Decoys are drawn from 10 to 99 and redrawn while equal to the answer, so
                    // exactly one button is correct, though decoys may repeat each other.
                    var n = idx == answerIndex ? ans : UnityEngine.Random.Range(10, 100);
                    while (idx != answerIndex && n == ans) n = UnityEngine.Random.Range(10, 100);
                    buttons[idx].label.text = Str.s(n);
                }

                // Only the first click is handled; the tracker lets disable drop the subscription
                // if the screen closes before any click.
                buttonClickIdx.subscribeForOneEvent(
                    disposableTracker,
                    idx => {
                        var success = idx == answerIndex;

                        analytics.report(new AE_ParentalGate(success));
                        // The screen is left on both outcomes, before the callback or the
                        // wrong-answer dialog runs.
                        eventStream.push(ScreenEventBackClicked.default_);

                        if (success) onSuccess();
                        else dialogFactory.strict.createShortInfo("Wrong answer", "Close");
                    }
                );

                return this;
            }

            public override void disable() {
                base.disable();
                disposableTracker.Dispose();
            }
        }
    }
}
