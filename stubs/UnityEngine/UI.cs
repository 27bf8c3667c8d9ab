// Stand-in for the Unity engine (UnityEngine.UI): canvases, graphics and selectables; they hold state and draw nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {
  public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

  public sealed class Canvas : Behaviour {
    public RenderMode renderMode { get; set; }
    public Camera worldCamera { get; set; }
    public bool overrideSorting { get; set; }
    public int sortingOrder { get; set; }
    public int sortingLayerID { get; set; }
    public float scaleFactor { get; set; } = 1;
    public Canvas rootCanvas { get { var c = this; foreach (var p in GetComponentsInParent<Canvas>(true)) c = p; return c; } }
  }

  public static class RectTransformUtility {
    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
      localPoint = Vector2.zero;
      var w = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
      if (cam != null) {
        var ray = cam.ScreenPointToRay(screenPoint);
        var n = rect.rotation * Vector3.back;
        var den = Vector3.Dot(ray.direction, n);
        if (Mathf.Abs(den) < 1e-6f) return false;
        w = ray.origin + ray.direction * (Vector3.Dot(rect.position - ray.origin, n) / den);
      }
      localPoint = rect.InverseTransformPoint(w);
      return true;
    }
    public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
      ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p) && rect.rect.Contains(p);
  }
}

namespace UnityEngine.UI {
  public abstract class Graphic : UIBehaviour {
    static Material _default;
    public static Material defaultGraphicMaterial => _default ??= new Material(Shader.Find("UI/Default"));
    [SerializeField] Color m_Color = Color.white;
    [SerializeField] Material m_Material;
    public virtual Color color { get => m_Color; set => m_Color = value; }
    public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
    public virtual Material defaultMaterial => defaultGraphicMaterial;
    public virtual Texture mainTexture => null;
    public bool raycastTarget { get; set; } = true;
    public RectTransform rectTransform => transform as RectTransform;
    public Canvas canvas => GetComponentInParent<Canvas>();
  }

  public abstract class MaskableGraphic : Graphic { }

  public class Image : MaskableGraphic {
    public enum Type { Simple, Sliced, Tiled, Filled }
    [SerializeField] Sprite m_Sprite;
    [SerializeField] float m_FillAmount = 1;
    public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    public Type type { get; set; }
    public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    public override Texture mainTexture => m_Sprite != null ? m_Sprite.texture : null;
  }

  public class RawImage : MaskableGraphic {
    [SerializeField] Texture m_Texture;
    public Texture texture { get => m_Texture; set => m_Texture = value; }
    public override Texture mainTexture => m_Texture;
  }

  public class Text : MaskableGraphic {
    [SerializeField] string m_Text = "";
    public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
  }

  public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField] bool m_Interactable = true;
    /// <summary>
    /// Only this object's own flag counts here; Unity's Selectable also becomes non-interactable
    /// when an enclosing CanvasGroup disallows interaction.
    /// </summary>
    public virtual bool IsInteractable() => m_Interactable;
    public virtual void OnPointerDown(PointerEventData eventData) { }
    public virtual void OnPointerUp(PointerEventData eventData) { }
  }

  public class Button : Selectable, IPointerClickHandler {
    [Serializable] public class ButtonClickedEvent : UnityEvent { }
    [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
    public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    public virtual void OnPointerClick(PointerEventData eventData) {
      if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) m_OnClick.Invoke();
    }
  }

  public class Toggle : Selectable, IPointerClickHandler {
    [Serializable] public class ToggleEvent : UnityEvent<bool> { }
    public ToggleEvent onValueChanged = new ToggleEvent();
    public Graphic graphic;
    [SerializeField] bool m_IsOn;
    public bool isOn {
      get => m_IsOn;
      // Only the stored value and the event change here; Unity's Toggle also fades its graphic in
      // or out and keeps its toggle group in step.
      set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
    }
    public virtual void OnPointerClick(PointerEventData eventData) {
      if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
    }
  }

  public class Slider : Selectable {
    [Serializable] public class SliderEvent : UnityEvent<float> { }
    [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
    public SliderEvent onValueChanged = new SliderEvent();
    public virtual float value {
      get => m_Value;
      set {
        var n = Mathf.Clamp(value, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
        if (m_Value == n) return;
        m_Value = n;
        onValueChanged.Invoke(n);
      }
    }
  }

  /// <summary>Scrolls its content: positions are the content's offset within the viewport, clamped unless Unrestricted.</summary>
  public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler {
    public enum MovementType { Unrestricted, Elastic, Clamped }
    [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
    public RectTransform content;
    public bool horizontal = true, vertical = true;
    public MovementType movementType = MovementType.Elastic;
    public float scrollSensitivity = 1;
    [SerializeField] RectTransform m_Viewport;
    public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
    public ScrollRectEvent onValueChanged = new ScrollRectEvent();
    public Vector2 velocity { get; set; }
    Vector2 dragStart, contentStart;
    RectTransform view => m_Viewport != null ? m_Viewport : transform as RectTransform;
    Vector2 hidden => content == null || view == null ? Vector2.zero
      : new Vector2(Mathf.Max(0, content.rect.width - view.rect.width), Mathf.Max(0, content.rect.height - view.rect.height));
    public float horizontalNormalizedPosition {
      get => hidden.x <= 0 ? 0 : -content.anchoredPosition.x / hidden.x;
      set => setPos(new Vector2(-value * hidden.x, content == null ? 0 : content.anchoredPosition.y));
    }
    public float verticalNormalizedPosition {
      get => hidden.y <= 0 ? 0 : 1 - content.anchoredPosition.y / hidden.y;
      set => setPos(new Vector2(content == null ? 0 : content.anchoredPosition.x, (1 - value) * hidden.y));
    }
    public Vector2 normalizedPosition {
      get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
      set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
    }
    void setPos(Vector2 p) {
      if (content == null) return;
      if (!horizontal) p.x = content.anchoredPosition.x;
      if (!vertical) p.y = content.anchoredPosition.y;
      // Elastic is clamped here exactly like Clamped, whereas Unity lets elastic content pull past
      // its bounds and spring back.
      if (movementType != MovementType.Unrestricted) p = new Vector2(Mathf.Clamp(p.x, -hidden.x, 0), Mathf.Clamp(p.y, 0, hidden.y));
      if (p == content.anchoredPosition) return;
      content.anchoredPosition = p;
      onValueChanged.Invoke(normalizedPosition);
    }
    public virtual void OnBeginDrag(PointerEventData eventData) {
      if (content == null) return;
      dragStart = eventData.position; contentStart = content.anchoredPosition;
    }
    public virtual void OnDrag(PointerEventData eventData) { if (content != null && IsActive()) setPos(contentStart + eventData.position - dragStart); }
    /// <summary>
    /// A drag ends here without further motion, because velocity is stored but never applied; Unity
    /// keeps the content moving by inertia after release.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData) { }
    public virtual void OnScroll(PointerEventData data) {
      if (content == null || !IsActive()) return;
      var d = data.scrollDelta; d.y *= -1;
      if (vertical && !horizontal) { if (Mathf.Abs(d.x) > Mathf.Abs(d.y)) d.y = d.x; d.x = 0; }
      if (horizontal && !vertical) { if (Mathf.Abs(d.y) > Mathf.Abs(d.x)) d.x = d.y; d.y = 0; }
      setPos(content.anchoredPosition + d * scrollSensitivity);
    }
  }

  public class InputField : Selectable {
    [SerializeField] string m_Text = "";
    public Graphic placeholder { get; set; }
    public string text { get => m_Text; set => m_Text = value ?? ""; }
  }

  public class Shadow : UIBehaviour {
    public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
    public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
  }
  public class Outline : Shadow { }
}
