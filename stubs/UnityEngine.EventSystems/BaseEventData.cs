// Stand-in for UnityEngine.EventSystems.BaseEventData: an event's data, tied to its EventSystem.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
