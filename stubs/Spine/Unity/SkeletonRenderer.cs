// Stand-in for spine-unity (Spine.Unity): the component holding a skeleton and building its mesh instruction each frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine.Unity {
  public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

  public interface ISkeletonAnimation {
    event UpdateBonesDelegate UpdateLocal;
    event UpdateBonesDelegate UpdateComplete;
    Skeleton Skeleton { get; }
  }

  public class SubmeshInstruction {
    public Material material;
  }

  public class SkeletonRenderer : MonoBehaviour {
    public delegate void InstructionDelegate(SmartMesh.Instruction instruction);

    public class SmartMesh {
      public class Instruction {
        public int vertexCount;
        public readonly ExposedList<Attachment> attachments = new ExposedList<Attachment>();
        public readonly ExposedList<SubmeshInstruction> submeshInstructions = new ExposedList<SubmeshInstruction>();
      }
    }

    public SkeletonDataAsset skeletonDataAsset;
    public string initialSkinName;
    public Skeleton skeleton;
    public bool valid;
    public readonly Dictionary<Material, Material> CustomMaterialOverride = new Dictionary<Material, Material>();
    public event InstructionDelegate GenerateMeshOverride;
    readonly SmartMesh.Instruction instruction = new SmartMesh.Instruction();

    public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

    public virtual void Awake() => Initialize(false);

    public virtual void Initialize(bool overwrite) {
      if (valid && !overwrite) return;
      valid = false;
      var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : null;
      if (data == null) return;
      if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>();
      if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
      skeleton = new Skeleton(data);
      if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
      valid = true;
    }

    // Lists the shown attachments in slot order, one submesh per run of the same material.
    public virtual void LateUpdate() {
      if (!valid || skeleton == null) return;
      var i = instruction;
      i.vertexCount = 0;
      i.attachments.Clear();
      i.submeshInstructions.Clear();
      for (var n = 0; n < skeleton.slots.Count; n++) {
        var a = skeleton.slots.Items[n].attachment;
        if (a == null) continue;
        var region = (a as RegionAttachment)?.RendererObject ?? (a as MeshAttachment)?.RendererObject;
        var m = (region as AtlasRegion)?.page.rendererObject as Material;
        if (m != null && CustomMaterialOverride.TryGetValue(m, out var over)) m = over;
        var last = i.submeshInstructions.Count > 0 ? i.submeshInstructions.Items[i.submeshInstructions.Count - 1] : null;
        if (last == null || last.material != m) i.submeshInstructions.Add(new SubmeshInstruction { material = m });
        i.vertexCount += a.vertexCount;
        i.attachments.Add(a);
      }
      if (GenerateMeshOverride != null) { GenerateMeshOverride(i); return; }
      // Every vertex stays at the origin and a new Mesh is made each frame; spine-unity fills in
      // positions, UVs, colours and triangles from the attachments and reuses its meshes.
      var mesh = new Mesh { vertices = new Vector3[i.vertexCount] };
      GetComponent<MeshFilter>().sharedMesh = mesh;
      GetComponent<MeshRenderer>().sharedMaterials = i.submeshInstructions.Select(s => s.material).ToArray();
    }
  }

  public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation {
    public AnimationState state;
    public bool loop;
    public float timeScale = 1;
    [SerializeField] string _animationName;
    public event UpdateBonesDelegate UpdateLocal, UpdateComplete;

    public string AnimationName {
      get => valid ? state.GetCurrent(0)?.Animation.name : _animationName;
      set {
        if (valid && AnimationName == value) return;
        _animationName = value;
        if (!valid) return;
        if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
        else state.SetAnimation(0, value, loop);
      }
    }

    public override void Initialize(bool overwrite) {
      if (valid && !overwrite) return;
      base.Initialize(overwrite);
      if (!valid) return;
      state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
      if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
    }

    public void Update() => Update(Time.deltaTime);

    public void Update(float deltaTime) {
      if (!valid) return;
      // No world transform is computed between UpdateLocal and UpdateComplete here, and skeleton
      // time is not advanced; spine-unity calls skeleton.Update before the state update and
      // skeleton.UpdateWorldTransform after UpdateLocal.
      state.Update(deltaTime * timeScale, deltaTime);
      state.Apply(skeleton);
      UpdateLocal?.Invoke(this);
      UpdateComplete?.Invoke(this);
    }
  }
}
