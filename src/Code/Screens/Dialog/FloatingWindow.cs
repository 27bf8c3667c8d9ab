/*
 * A dialog window that borrows a DialogBinding from a pool when it is built, sizes and centres it,
 * and returns it to the pool in Dispose. create also fills in the text.
 */
using com.beltelor.LORVARELLib.Pools;
using UnityEngine;

namespace Assets.Code.Screens.Dialog {
  public class FloatingWindow : System.IDisposable {
    public static readonly Vector2 DEFAULT_SIZE = new Vector2(600, 350);
    readonly GameObjectPool<DialogBinding> pool;

    protected readonly DialogBinding binding;
    public GameObject gameObject { get { return binding.gameObject; } }

    protected FloatingWindow(GameObjectPool<DialogBinding> pool, Vector2 size) {
      // A zero vector means no size was given, so it becomes 600 by 350.
      if (size == default(Vector2)) size = DEFAULT_SIZE;
      this.pool = pool;

      binding = pool.borrow();

      setSize(size);
    }

    public void setSize(Vector2 size) {
      var rt = gameObject.GetComponent<RectTransform>();
      rt.sizeDelta = size;

      // A zero anchored position places the window on its anchors, which is why it sits centred.
      rt.anchoredPosition = Vector3.zero;
    }
    
    /// <summary>
    /// Float window which is not destroyed when back button is pressed.
    /// Always binds in the center of the screen.
    /// </summary>
    public static FloatingWindow create(string text, GameObjectPool<DialogBinding> pool, Vector2 size=default(Vector2)) {
      FloatingWindow dialog = new FloatingWindow(pool, size);
      dialog.binding.setupForFloatingWindow(text);
      
      return dialog;
    }

    /// <summary>
    /// Returns the borrowed binding, so the window must not be used after Dispose.
    /// </summary>
    public void Dispose() { pool.release(binding); }
  }
}
