/*
 * Each test sets a scene value, adds a tween component by its type name, then calls its tween
 * methods by reflection with a duration in seconds. It steps simulated time and checks the value
 * halfway and just after the duration has run out. The forward tween must reach the configured
 * target, and the reverse tween must bring back the value set before Host.build.
 */
using UnityEngine;
using Xunit;

/// <summary>Fog, lights and colours that scenes fade to a value and back.</summary>
public class FadeTests : LevelTest {
  [Fact]
  public void fogThickensToItsDensityAndClearsBackOnReverse() {
    RenderSettings.fogDensity = 0.1f;
    var weather = new GameObject("weather");
    Component fog = null;
    Host.build(() => TestUtil.set(fog = add(weather, "Assets.MiniScripts.Util.TweenFogDensity"), "density", 0.5f));
    Host.step();
    // run calls a tween method by name with a one-second duration, because the component's type is
    // only known at run time.
    void run(string m) => fog.GetType().GetMethod(m).Invoke(fog, new object[] { 1f });
    run("StartTween");
    Host.stepSeconds(0.5f);
    // Halfway through one second, a density going from 0.1 to 0.5 is near 0.3. The range leaves
    // room for frame steps.
    Assert.InRange(RenderSettings.fogDensity, 0.25f, 0.35f);
    Host.stepSeconds(0.6f);
    // After 1.1 s the tween has finished. The 3 compares to three decimal places.
    Assert.Equal(0.5f, RenderSettings.fogDensity, 3);
    run("StartReverseTween");
    Host.stepSeconds(0.5f);
    Assert.InRange(RenderSettings.fogDensity, 0.25f, 0.35f);
    Host.stepSeconds(0.6f);
    Assert.Equal(0.1f, RenderSettings.fogDensity, 3);
  }

  [Fact]
  public void lightFadesToItsIntensityAndBack() {
    var lamp = new GameObject("lamp");
    Component fade = null;
    Host.build(() => {
      lamp.AddComponent<Light>().intensity = 1;
      TestUtil.set(fade = add(lamp, "Assets.MiniScripts.Util.TweenLightIntensity"), "intensity", 3f);
    });
    var light = lamp.GetComponent<Light>();
    fade.GetType().GetMethod("StartTween").Invoke(fade, new object[] { 2f });
    Host.stepSeconds(1);
    // Halfway through 2 s, an intensity going from 1 to 3 is near 2.
    Assert.InRange(light.intensity, 1.9f, 2.1f);
    Host.stepSeconds(1.1f);
    Assert.Equal(3f, light.intensity);
    fade.GetType().GetMethod("StartReverseTween").Invoke(fade, new object[] { 2f });
    Host.stepSeconds(2.1f);
    Assert.Equal(1f, light.intensity);
  }

  [Fact]
  public void spriteColourFadesToItsColourAndBackToTheOriginal() {
    var sign = new GameObject("sign");
    Component fade = null;
    Host.build(() => {
      sign.AddComponent<SpriteRenderer>().color = Color.white;
      TestUtil.set(fade = add(sign, "Assets.MiniScripts.Util.TweenColor"), "color", Color.red);
    });
    var sprite = sign.GetComponent<SpriteRenderer>();
    fade.GetType().GetMethod("StartColorTween").Invoke(fade, new object[] { 1f });
    Host.stepSeconds(0.5f);
    // Going from white to red keeps red at 1 while green and blue fall from 1 to 0, so green is
    // near 0.5 at the halfway point.
    Assert.Equal(1f, sprite.color.r);
    Assert.InRange(sprite.color.g, 0.4f, 0.6f);
    Host.stepSeconds(0.6f);
    Assert.Equal(Color.red, sprite.color);
    fade.GetType().GetMethod("StartReverseColorTween").Invoke(fade, new object[] { 1f });
    Host.stepSeconds(0.5f);
    Assert.InRange(sprite.color.g, 0.4f, 0.6f);
    Host.stepSeconds(0.6f);
    Assert.Equal(Color.white, sprite.color);
  }
}
