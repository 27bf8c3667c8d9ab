// The game's generated build defines: a release build, with no debug, pro or unlock switch on.
public static class Defines {
  public const bool PRO = false, ALL_CONTENT_UNLOCKED = false, ALL_WORLDS_UNLOCKED = false;
}
