// Stand-in for the game's content (its prefabs and data assets) in its plainest form: the data of the
// flavor the build chose, with two worlds of a few levels and a car.
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Daily;
using Assets.Code.Cars.Customizable;
using Assets.Code.GameType;
using UnityEngine;

namespace Player {
  public static class Content {
    public const int levels = 3;
    public static readonly string[] worlds = { "World 1" };

    public static string levelScene(string world, int level) => $"{world} level {level}";

    public static DataForGameType gameData() {
      var type =
        FKRsGeneratedBuildInfo.flavor == GameFlavor.Pony ? typeof(DataForGameTypePony) :
        FKRsGeneratedBuildInfo.flavor == GameFlavor.Advanced ? typeof(DataForGameTypeAdvanced) :
        typeof(DataForGameTypeFKR);
      var data = (DataForGameType) Placeholders.prefab(type, "GameData");
      data.worlds = worlds.Select(world).ToArray();
      menus(data);
      return data;
    }

    // What the menus need: a second world, locked, with its own saved progress; the daily rewards screen; the dialog is a UI object.
    static void menus(DataForGameType data) {
      var second = world("World 2");
      Scenes.set(second, "_prefix", "w2");
      data.worlds = data.worlds.Append(second).ToArray();
      if (data is DataForGameTypeFKR fkr) dailyRewards(fkr.currencyModule.dailyRewards);
      data.gamePrefabs.dialogPrefab.gameObject.AddComponent<RectTransform>();
    }

    // The daily rewards screen, saved hidden; its day card shows one tier of coins and one of boxes.
    static void dailyRewards(DailyRewards rewards) {
      rewards.gameObject.SetActive(false);
      var day = (DailyRewardBinding) typeof(DailyRewards).GetField("bindings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rewards);
      foreach (var tiers in new[] { day.coinRewardTiers, day.boxesRewardTiers }) {
        var tier = Host.prefab("tier");
        tier.transform.SetParent(day.transform, false);
        tier.SetActive(false);
        tiers.Add(tier);
      }
    }

    static WorldBinding world(string title) {
      var world = Placeholders.prefab<WorldBinding>(title);
      Scenes.set(world, "_title", title);
      var levelData = new WorldBinding.LevelData[levels];
      for (var i = 0; i < levels; i++) {
        levelData[i] = new WorldBinding.LevelData { sceneName = levelScene(title, i + 1) };
        Host.registerScene(levelData[i].sceneName, Scenes.buildLevel);
      }
      Scenes.set(world, "_levels", levelData);
      Scenes.set(world, "_cars", new[] { car() });
      Scenes.set(world, "_carPhysics", Cars.car());
      Scenes.set(world, "_playUIPrefab", Placeholders.prefab<Assets.Code.Screens.PlayUI.StandardPlayUI>("playUI"));
      return world;
    }

    /// <summary>A car whose default parts load from the resources, as the build places them.</summary>
    static CarBinding car() {
      var car = Placeholders.asset<CarBinding>();
      var d = car.sprites.defaultCarParts();
      var parts = new CarPartBinding[] { d.body.binding }.Concat(d.rightWheels.Concat(d.leftWheels).Select(a => a.binding))
        .Concat(d.accessories.Select(a => a.binding)).Distinct();
      foreach (var part in parts) {
        var guid = new byte[16];
        guid[0] = (byte) ++partCount;
        Scenes.set(part, "_guid", guid);
        var reference = ScriptableObject.CreateInstance<CarPartSpritesReference>();
        Scenes.set(reference, "_reference", Placeholders.prefab<CarPartSprites>(part.name));
        Host.registerResource($"CarParts/{part.guid}", reference);
      }
      return car;
    }
    static int partCount;
  }
}
