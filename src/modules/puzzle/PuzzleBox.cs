/*
 * Asset describing a jigsaw puzzle: its texture, its grid of columns and rows, its height in world
 * units and an optional generation seed.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.modules.puzzle {
  [CreateAssetMenu]
  public class PuzzleBox : ScriptableObject {
    [NotNull] public Texture texture;
    [FormerlySerializedAs("puzzleWidth")] public int puzzleColumnCount;
    [FormerlySerializedAs("puzzleHeight")] public int puzzleRowCount;
    public float puzzleWorldHeight;
    
    [SerializeField, NotNull] UnityOptionULong _seed;
    public Option<ulong> seed => _seed;
  }
}
