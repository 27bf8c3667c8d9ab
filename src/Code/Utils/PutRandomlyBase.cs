namespace Assets.Code.Utils
{
    using System.Collections.Generic;
    using com.beltelor.LORVARELLib.Components.Interfaces;
    using JetBrains.Annotations;
    using UnityEngine;

    /// <summary>
    /// Generates objects given the prefabs, random count and position.
    /// Note: objects are generated in random repeating sequence.
    /// </summary>
    [ExecuteInEditMode]
    public abstract class PutRandomlyBase : ReenableOnChange, IMB_OnEnable
    {
        public bool useFixedSeed;
        public int fixedSeed;

        [NotNull] public GameObject[] prefabs;
        public int count;

        public bool generateInEditMode = true;

        protected abstract void run();
        protected virtual void onEnable() {}
        protected virtual bool isValid() { return true; }

        public void OnEnable()
        {
            clean();
            if (Application.isEditor && !Application.isPlaying && !generateInEditMode) return;
            onEnable();
            if (isValid()) runBase();
        }

        private readonly List<GameObject> goList = new List<GameObject>();

        private void clean()
        {
            foreach (var go in goList)
            {
                destroySafe(go);
            }
            goList.Clear();
        }

        private Random.State prevState;
        const HideFlags flags =
            HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.DontSaveInEditor |
            HideFlags.NotEditable | HideFlags.DontSaveInBuild;

        void runBase()
        {
            // This is needed because you cant get random numbers inside of Directed Movement callbacks
            prevState = Random.state;

            // We need to have deterministic results even when computed in
            // the editor.
            if (useFixedSeed || Application.isEditor && !Application.isPlaying)
            {
                Random.InitState(fixedSeed);
            }

            run();

            // Set back the original random state, so that running this
            // script has no side effect on the random state.
            Random.state = prevState;
        }

        protected GameObject instantiate()
        {
            var prefab = prefabs[Random.Range(0, prefabs.Length)];

            // Save the current state
            var oldState = Random.state;
            // Use the saved state computed on the start of the loop
            Random.state = prevState;

            var go = Instantiate(prefab);

            // Save the resulting state
            prevState = Random.state;

            Random.state = oldState;

            go.transform.parent = transform;

            setFlags(go);

            goList.Add(go);
            return go;
        }

        static void setFlags(GameObject go)
        {
            if(Application.isEditor)
            {
                foreach (var t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.hideFlags = flags;
                }
            }
        }
    }
}
