// Stand-in for Unity's BaseEventData: the base of what an input event carries.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }
}
