// Stand-in for the game's content (its prefabs and data assets) in its plainest form: the data of the
// flavor the build chose, with one world of a few levels and a car.
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.GameType;
using UnityEngine;

namespace Player {
  public static class Content {
    public const int levels = 3;

    public static DataForGameType gameData() {
      var type =
        FKRsGeneratedBuildInfo.flavor == GameFlavor.Pony ? typeof(DataForGameTypePony) :
        FKRsGeneratedBuildInfo.flavor == GameFlavor.Advanced ? typeof(DataForGameTypeAdvanced) :
        typeof(DataForGameTypeFKR);
      var data = (DataForGameType) Placeholders.prefab(type, "GameData");
      data.worlds = new[] { world("World 1") };
      return data;
    }

    static WorldBinding world(string title) {
      var world = Placeholders.prefab<WorldBinding>(title);
      Scenes.set(world, "_title", title);
      var levelData = new WorldBinding.LevelData[levels];
      for (var i = 0; i < levels; i++) levelData[i] = new WorldBinding.LevelData { sceneName = $"{title} level {i + 1}" };
      Scenes.set(world, "_levels", levelData);
      Scenes.set(world, "_cars", new[] { Placeholders.asset<CarBinding>() });
      return world;
    }
  }
}
