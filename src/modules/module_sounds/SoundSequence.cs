// The game's sound module: sounds played one at a time, each new one stopping the one before.
namespace Assets.modules.module_sounds {
  public class SoundSequence {
    SoundInfo.AudioOperations current = SoundInfo.AudioOperations.empty;

    public void play(SoundInfo sound) {
      current.stop();
      current = sound.play();
    }
  }
}
