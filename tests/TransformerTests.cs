/*
 * Builds a radar trigger area and three bodies with box colliders and spin scripts, and tags two
 * of them as targets. The bodies enter the area in a shuffled order, and the test checks which one
 * is picked as closest to the origin. A seeking projectile is then made from a host prefab and
 * aimed at that target; its hit handler disposes the shot and destroys the projectile. The hit
 * target's destroy event spins only its own body. Last, the near target leaves the area, and the
 * far one must take its place.
 */
using Assets.Code.Transformers;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Xunit;

/// <summary>The transforming car's gun: it picks the nearest target in its area and fires a projectile that seeks it.</summary>
public class TransformerTests : LevelTest {
  [Fact]
  public void projectileSeeksTheNearestTaggedTargetAndHitsIt() {
    GameObject radar = new GameObject("radar"), near = new GameObject("near") { tag = "Targetable" },
      far = new GameObject("far") { tag = "Targetable" }, rock = new GameObject("rock");
    var shell = Host.prefab("shell", g => {
      var image = new GameObject("image").transform;
      image.SetParent(g.transform);
      TestUtil.set(g.AddComponent<SeekingProjectileMovement>(), "projectileImage", image);
    });
    TargetAreaCollider area = null;
    Host.build(() => {
      radar.AddComponent<BoxCollider2D>().isTrigger = true;
      (near.transform.position, far.transform.position, rock.transform.position) = (new Vector3(4, 1), new Vector3(9, 0), new Vector3(2, 0));
      foreach (var g in new[] { near, far, rock }) {
        g.AddComponent<BoxCollider2D>();
        // Every body gets a spin script, but only the tagged ones wire it into their Target's
        // destroy event, so a spin shows which target was hit.
        var spin = add(g, "Assets.MiniScripts.CodeEvents.RotateRigidBody2D");
        TestUtil.set(spin, "body", body(g)); TestUtil.set(spin, "rotation", 5f); TestUtil.set(spin, "mode", ForceMode2D.Impulse);
        if (g != rock) TestUtil.set(g.AddComponent<Target>(), "onDestroy", new[] { (CodeEvent)spin });
      }
      area = new TargetAreaCollider(new DisposableTracker(), body(radar), "Targetable");
    });
    Host.step();
    // The rock at x 2 is closer than near (about 4.1 away) but has no tag, so the area must skip
    // it; far at x 9 is further still.
    foreach (var g in new[] { far, rock, near }) Host.trigger(radar, g);
    var target = area.closestTarget(Vector3.zero).__unsafeGetValue;
    Assert.Same(near.GetComponent<Target>(), target);
    var p = Object.Instantiate(shell).GetComponent<SeekingProjectileMovement>();
    TestUtil.set(p, "speed", 20);
    var shot = new SeekingProjectileMovement.Init(p, target.left().r<Vector3>(), Vector3.zero);
    shot.onHit += () => { shot.Dispose(); Object.Destroy(p.gameObject); };
    // Six steps at speed 20 cover about 2.4 units, short of the target about 4.1 away, so the
    // shell is still alive.
    Host.step(6);
    Assert.True(p);
    Assert.InRange(p.transform.position.x, 1.5f, 2.5f);
    Host.stepSeconds(0.3f);
    // Another 0.3 s is enough to reach the target, so the hit handler has destroyed the
    // projectile.
    Assert.False(p);
    Assert.True(near.GetComponent<Rigidbody2D>().angularVelocity > 0);
    // far was never hit, so its spin never ran.
    Assert.Equal(0f, far.GetComponent<Rigidbody2D>().angularVelocity);
    Host.triggerExit(radar, near);
    // Once near has left, far is the closest target left in the area.
    Assert.Same(far.GetComponent<Target>(), area.closestTarget(Vector3.zero).__unsafeGetValue);
  }
}
