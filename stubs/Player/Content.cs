// Stand-in for the game's content (its prefabs and data assets) in its plainest form: the data of the
// flavor the build chose, with three worlds of a few levels and two cars.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Cars.assets;
using Assets.Code.Daily;
using Assets.Code.Cars.Customizable;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELGame.android_billing;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELGame.Purchases;
using UnityEngine;

namespace Player {
  public static class Content {
    public const int levels = 3;
    public static readonly string[] worlds = { "World 1" };

    public static string levelScene(string world, int level) => $"{world} level {level}";

    public static DataForGameType gameData() {
      partCount = 0; // the parts keep their GUIDs from one session to the next, as the assets do
      var type =
        FKRsGeneratedBuildInfo.flavor == GameFlavor.Pony ? typeof(DataForGameTypePony) :
        FKRsGeneratedBuildInfo.flavor == GameFlavor.Advanced ? typeof(DataForGameTypeAdvanced) :
        typeof(DataForGameTypeFKR);
      var data = (DataForGameType) Placeholders.prefab(type, "GameData");
      data.worlds = worlds.Select(world).ToArray();
      menus(data);
      if (data is DataForGameTypePony p) { pony(p); ponyItems(p); }
      if (data is DataForGameTypeAdvanced) advanced(data);
      race(data);
      level(data);
      if (data is DataForGameTypeFKR fkr) {
        MiniGames.add(fkr);
        customization(fkr);
        lottery(fkr);
        coinPacks(fkr);
      }
      return data;
    }

    // What the menus need: a second and a third world, locked, each with its own saved progress (with three, one is free each
    // week); the daily rewards screen; the dialog is a UI object.
    static void menus(DataForGameType data) {
      data.worlds = data.worlds.Concat(new[] { 2, 3 }.Select(i => {
        var w = world($"World {i}");
        Scenes.set(w, "_prefix", $"w{i}");
        return w;
      })).ToArray();
      if (data is DataForGameTypeFKR fkr) dailyRewards(fkr.currencyModule.dailyRewards);
      data.gamePrefabs.dialogPrefab.gameObject.AddComponent<RectTransform>();
    }

    // The pony screen: its skeleton (a blank one), the two colours its default skin names, a tab of one item.
    static void pony(DataForGameTypePony data) {
      var screen = data.ponyScreenPrefab;
      screen.ponyAnimation.skeletonDataAsset.skeletonJSON = new TextAsset("{}");
      screen.colorTabData.AddRange(new[] { new PonyCustomizeScreen.ColorTabData(), new PonyCustomizeScreen.ColorTabData() });
      var tab = Activator.CreateInstance(typeof(PonyCustomizeScreen).GetNestedType("TabData", BindingFlags.NonPublic), true);
      Placeholders.fill(tab);
      Scenes.set(tab, "items", new List<PonyCustomizeScreen.ItemData> { new PonyCustomizeScreen.ItemData { name = "akis_1" } });
      ((IList) typeof(PonyCustomizeScreen).GetField("tabsData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen)).Add(tab);
    }

    // The pony screen's tab also holds a second eye; its second colour is the fourth item, locked at first.
    static void ponyItems(DataForGameTypePony data) {
      var tab = ((IList) typeof(PonyCustomizeScreen).GetField("tabsData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(data.ponyScreenPrefab))[0];
      var items = (List<PonyCustomizeScreen.ItemData>) tab.GetType().GetField("items").GetValue(tab);
      items.Add(new PonyCustomizeScreen.ItemData { name = "akis_2" });
      items.ForEach(Placeholders.fill);
    }

    // Each world's level select and finish screens are the advanced variants, its car select the one the advanced game builds;
    // its car is the trick car, with the advanced play UI (a star for each achievement and the perfect run, the tricks pop-ups);
    // the first world styles the pop-ups. Each level's goals: finish in 20 seconds and do one back flip; its button shows the stars won.
    static void advanced(DataForGameType data) {
      foreach (var w in data.worlds) {
        var levelSelect = Placeholders.prefab<LevelSelectScreenAdvanced>("levelSelectScreenPrefab");
        var grid = levelSelect.GetComponentInChildren<Assets.Code.Screens.ScreenElements.LevelSelectPanelGrid>(true);
        UnityEngine.Object.Destroy(((Component) field(grid, "button")).gameObject);
        Scenes.set(grid, "button", Placeholders.add(typeof(LevelButton).Assembly.GetType("Assets.Code.LevelButtonAdvanced"), "button", grid.transform));
        Scenes.set(w, "_levelSelectScreenPrefab", levelSelect);
        foreach (var level in (WorldBinding.LevelData[]) field(w, "_levels")) {
          (level.achievements.achievement1.type, level.achievements.achievement1.value) = (WorldBinding.AchievementType.TIME, 20);
          (level.achievements.achievement2.type, level.achievements.achievement2.value) = (WorldBinding.AchievementType.BACKFLIPS, 1);
        }
        Scenes.set(w, "_finishScreenPrefab", Placeholders.prefab<LevelFinishedScreenAdvanced>("finishScreenPrefab"));
        Scenes.set(w, "_carSelectScreenPrefab", Placeholders.prefab<CarSelectScreenAdvanced>("carSelectScreenPrefab"));
        Scenes.set(w, "_carPhysics", Cars.car<AdvancedCar>());
        var ui = Placeholders.prefab<Assets.Code.Screens.PlayUI.AdvancedPlayUI>("playUI");
        Scenes.set(ui, "stars", Enumerable.Range(0, 4).Select(i => {
          var star = Placeholders.prefab<Assets.Code.Screens.Bindings.SmallStarBinding>($"star{i}");
          star.transform.SetParent(ui.transform, false);
          return star;
        }).ToArray());
        var tricks = Placeholders.prefab<Assets.Code.Screens.PlayUI.TricksBinding>("tricks");
        tricks.transform.SetParent(ui.transform, false);
        optionOf(field(ui, "tricksBindingOpt"), tricks);
        Scenes.set(w, "_playUIPrefab", ui);
      }
      optionOf(field(data.worlds[0], "_tricksGraphicStyleOpt"), new com.beltelor.LORVARELLib.Utilities.GraphicStyle());
    }

    // What a race needs around it: each world has a second car, locked; each car loads its assets.
    static void race(DataForGameType data) {
      foreach (var w in data.worlds) {
        var cars = new[] { w.cars.a[0], car() };
        for (var i = 0; i < cars.Length; i++) {
          Scenes.set(cars[i], "_uniqueIdentifier", $"{w.prefix}-car{i + 1}");
          Scenes.set(cars[i], "_title", $"Car {i + 1}");
          var assets = ScriptableObject.CreateInstance<CarAssetsReference>();
          Scenes.set(assets, "_reference", Placeholders.asset<CarAssetsSO>());
          Host.registerResource($"CarAssets/{cars[i].uniqueIdentifier}", assets);
        }
        Scenes.set(w, "_cars", cars);
        if (data is DataForGameTypeFKR) Scenes.set(w, "_finishScreenPrefab", finishScreen());
      }
    }

    // Car customisation: each car's body comes in a second colour, sold for coins; each world has the screen's background.
    static void customization(DataForGameTypeFKR data) {
      var custom = new CustomizationData();
      Scenes.set(custom, "_customizationPrefabs", Placeholders.asset<CarCustomizationPrefabs>());
      Scenes.set(data, "_customizableCarData", optionOf(new UnityOptionCustomizationData(), custom));
      var shared = ScriptableObject.CreateInstance<CarPartGroup>();
      Scenes.set(shared, "_parts", new CarPartBinding[0]);
      Host.registerResource("CustomizableCarParts", shared);
      foreach (var body in data.worlds.SelectMany(w => w.cars.a).Select(c => c.sprites.defaultCarParts().body).Distinct()) {
        Scenes.set(body.binding.specificType, "_selectionTab", CarPartSelectionTab.Body);
        foreach (var color in body.colorOpt) Scenes.set(color, "_guid", new Guid(++partCount, 1, 0, new byte[8]).ToByteArray());
        var second = Placeholders.asset<SingleColorData>();
        Scenes.set(second, "_guid", new Guid(++partCount, 1, 0, new byte[8]).ToByteArray());
        Scenes.set(body.binding, "_additionalColors", new ColorData[] { second });
      }
      foreach (var w in data.worlds)
        Scenes.set(w, "_customizationBackgroundData", optionOf(new WorldBinding.UnityOptionCustomizationBackgroundData(), new WorldBinding.CustomizationBackgroundData()));
    }

    // In a level: the revive popup; two hit points, shown on the play UI's health bar; its tilt buttons; the car's body and wheels on their layers, braking when go is released.
    static void level(DataForGameType data) {
      optionOf(field(data.gamePrefabs, "_revivePopupPrefab"), Placeholders.prefab<Assets.Code.Screens.Bindings.RevivePopupBinding>("revivePopup"));
      foreach (var w in data.worlds) {
        Scenes.set(w, "_hasPlayerStartingHp", true);
        w.playerStartingHp.get.hp = 2;
        if (w.playUIPrefab is Assets.Code.Screens.PlayUI.StandardPlayUI ui) {
          optionOf(field(ui, "tiltPrefab"), Placeholders.prefab<Assets.Code.Screens.PlayUI.DualButtonModule>("tilt"));
          var bar = Placeholders.prefab<Assets.modules.legacy_block_bar.BlockBar>("healthBar");
          bar.transform.SetParent(ui.transform, false);
          var health = new Assets.Code.Screens.PlayUI.HealthBarBinding();
          Scenes.set(health, "bar", bar);
          optionOf(field(ui, "healthBar"), health);
        }
        if (!(w.carPhysics is Car car)) continue;
        car.body.gameObject.layer = (int) unity_setting_handles.Layers.Body;
        car.leftWheel.gameObject.layer = car.rightWheel.gameObject.layer = (int) unity_setting_handles.Layers.Wheel;
        Scenes.set(car, "brakeWhenReleased", true);
      }
    }

    static object field(object o, string name) {
      for (var t = o.GetType(); ; t = t.BaseType)
        if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f.GetValue(o);
    }

    // The mystery box: its button stands at the panel's corner; its screen has three places for boxes.
    static void lottery(DataForGameTypeFKR data) {
      data.currencyModule.lotteryButton.transform.localPosition = new Vector3(300, -200);
      var screen = data.currencyModule.lotteryScreenPrefab.prefab;
      Scenes.set(screen, "targets", new[] { 1, 2, 3 }.Select(i => {
        var t = new GameObject($"target{i}").transform;
        t.SetParent(screen.transform, false);
        return t;
      }).ToArray());
    }

    // The buy-coins screen sells two packs of coins, a button each.
    static void coinPacks(DataForGameTypeFKR data) {
      var packs = new[] { (100, 0, 99), (500, 100, 399) }.Select((p, i) => {
        var iap = new VirtualCurrencyIAP();
        Scenes.set(iap, "_sku", $"coins{i + 1}");
        Scenes.set(iap, "_price", new Price(p.Item3));
        Scenes.set(iap, "_amount", p.Item1);
        Scenes.set(iap, "_extraAmount", p.Item2);
        return iap;
      }).ToList();
      Scenes.set(data.currencyModule, "_buyCoins", packs);
      var dialog = (Component) field(data.currencyModule.buyCoinsScreen, "buyCoinsDialog");
      Scenes.set(dialog, "_buyCoinsButtons", packs.Select((_, i) => Placeholders.add<Assets.Code.Currency.BuyCoinsButton>($"coinPack{i + 1}", dialog.transform)).ToList());
    }

    // A serialized option holding value.
    static object optionOf(object option, object value) {
      Scenes.set(option, "_isSome", true);
      Scenes.set(option, "_value", value);
      return option;
    }

    // A level with an achievement star on the way to the finish.
    static void levelWithStar() {
      Scenes.buildLevel();
      var star = new GameObject("star", typeof(Assets.Code.Advanced.AchievementStar));
      star.transform.SetParent(GameObject.Find("Level").transform, false);
      star.transform.localPosition = new Vector2(50, 1);
      star.AddComponent<CircleCollider2D>().isTrigger = true;
    }

    // The finish screen with coins and a prize box, showing up to three stars.
    static LevelFinishedScreenWithCoins finishScreen() {
      var screen = Placeholders.prefab<LevelFinishedScreenWithCoins>("finishScreenPrefab");
      Scenes.set(screen, "stars", Enumerable.Range(1, 3).Select(i => {
        var star = new GameObject($"star{i}");
        star.transform.SetParent(screen.transform.Find("starsParent"), false);
        return star;
      }).ToArray());
      return screen;
    }

    // The daily rewards screen, saved hidden with its day card template hidden; the card shows one tier of coins and one of boxes;
    // its reminder has one title and one text.
    static void dailyRewards(DailyRewards rewards) {
      rewards.gameObject.SetActive(false);
      var day = (DailyRewardBinding) field(rewards, "bindings");
      day.gameObject.SetActive(false);
      notificationTexts(field(rewards, "localNotificationTexts"), "A gift is waiting!", "Come back and collect today's reward.");
      foreach (var tiers in new[] { day.coinRewardTiers, day.boxesRewardTiers }) {
        var tier = Host.prefab("tier");
        tier.transform.SetParent(day.transform, false);
        tier.SetActive(false);
        tiers.Add(tier);
      }
    }

    static void notificationTexts(object lists, string title, string text) {
      Scenes.set(lists, "titles", new List<string> { title });
      Scenes.set(lists, "texts", new List<string> { text });
    }

    static WorldBinding world(string title) {
      var world = Placeholders.prefab<WorldBinding>(title);
      Scenes.set(world, "_title", title);
      Scenes.set(world, "_notificationTexts", new NotificationTexts("A new world is open!", $"Drive in {title} for free this week."));
      Scenes.set(world.iapData, "_sku", title.ToLower().Replace(" ", ""));
      Scenes.set(world.iapData, "_price", new Price(199));
      var levelData = new WorldBinding.LevelData[levels];
      for (var i = 0; i < levels; i++) {
        levelData[i] = new WorldBinding.LevelData { sceneName = levelScene(title, i + 1) };
        Host.registerScene(levelData[i].sceneName, levelWithStar);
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
