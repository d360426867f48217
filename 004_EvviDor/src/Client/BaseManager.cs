/*
 * Base for client managers: it stores the GameController it is given and offers empty OnInit,
 * OnUpdate and OnDestroy hooks for subclasses to override.
 */
namespace EvviDor.Client
{
    public class BaseManager
    {
        protected GameController controller;

        public BaseManager(GameController controller)
        {
            this.controller = controller;
        }

        public virtual void OnInit()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}
