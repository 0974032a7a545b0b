/*
 * A tab button for one entity type: clicking it asks CardPanel.Main to switch to that type, and
 * Refresh makes the button non-interactable while its tab is the current one.
 */
using Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Cards
{
    public class CardTabButton : MonoBehaviour
    {
        public EntityType type;
        [SerializeField] Button button;
        [SerializeField] Image image;

        void Awake()
        {
            button.onClick.AddListener(RequestSwitch);
        }

        void RequestSwitch()
        {
            CardPanel.Main.SwitchTab(type);
        }

        public void Refresh()
        {
            var disable = CardPanel.Main.CurrentTab == type;
            button.interactable = !disable;
        }
    }
}
