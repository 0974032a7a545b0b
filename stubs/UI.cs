// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events) and TextMeshPro (TMPro),
// not the real libraries. The host points at a UI object; a left click on it reaches a Button's onClick only
// if the button is active, interactable and every CanvasGroup above it is interactable.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(call => call());
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent onClick { get; } = new();
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        GameObject pointed;

        void OnEnable() => current = this;

        /// <summary>The host points at a UI object, or at none.</summary>
        public void Point(GameObject target) => pointed = target;

        public bool IsPointerOverGameObject() => pointed && pointed.activeInHierarchy;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            if (IsPointerOverGameObject()) raycastResults.Add(new RaycastResult { gameObject = pointed });
        }

        void Update()
        {
            if (!Input.GetMouseButtonUp(0) || !IsPointerOverGameObject()) return;
            var button = pointed.GetComponent<Button>();
            if (!button || !button.isActiveAndEnabled || !button.interactable) return;
            for (var t = button.transform; t; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is { interactable: false }) return;
            button.onClick.Invoke();
        }
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
        public void SetText(string value) => text = value;
    }
}
