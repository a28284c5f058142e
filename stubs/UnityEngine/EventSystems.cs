// Stand-in for Unity's UnityEngine.EventSystems (engine stand-in, not the real engine).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new();
        GameObject selected;

        public static EventSystem current => systems.Count > 0 ? systems[0] : null;
        public GameObject currentSelectedGameObject => selected;

        /// <summary>
        /// This sends no deselect or select events, unlike Unity's EventSystem.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        void OnEnable() => systems.Add(this);
        void OnDisable() => systems.Remove(this);
    }
}
