/*
 * Shows a speech bubble the first time a body-layer collider enters this trigger. It brakes the
 * player's car, may turn off the controls, and then types the bubble's text one letter at a time.
 * The state field ties the parts together. Update reads it so a tap during typing speeds the
 * letters up, and a tap after typing closes the bubble. closePopup plays the popup animation in
 * reverse, waits for it to end, then restores controls, hides the bubble and fires onClose.
 */
using System.Collections;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.Events;
using EObject = UnityEngine.Object;
using ActType = com.beltelor.LORVARELLib.Concurrent.TimeScale;
using Coroutine = UnityEngine.Coroutine;

namespace Assets.Code.Triggers {
  [RequireComponent(typeof(Collider2D))]
  public class TextBubbleOnTrigger : MonoBehaviour, IMB_Update, IMB_Awake, IMB_OnTriggerEnter2D, IMB_OnValidate {
    [SerializeField, NotNull] private TextBubbleBinding textBubble;
    [SerializeField] private bool turnOffControlsDuringText = true;
    [SerializeField] private bool closeAfterDelay = true;
    [SerializeField] private bool closeOnClick = true;
    [SerializeField] float delayBeforeClose = 1;
    [SerializeField] float letterPopDuration = 0.1f;
    [SerializeField] float letterPopFastDuration = 0.005f;
    [SerializeField] float breakingDuration = 0.2f;
    [SerializeField] private UnityEvent onClose;
    
    /// <summary>
    /// NotStarted covers the braking delay, Ongoing and OngoingFast cover normal and sped-up
    /// typing, and Closing blocks repeated closes.
    /// </summary>
    enum State { NotStarted, Ongoing, OngoingFast, FinishedTyping, Closing }
    
    State state = State.NotStarted;

    /// <summary>
    /// This is the letter delay in use; Update can lower it while typing is under way.
    /// </summary>
    private float _letterPopDuration;
    
    bool triggered;

    /// <summary>
    /// The full text is read from the bubble when the trigger fires, because the bubble itself is
    /// cleared and then filled letter by letter.
    /// </summary>
    string message;

    /// <summary>
    /// Keeps the braking coroutine so closePopup can stop it if the bubble closes early.
    /// </summary>
    Option<Coroutine> breakCorOpt = F.none<Coroutine>();
    static Option<PlayScreen.Init.LevelInit> playScreenOpt => PlayScreen.instance;
    
    public void Awake() {
      textBubble.gameObject.SetActive(false);
    }

    IEnumerator typeText(System.Action onTypingFinished) {
      var popDuration = _letterPopDuration;
      var waitForSeconds = new WaitForSeconds(popDuration);
      var message = this.message;
      for (var i = 0; i < message.Length; i++) {
        var letter = message[i];
        textBubble.text.text += letter;
        // The delay is checked again on every letter so a speed-up takes effect on the next wait;
        // the WaitForSeconds object is rebuilt only when that delay changes.
        if (popDuration != _letterPopDuration) {
          popDuration = _letterPopDuration;
          waitForSeconds = new WaitForSeconds(popDuration);
        }
        yield return waitForSeconds;
      }
      state = State.FinishedTyping;
      // Without closeAfterDelay the bubble stays open until a tap calls closePopup through Update.
      if (closeAfterDelay) ASync.WithDelay(delayBeforeClose, onTypingFinished, this, ActType.Unity);
    }

    public void closePopup() {
      // Makes closing happen once even when both the timed close and a tap call this method.
      if (state == State.Closing) return;
      
      state = State.Closing;
      
      foreach (var cor in breakCorOpt) StopCoroutine(cor);
      breakCorOpt = F.none<Coroutine>();
      
      textBubble.popupAnim.DOPlayBackwards();
      // Controls are restored and the bubble is hidden only after the reverse animation has had
      // time to finish.
      ASync.WithDelay(textBubble.popupAnim.duration, () => {
        if (turnOffControlsDuringText) {
          foreach (var init in playScreenOpt) init.setControlsActive(true, true, true);
        }
        textBubble.gameObject.SetActive(false);
        onClose.Invoke();
      }, this, ActType.Unity);
    }

    public void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      // The triggered flag keeps the bubble to one showing for each object.
      if (triggered) return;
      
      if (collision.gameObject.layer == (int) unity_setting_handles.Layers.Body) {
        state = State.NotStarted;
        // The text shown in the editor becomes the message to type.
        message = textBubble.text.text;
        textBubble.text.text = "";
        _letterPopDuration = letterPopDuration;
        textBubble.gameObject.SetActive(true);
        textBubble.popupAnim.DOPlay();
        foreach (var car in PlayScreen.carInstance) {
          // The flag is set only if a car instance exists, so braking and typing also start only
          // in that case.
          triggered = true;
          if (turnOffControlsDuringText) {
            foreach (var init in playScreenOpt) init.setControlsActive(false, false, false);
          }
          breakCorOpt = F.some(StartCoroutine(RigidBody2DUtils.breakRoutineV2(car.body, breakingDuration)));
          // Typing starts after the same duration the braking routine is given.
          ASync.WithDelay(breakingDuration, () => {
            state = State.Ongoing;
            StartCoroutine(typeText(closePopup));
          }, this, ActType.Unity);
        }
      }
    }

    public void Update() {
      if (!textBubble.gameObject.activeSelf) return;
      
      if (com.beltelor.LORVARELLib.InputUtils.Pointer.isDown) {
        // Taps during braking (NotStarted) or after a speed-up are ignored, and the fast delay is
        // applied only once.
        if (state == State.Ongoing) {
          state = State.OngoingFast;
          _letterPopDuration = letterPopFastDuration;
        } else if (state == State.FinishedTyping) {
          if (closeOnClick) closePopup();
        }
      }
    }

    public void OnValidate() {
      var collider = GetComponent<Collider2D>();
      // Keeps the required collider working as a trigger, so OnTriggerEnter2D gets called instead
      // of a physical collision.
      if (!collider.isTrigger) {
        collider.isTrigger = true;
        Log.d.info($"Turning collider of {name} into trigger, as it is required by {nameof(TextBubbleOnTrigger)} script!");
      }
    }
  }
}
