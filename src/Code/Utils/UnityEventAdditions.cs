/*
 * UnityEventColor fires onRun with its color when run is called; the UEColor subclass gives Unity
 * a concrete, serializable event type for the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.Utils
{
  internal class UnityEventAdditions
  {
    UnityEventAdditions()
    {
      string setTimeScale = "setTimeScale";
    }
  }

  public class UnityEventColor : MonoBehaviour
  {
    [System.Serializable]
    public class UEColor : UnityEvent<Color> { }

    public Color color = Color.white;
    public UEColor onRun;

    public void run()
    {
      onRun.Invoke(color);
    }
  }
}
