/*
 * A scene singleton holding the battle HUD references; it switches whether the canvas group
 * accepts input and writes the day counter.
 */
using Cores;
using UnityEngine;
using UnityEngine.UI;
using BehaviorDesigner;
using TMPro;
using UX;

namespace Cards
{
    public class UIManager : MonoBehaviour
    {
        public static UIManager Main;
        /// <summary>
        /// Needs an EventSystem in the scene.
        /// </summary>
        public static bool IsOverUI => UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
        public CanvasGroup canvas;
        public TipView tipView;
        public GameObject topBar, botBar;
        public Button cancelBtn;
        public TMP_Text dayTxt;

        void Awake()
        {
            Main = this;
        }

        public void EnableInteractable()
        {
            canvas.interactable = true;
        }
        public void DisableInteractable()
        {
            canvas.interactable = false;
        }
        public void UpdateDayText()
        {
            // Shown as current day over total days, for example 3/10.
            dayTxt.SetText($"{TDGame.Battle.CurrentDay}/{TDGame.Battle.TotalDays}");
        }
    }
}
