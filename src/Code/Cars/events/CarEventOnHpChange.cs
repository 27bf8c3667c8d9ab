/*
 * Base for components that react when a car's hit points change.
 */
using AdvancedInspector;

namespace Code.Cars.events {
    public abstract class CarEventOnHpChange : ComponentMonoBehaviour {
        public abstract void onHpChanged(uint newHp);
    }
}
