// Stand-in for the game's car prefab: a body with two wheel bodies, each held by a motorised wheel joint.
using Assets.Code;
using UnityEngine;

namespace Player {
  public static class Cars {
    /// <summary>A car prefab as the world binding holds it: Car on the root, its body and wheels below.</summary>
    public static Car car(string name = "car") => car<Car>(name);
    public static T car<T>(string name = "car") where T : Car {
      T car = null;
      Host.prefab(name, go => {
        car = go.AddComponent<T>();
        var body = new GameObject("body").AddComponent<Rigidbody2D>();
        body.transform.SetParent(go.transform, false);
        body.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(3, 1);
        Scenes.set(car, "_body", body);
        Scenes.set(car, "_leftWheel", wheel(body, "leftWheel", -1));
        Scenes.set(car, "_rightWheel", wheel(body, "rightWheel", 1));
      });
      return car;
    }

    static Rigidbody2D wheel(Rigidbody2D body, string name, float x) {
      var slot = new GameObject(name + "Slot").transform;
      slot.SetParent(body.transform, false);
      slot.localPosition = new Vector3(x, -0.5f, 0);
      var wheel = new GameObject(name).AddComponent<Rigidbody2D>();
      wheel.transform.SetParent(slot, false);
      wheel.gameObject.AddComponent<CircleCollider2D>().radius = 0.5f;
      var joint = body.gameObject.AddComponent<WheelJoint2D>();
      joint.connectedBody = wheel;
      joint.anchor = slot.localPosition;
      joint.useMotor = true;
      return wheel;
    }
  }
}
