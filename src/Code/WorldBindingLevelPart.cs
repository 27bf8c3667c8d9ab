/*
 * Holds per-world level data as an inspector-edited asset. It covers optional sounds for coins,
 * shaking, start and finish, and distance-based sound falloff. It also covers sprite-keyed hit and
 * drive sounds, tag-keyed splash particles and an optional screen dirt effect. Asset-swap tables
 * map string keys to arrays of sprites, prefabs, terrain materials or sounds. Most members are
 * plain public fields, and inspector attributes group and show them under the section names held
 * in the constants.
 */
using System;
using System.Collections.Generic;
using Assets.Code.GamePlugins;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using AdvancedInspector;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;

namespace Assets.Code
{
    /// <summary>
    /// Lets a world background be set either as one sprite or as a prefab; the override only
    /// supplies the inspector label for the sprite choice.
    /// </summary>
    [System.Serializable]
    public class WorldBackgroundBinding : UnityEither<Sprite, GameObject> {
        protected override Description isADescription { get; } =
            new Description("Single Sprite");
    }

    [AdvancedInspector.AdvancedInspector]
    public class WorldBindingLevelPart : ScriptableObject 
        
    {
        /// <summary>
        /// These strings are the group headings passed to the Group attributes, so fields that
        /// share a constant appear together in the inspector.
        /// </summary>
        const string GROUP_SOUNDS = "Sounds";
        const string GROUP_PARTICLES = "Particles";
        const string GROUP_BATCH_ADD = "Batch add to levels";
        const string GROUP_ASSET_SWAP = "Asset swap";

        [Group(GROUP_SOUNDS, Description = "All sounds are optional")]
        public SoundInfo customCoinSound;
        [Group(GROUP_SOUNDS, Description = "All sounds are optional")]
        public SoundInfo carShakeSound;
        [Group(GROUP_SOUNDS, Description = "All sounds are optional")]
        public SoundInfo finishSound;
        [Group(GROUP_SOUNDS, Description = "All sounds are optional")]
        public SoundInfo startSound;
        /// <summary>
        /// Through the useSoundEffectDistance property, this flag controls whether
        /// soundDistanceCurve and soundMaxDistance are shown.
        /// </summary>
        [Group(GROUP_SOUNDS)]
        public bool useSoundEffectPlayerDistance;
        [Group(GROUP_SOUNDS)] [Inspect("useSoundEffectDistance")]
        public AnimationCurve soundDistanceCurve;
        [Group(GROUP_SOUNDS)]
        public UnityEngine.Audio.AudioMixerGroup carAudioGroup;

        /// <summary>
        /// Exists so the Inspect attributes can refer to the flag by this name; it adds no logic of
        /// its own.
        /// </summary>
        bool useSoundEffectDistance { get { return useSoundEffectPlayerDistance; } }

        /// <summary>
        /// FormerlySerializedAs lets assets saved under the name screenDirtOpt still load into this
        /// private field, which is exposed read-only below.
        /// </summary>
        [FormerlySerializedAs("screenDirtOpt"), Group(GROUP_PARTICLES)] 
        [SerializeField]
        ScreenDirtOption _screenDirtOpt;

        public ScreenDirtOption screenDirtOpt { get { return _screenDirtOpt; } }

        /// <summary>
        /// The empty non-generic subclasses give the serializer and inspector a concrete type for
        /// each generic container used here.
        /// </summary>
        [Serializable, Expandable]
        public class ScreenDirtOption : UnityOption<ScreenDirtData>{ } 

        [System.Serializable]
        public class SpriteArrayDictionary : UDictionary<string, SpriteArray> {}
        /// <summary>
        /// Each asset-swap table starts as an empty instance rather than null, so new assets can be
        /// read without a null check.
        /// </summary>
        [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
        public SpriteArrayDictionary assetSwapSprites = new SpriteArrayDictionary();

        [System.Serializable]
        public class PrefabArrayDictionary : UDictionary<string, PrefabArray> {}
        [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
        public PrefabArrayDictionary assetSwapPrefabs = new PrefabArrayDictionary();

        [System.Serializable]
        public class Ferr2DMatArrayDictionary : UDictionary<string, Ferr2DMatArray> { }
        [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
        public Ferr2DMatArrayDictionary assetSwapFerrMat = new Ferr2DMatArrayDictionary();


        [System.Serializable]
        public class SoundInfoArrayDictionary : UDictionary<string, SoundInfoArray> { }
        [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
        public SoundInfoArrayDictionary assetSwapSoundInfo = new SoundInfoArrayDictionary();

        /// <summary>
        /// Each entry pairs a sprite with the one-shot sound used for it.
        /// </summary>
        [Group(GROUP_SOUNDS)]
        public List<HitSoundData> hitSoundData = new List<HitSoundData>();
        /// <summary>
        /// Like hitSoundData, but each sprite is matched with a continuous sound.
        /// </summary>
        [Group(GROUP_SOUNDS)]
        public List<DriveSoundData> driveSoundData = new List<DriveSoundData>();
        /// <summary>
        /// Defaults to 50 and, like the curve, is shown only when distance-based sound is enabled.
        /// </summary>
        [Group(GROUP_SOUNDS)] [Inspect("useSoundEffectDistance")]
        public float soundMaxDistance = 50f;

        /// <summary>
        /// Matches objects by tag to a particle prefab and a multiplier for the emit count.
        /// </summary>
        [Group(GROUP_PARTICLES)]
        public List<SplashParticleData> splashParticles = new List<SplashParticleData>();

        [System.Serializable]
        [Expandable]
        public class HitSoundData {
            public Sprite sprite;
            public SoundInfo sound;
        }

        [System.Serializable]
        [Expandable]
        public class DriveSoundData
        {
            public Sprite sprite;
            public ContinuousSoundInfo sound;
        }

        [System.Serializable]
        [Expandable]
        public class SplashParticleData
        {
            /// <summary>
            /// Shows the string as a tag picker in the inspector, not as free text.
            /// </summary>
            [TextField(TextFieldType.Tag)]  
            public string tag;
            public GameObject particle;
            /// <summary>
            /// Starts at 1 so a new entry keeps the emit count as it is until someone changes it.
            /// </summary>
            public float emitCountMultiplier = 1f;
        }

        /// <summary>
        /// Each struct wraps a plain array so it can serve as a dictionary value; NotNull marks
        /// that the array is expected to be set.
        /// </summary>
        [System.Serializable]
        public struct SpriteArray {
            [Collection(AlwaysExpanded = true), NotNull]
            public Sprite[] array;
        }

        [System.Serializable]
        public struct PrefabArray {
            [Collection(AlwaysExpanded = true), NotNull]
            public GameObject[] array;
        }

        [System.Serializable]
        public struct Ferr2DMatArray {
            [Collection(AlwaysExpanded = true), NotNull]
            public Ferr2DT_TerrainMaterial[] array;
        }

        [System.Serializable]
        public struct SoundInfoArray
        {
            [Collection(AlwaysExpanded = true), NotNull]
            public SoundInfo[] array;
        }
    }
}
