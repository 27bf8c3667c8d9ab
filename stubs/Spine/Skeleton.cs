// Stand-in for the Spine runtime (Spine): skeleton data and a skeleton's slots, skins, attachments and colours.
using System.Collections.Generic;
using UnityEngine;

namespace Spine {
  public class SkeletonData {
    public string name;
    public readonly ExposedList<SlotData> slots = new ExposedList<SlotData>();
    public readonly ExposedList<Skin> skins = new ExposedList<Skin>();
    public readonly ExposedList<Animation> animations = new ExposedList<Animation>();
    public Skin defaultSkin;

    public Skin FindSkin(string skinName) { foreach (var s in skins) if (s.name == skinName) return s; return null; }
    public Animation FindAnimation(string animationName) { foreach (var a in animations) if (a.name == animationName) return a; return null; }
  }

  public class SlotData {
    public readonly int index;
    public readonly string name;
    public float r = 1, g = 1, b = 1, a = 1;
    public string attachmentName;
    public SlotData(int index, string name) { this.index = index; this.name = name; }
    public string Name => name;
  }

  public abstract class Attachment {
    public readonly string name;
    internal int vertexCount = 4;
    protected Attachment(string name) { this.name = name; }
  }

  public class RegionAttachment : Attachment {
    public object RendererObject;
    public RegionAttachment(string name) : base(name) { }
  }

  public class MeshAttachment : Attachment {
    public object RendererObject;
    public MeshAttachment(string name) : base(name) { }
  }

  public class Skin {
    public readonly string name;
    readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();
    public Skin(string name) { this.name = name; }

    public void AddAttachment(int slotIndex, string name, Attachment attachment) => attachments[(slotIndex, name)] = attachment;

    public Attachment GetAttachment(int slotIndex, string name) =>
      attachments.TryGetValue((slotIndex, name), out var a) ? a : null;

    // On a skin change, each slot showing an attachment of the old skin shows this skin's one of that name.
    internal void attachAll(Skeleton skeleton, Skin oldSkin) {
      foreach (var kv in oldSkin.attachments) {
        var slot = skeleton.slots.Items[kv.Key.Item1];
        if (slot.attachment != kv.Value) continue;
        var a = GetAttachment(kv.Key.Item1, kv.Key.Item2);
        if (a != null) slot.Attachment = a;
      }
    }
  }

  public class Slot {
    public readonly SlotData data;
    public float r, g, b, a;
    public Attachment attachment;
    // A second colour for two-colour tinting, kept in the slot's normal.
    public Vector3 normal;

    public Slot(SlotData data) { this.data = data; SetToSetupPose(); }
    public SlotData Data => data;
    public float R { get => r; set => r = value; }
    public float G { get => g; set => g = value; }
    public float B { get => b; set => b = value; }
    public float A { get => a; set => a = value; }
    public Attachment Attachment { get => attachment; set => attachment = value; }

    /// <summary>
    /// Sets only the setup colour; spine-csharp's Slot.SetToSetupPose also puts back the slot's
    /// setup attachment, which here only Skeleton.SetSlotsToSetupPose does.
    /// </summary>
    public void SetToSetupPose() { r = data.r; g = data.g; b = data.b; a = data.a; }
  }

  public class Skeleton {
    public readonly SkeletonData data;
    public readonly ExposedList<Slot> slots = new ExposedList<Slot>();
    public Skin skin;
    public float r = 1, g = 1, b = 1, a = 1;

    /// <summary>
    /// Builds only slots from the data, whereas spine-csharp's Skeleton also builds bones and
    /// constraints.
    /// </summary>
    public Skeleton(SkeletonData data) {
      this.data = data;
      foreach (var sd in data.slots) slots.Add(new Slot(sd));
      SetSlotsToSetupPose();
    }

    public ExposedList<Slot> Slots => slots;

    public void SetSlotsToSetupPose() {
      foreach (var s in slots) {
        s.SetToSetupPose();
        s.attachment = s.data.attachmentName == null ? null : GetAttachment(s.data.index, s.data.attachmentName);
      }
    }

    public Attachment GetAttachment(int slotIndex, string attachmentName) =>
      skin?.GetAttachment(slotIndex, attachmentName) ?? data.defaultSkin?.GetAttachment(slotIndex, attachmentName);

    public Slot FindSlot(string slotName) { foreach (var s in slots) if (s.data.name == slotName) return s; return null; }

    public void SetSkin(string skinName) {
      var s = data.FindSkin(skinName);
      if (s == null) throw new System.ArgumentException("Skin not found: " + skinName, nameof(skinName));
      SetSkin(s);
    }

    public void SetSkin(Skin newSkin) {
      if (newSkin != null) {
        if (skin != null) newSkin.attachAll(this, skin);
        else
          foreach (var s in slots) {
            if (s.data.attachmentName == null) continue;
            var a = newSkin.GetAttachment(s.data.index, s.data.attachmentName);
            if (a != null) s.attachment = a;
          }
      }
      skin = newSkin;
    }
  }

  /// <summary>
  /// Holds only a name and a duration, unlike spine-csharp's Animation, which also carries the
  /// timelines that pose a skeleton.
  /// </summary>
  public class Animation {
    public readonly string name;
    public readonly float duration;
    public Animation(string name, float duration) { this.name = name; this.duration = duration; }
  }
}
