/*
 * Describes a request to show more games, raised from a given screen and optionally naming one
 * promoted game to open. The promoted game carries its grid-button settings and a future for its
 * icon texture, so a handler can act before the icon has finished loading.
 */
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens.Events {
  public class ScreenEventMoreGamesClicked : ScreenEventSimpleButtonClicked {
    public readonly IUsableScreen fromScreen;
    public readonly Option<XPromoGameData> gameToOpen;

    public ScreenEventMoreGamesClicked(IUsableScreen fromScreen, Option<XPromoGameData> gameToOpen) {
      this.fromScreen = fromScreen;
      this.gameToOpen = gameToOpen;
    }

    /// <summary>
    /// With no game named, gameToOpen is None, so handlers show the general list.
    /// </summary>
    public ScreenEventMoreGamesClicked(IUsableScreen fromScreen) : this(fromScreen, Option<XPromoGameData>.None) { }

    /// <summary>
    /// Wraps the given game in Some, so handlers can always match on the Option.
    /// </summary>
    public ScreenEventMoreGamesClicked(IUsableScreen fromScreen, XPromoGameData gameToOpen)
    : this(fromScreen, gameToOpen.some()) { }

    /// <summary>
    /// The icon is held as a future rather than a texture, so the event can be raised before the
    /// icon exists.
    /// </summary>
    public struct XPromoGameData {
      public readonly XPromoGridButtonStatefulSettings settings;
      public readonly Future<Texture2D> iconF;

      public XPromoGameData(XPromoGridButtonStatefulSettings settings, Future<Texture2D> iconF) {
        this.settings = settings;
        this.iconF = iconF;
      }
    }
  }
}
