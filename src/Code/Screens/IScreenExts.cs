/*
 * Adds IScreen helpers: an analytics name built from the screen's base name and suffix, and a test
 * for whether the screen's type appears in a given collection.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Extensions;
using Assets.Code.Screens.enums;

namespace Assets.Code.Screens {
  public static class IScreenExts {
    public static string analyticsScreenName(this IScreen screen) =>
      screen.baseScreenName.joinOpt(screen.nameSuffix, " ");

    public static bool isScreenNameInList<C>(this IScreen screen, C list)
      where C : IEnumerable<ScreensEnum> =>
        list.Contains(screen.screenType);
  }
}
