// Stand-in for Unity's UIBehaviour: the base of UI components; its lifecycle messages can be overridden.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }

        public virtual bool IsActive() => isActiveAndEnabled;

        /// The RectTransform (a plain Transform is made one, as every UI object has one).
        internal RectTransform Rect => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
    }
}
