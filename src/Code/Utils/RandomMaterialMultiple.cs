/*
 * Applies one material, chosen once in the base Awake, as the shared material of every renderer
 * listed in targets.
 */
namespace Assets.Code.Utils
{
    using com.beltelor.LORVARELLib.Extensions;
    using com.beltelor.LORVARELLib.Logger;
    using UnityEngine;

    public class RandomMaterialMultiple : RandomOnAwake<Material>
    {
        [SerializeField] private Renderer[] targets;

        public override void Awake() {
            base.Awake();
            // Runs after base.Awake, so the choice has already been applied by the time an empty
            // list is reported.
            if (targets.isEmpty() && Log.d.isWarn()) Log.d.warn(nameof(RandomMaterialMultiple) + "#" + nameof(targets) + " is empty on game object '" + name + "'");
        }

        protected override void setChoice(Material a) {
            foreach(var target in targets) target.sharedMaterial = a;
        }
    }
}
