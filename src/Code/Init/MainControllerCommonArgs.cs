/*
 * Gives the common init arguments value equality: Equals and GetHashCode both read one array of
 * fields, so a field listed there counts in both.
 */
using System.Linq;

namespace Assets.Code.Init {
  public partial class MainControllerCommonArgs {
    object[] fields => new object[] {
      tracker, stageReporting, timing, gameData, background, menuTerrain, backgroundAudio, modelsInitPart,
      canvasCamera, controllerMouseCursor, cmcInScreens, dataCollectionAllowedByLaw, gyroBackground, mainCamera,
      onInitializationFinishedP, screenDataP, subscriptionActive, carMaterialFactory, defaultCarDriveAudio
    };

    public bool Equals(MainControllerCommonArgs other) =>
      (object) other != null && fields.SequenceEqual(other.fields);

    /// <summary>
    /// Each step multiplies the running hash by 397 and XORs in the next field's hash, with 0 for a
    /// null field.
    /// </summary>
    public override int GetHashCode() =>
      fields.Aggregate(0, (hash, field) => unchecked(hash * 397) ^ (field == null ? 0 : field.GetHashCode()));
  }
}
