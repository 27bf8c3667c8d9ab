/*
 * Maps an exact trigger name to its MascotTriggers value and returns none for any other string,
 * including other casing or null.
 */
using com.beltelor.LORVARELLib.Functional;
using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Screens.enums {
  public class MascotTriggers2 {
    public static Option<MascotTriggers> getEnumFromString(string name) {
      if (name == "eyes") return some(MascotTriggers.eyes);
      if (name == "jump") return some(MascotTriggers.jump);
      if (name == "sad") return some(MascotTriggers.sad);
      if (name == "scale") return some(MascotTriggers.scale);
      if (name == "talk") return some(MascotTriggers.talk);
      // Reached for any string not matched above.
      return none<MascotTriggers>();
    }
  }
}
