/*
 * A ScriptableObject whose methods all have empty bodies, so a UnityEvent entry can target one of
 * them, pass validation and still do nothing when invoked.
 */
using AdvancedInspector;
using UnityEngine;

namespace Assets.Code.Utils {
  [Help(HelpType.Info,
    "This object is used to make empty UnityEvent element valid on our Object Validator.\n" +
    "We use this because we have many old prefabs with empty events.\n" +
    "Scenario:\n" +
    "  1. Have a prefab with empty event.\n" +
    "  2. Add it to a scene and fill event with valid data\n" +
    "  3. Remove empty event from prefab, because asset validator complains.\n" +
    "  4. Your event in the scene is also removed (oh no).\n" +
    "     This happens because in scene unity stores prefab reference ant its modifications. " +
    "When we fill empty array element in scene, unity saves that it modified element 0. " +
    "When we remove that array element from prefab, that modification does not work any more. " +
    "It can't modify an element that does not exist. Then modification fails silently.\n" +
    "You should not use this in new prefabs.")]
  public class DoNothing : ScriptableObject {
    /// <summary>
    /// The overloads cover every argument kind a UnityEvent can pass to an inspector-set listener:
    /// none, an Object, int, float, string and bool.
    /// </summary>
    public void doNothing() { }
    public void doNothing(UnityEngine.Object a) { }
    public void doNothing(int a) { }
    public void doNothing(float a) { }
    public void doNothing(string a) { }
    public void doNothing(bool a) { }

    /// <summary>
    /// Parameterless variants in both capitalisations; each returns at once without side effects.
    /// </summary>
    public void Play() { }
    public void Stop() { }
    public void Start() { }
    public void play() { }
    public void stop() { }
    public void start() { }

    /// <summary>
    /// Names starting with set_ match the names C# gives property setters, which is how a
    /// UnityEvent stores a property assignment; each of these ignores its argument.
    /// </summary>
    public void set_enabled(bool a) { }
    public void SetActive(bool a) { }
    public void addNumber(int a) { }
    public void DOPlayById(string a) { }
    public void DOPlay() { }
    public void set_AnimationName(string a) { }
    public void ToggleX() { }
    public void set_isKinematic(bool a) { }
    public void set_layer(int a) { }
    public void StartColorTween(float a) { }
    public void StartReverseColorTween(float a) { }
    public void setTimeScale(float a) { }
    public void SetParent(Object a) { }
    public void set_flipX(bool a) { }
  }
}
