/*
 * Binds a toggle to the user's data-collection consent setting through the nested Init. Init shows
 * the stored value at once and then handles clicks. Opting in applies immediately. Opting out
 * first asks for confirmation, then applies the change and shows a notice asking for a restart.
 */
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  public class DataCollectionToggle : ToggleBinding {
    DataCollectionToggle() {}

    public class Init {
      readonly DataCollectionToggle backing;

      static IRxRef<bool> setting { get { return Settings.userAllowsDataCollection; } }

      public Init(DataCollectionToggle backing, LazyVal<DialogFactory> dialogFactory) {
        this.backing = backing;
        // The toggle shows the value read at construction. After that it changes only through
        // clicks handled here, because Init does not subscribe to the setting.
        backing.setEnabled(setting.value);
        backing.uiClick.subscribe(backing.gameObject, _ => {
          // Opting out needs a "yes" on the question dialog. Answering "no" leaves both the
          // setting and the toggle unchanged.
          if (setting.value) {
            // dialogFactory is only evaluated here, on a click, through strict.
            var f = dialogFactory.strict.createQuestion(
              "Are you sure you want to opt-out of data collection?\n\n" + 
              "You will get less relevant advertisments which may affect your experience.", "Yes", "No"
            );
            f.onComplete(yes => {
              if (yes) {
                setEnabled(false);
                dialogFactory.strict.createShortInfo(
                  "Opt-out successful.\n\nPlease restart the game for it to fully take effect.", "Close",
                  ModalDialog.ButtonColor.ORANGE, FloatingWindow.DEFAULT_SIZE.withY(400)
                );
              }
            });
          }
          else setEnabled(true);
        });
      }

      /// <summary>
      /// Writes the setting, logs the change when debug logging is on, then updates the visuals, so
      /// the stored value and the toggle agree.
      /// </summary>
      void setEnabled(bool enabled) {
        setting.value = enabled;
        if (Log.d.isDebug())
          Log.d.debug(string.Format("{0} clicked, enabled = {1}", nameof(DataCollectionToggle), enabled), backing);
        backing.setEnabled(enabled);
      }
    }
  }
}
