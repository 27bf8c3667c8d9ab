// Stand-in for the Ferr2D terrain plug-in (global namespace): terrain settings over a path; draws nothing, its collider follows the path.
using UnityEngine;

public class Ferr2DT_TerrainMaterial : ScriptableObject { }

public class Ferr2DT_PathTerrain : MonoBehaviour, Ferr2D_IPath {
  public Color vertexColor = Color.white;
  public bool createCollider = true;
  [SerializeField] Ferr2DT_TerrainMaterial terrainMaterial;

  public Ferr2D_Path Path => GetComponent<Ferr2D_Path>();

  public Ferr2DT_TerrainMaterial TerrainMaterial {
    get => terrainMaterial;
    set => ForceMaterial(value);
  }

  public void ForceMaterial(Ferr2DT_TerrainMaterial aMaterial, bool aForceUpdate = false) {
    terrainMaterial = aMaterial;
    Build(true);
  }

  public void init() => Build(true);

  public void Build(bool aFullRebuild = true) {
    var path = Path;
    if (!createCollider || path == null) return;
    var edge = GetComponent<EdgeCollider2D>() ?? gameObject.AddComponent<EdgeCollider2D>();
    edge.points = path.pathVerts.ToArray();
  }
}
