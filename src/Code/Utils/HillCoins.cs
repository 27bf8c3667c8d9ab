/*
 * Spawns coins in batches along the hill as the camera moves right.
 */
using UnityEngine;

using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Utils {
  public class HillCoins : MonoBehaviour {
    public HillGeneratorBase generator;
    public GameObject coinPrefab;
    public float interval = 100, spacing = 10,
      count=10, coinOffset=10;
    private float lastGenerated=0;
    private static float frameSize = 100;


    public void Start () {
 
    }

    
    public void FixedUpdate () {
      var camera= Camera.main;
      if (camera == null) return;
      var x = camera.transform.position.x;
      // A batch is made when the camera is within frameSize of the last coin; e.g. with
      // lastGenerated 0, interval 100, spacing 10 and count 10, coins go at 110 through 200 and
      // lastGenerated becomes 200.
      if (x > lastGenerated - frameSize) {
        var generateAt = lastGenerated;
        generateAt += interval;
        for(var c=0;c< count;c++) {
          generateAt += spacing;
          // The coin height is the scaled hill height at that x plus coinOffset.
          putCoin(new Vector2(generateAt, (float)generator.hillFunctionScaled(generateAt) + coinOffset));
        }
        lastGenerated = generateAt;
      }
    }

    private void putCoin(Vector2 pos) {
      var res = Instantiate(coinPrefab);
      res.transform.position = pos;
    }
  }
}
