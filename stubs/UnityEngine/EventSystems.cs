// Stands in for UnityEngine.EventSystems (imported by the scripts; only the current event system is kept).
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
    }
}
