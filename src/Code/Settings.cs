/*
 * Player settings kept as reactive booleans in player preferences under fixed keys, all on by
 * default except accelerometer controls.
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code {
	static class Settings {
		public static readonly IRxRef<bool> 
			musicEnabled = PrefVal.player.boolean("music-enabled", defVal: true, update: true),
			localNotificationsEnabled = PrefVal.player.boolean("local-notifications-enabled", defVal: true, update: true),
			accelerometerControls = PrefVal.player.boolean("accelerometer-controls", defVal: false, update: true),
			userAllowsDataCollection = PrefVal.player.boolean("data-collection", defVal: true, update: true);
	}
}
