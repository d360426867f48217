// Stand-in for Unity's UIBehaviour: the base of UI components; its lifecycle messages can be overridden.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
