/*
 * At Start, it builds a physical rope: the body template is cloned into a chain of nodes joined by
 * distance joints from startPoint to endPoint. Their transforms, with both ends, feed a
 * RopeMeshGenerator that Update refreshes each frame. Without a body, it only warns and Update
 * does nothing.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(MeshFilter))]
  public class PhysicalRopeGenerator : MonoBehaviour, IMB_Update, IMB_Start {
    public int segments;
    public int subSegments = 5;

    public float distance = 5f;
    public float width = 1f;

    public Transform startPoint;
    public Transform endPoint;
    public Rigidbody2D body;

    RopeMeshGenerator ropeMeshGenerator;

    public void Start() {
      if (!body) {
        Log.d.warn($"Body not assigned to rope: {name}");
        return;
      }

      var mf = GetComponent<MeshFilter>();
      var bodies = generateBodys();

      ropeMeshGenerator = new RopeMeshGenerator(subSegments, width, bodies, mf);
    }

    public void Update() {
      ropeMeshGenerator?.update();
    }

    private Transform[] generateBodys() {
      // Index 0 holds the start, 1 to segments the nodes, and segments+1 the end; for example,
      // segments 3 gives 5 entries.
      var bodies = new Transform[segments + 2];

      bodies[0] = startPoint;
      bodies[segments + 1] = endPoint;

      // Attach to Rigidbody if starting / ending points have one
      foreach (var rb in startPoint.GetComponent<Rigidbody2D>().opt()) bodies[0] = rb.transform;
      foreach (var rb in endPoint.GetComponent<Rigidbody2D>().opt()) bodies[segments + 1] = rb.transform;

      var prevBody = (Rigidbody2D) null;
      for (var i = 1; i <= segments; i++) {
        Rigidbody2D connectorBody;
        // Every node except the last is a clone of body, taken before body gets any joints, so
        // clones start jointless; the last node is body itself.
        if (i != segments) {
          connectorBody = Object.Instantiate(body);
        } else
          connectorBody = body;

        bodies[i] = connectorBody.transform;

        if (i == 1) { // Create join for first node
          var joint = createJoint(connectorBody, distance);
          // With connectedBody null, connectedAnchor is a world position, so the joint hangs from
          // where startPoint is now.
          joint.connectedAnchor = startPoint.position;

          foreach (var rb in startPoint.GetComponent<Rigidbody2D>().opt()) {
            joint.connectedBody = rb;
            // rb is on startPoint itself, so this offset is zero and the anchor sits at that
            // body's origin.
            joint.connectedAnchor = rb.transform.position - startPoint.position;
          }
        } else { // Connect all subsequent joints to previous one
          var joint = createJoint(connectorBody, distance);
          joint.connectedBody = prevBody;
        }

        // The last node also joins the end point; with segments 1, the single node is joined to
        // both ends.
        if (i == segments) {
          var joint = createJoint(connectorBody, distance);
          joint.connectedAnchor = endPoint.position;

          foreach (var rb in endPoint.GetComponent<Rigidbody2D>().opt()) {
            joint.connectedBody = rb;
            joint.connectedAnchor = rb.transform.position - endPoint.position;
          }
        }

        // Set parent, no position change
        connectorBody.transform.SetParent(body.transform.parent, true);

        prevBody = connectorBody;
      }

      return bodies;
    }

    /// <summary>
    /// maxDistanceOnly lets nodes come closer than distance but never farther, so the chain behaves
    /// like rope.
    /// </summary>
    private static DistanceJoint2D createJoint(Rigidbody2D body, float distance) {
      var joint = body.gameObject.AddComponent<DistanceJoint2D>();
      joint.autoConfigureConnectedAnchor = false;
      joint.autoConfigureDistance = false;
      joint.distance = distance;
      joint.maxDistanceOnly = true;
      return joint;
    }
  }
}
