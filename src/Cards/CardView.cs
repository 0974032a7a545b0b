/*
 * A UI slot that shows one Card at a time, with its name, cost, art and selection colour, plus a
 * charge bar updated every frame. SetData rebinds the slot and sets the card's back-reference,
 * which lets Card.StartCharge reveal the bar. Update ends the charge once the charge time has
 * passed.
 */
using Abilities;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UX;
using UnityEngine.AddressableAssets;
using System;

namespace Cards
{
    public class CardView : MonoBehaviour
    {
        [SerializeField] CanvasGroup canvasGroup;

        [SerializeField] TMP_Text nameTxt;
        [SerializeField] Image entityImg;
        [SerializeField] Button infoBtn;
        [SerializeField] Button useBtn;
        [SerializeField] GameObject overlay;

        [SerializeField] CurrencyView costView;

        [Space]
        [SerializeField] GameObject chargeElement;
        [SerializeField] Image chargeFill;

        // selection
        [Header("Selection")]
        [SerializeField] Image selectedSignal;
        [SerializeField] Color selectedSignalColor = Color.cyan;
        [SerializeField] Color unSelectedSignalColor = Color.green;

        //! data
        public Card Card { get; set; }

        void Awake()
        {
            useBtn.onClick.AddListener(OnUse);
            infoBtn.onClick.AddListener(ShowInfo);
        }

        public void SetData(Card card)
        {
            // Clearing the previous card's back-reference stops that card from driving a view that
            // now shows a different card.
            if (Card != null) // Clear old reverse ref
                Card.View = null;
            Card = card;
            Card.View = this;
            nameTxt.SetText($"{Card.id}");
            costView.Set(Card.Config.cost);
            // A card that is still charging keeps its bar visible when it is bound to this view
            // again.
            chargeElement.SetActive(card.Charging);
            LoadArt();
            RefreshSelectSignal();
        }

        void Update()
        {
            if (Card == null)
                return;
            if (Card.Charging)
            {
                var charged = Time.time - Card.ChargeStart;
                // Example: with a charge of 5 and 2.5 seconds elapsed, the bar is half full.
                chargeFill.fillAmount = charged / Card.Config.charge;
                // A charge of zero or less ends on the first frame.
                if (charged >= Card.Config.charge || Card.Config.charge <= 0)
                {
                    Card.EndCharge();
                    chargeElement.SetActive(false);
                    // Card.EndCharge has already recomputed CanUse; this call applies the result
                    // to the overlay and the canvas group.
                    UpdateUsable();
                }
            }
        }

        public void EnableCharge()
        {
            chargeElement.SetActive(true);
            UpdateUsable();
        }

        /// <summary>
        /// async void means a load that fails cannot be awaited or caught. A late load for a card
        /// this view no longer shows is dropped.
        /// </summary>
        async void LoadArt()
        {
            var card = Card;
            // The art is looked up at the address art_ plus the card id.
            var sprite = await Addressables.LoadAssetAsync<Sprite>($"art_{card.id}");
            if (Card == card)
                entityImg.sprite = sprite;
        }

        #region ==========Actions==============
        void OnUse()
        {
            RequestSelect();
        }

        /// <summary>
        /// The info button does the same as the use button: both select the card, and CardPanel
        /// starts placing or casting it at once.
        /// </summary>
        void ShowInfo()
        {
            RequestSelect();
        }
        #endregion

        #region ==========Select==============
        public void RefreshSelectSignal()
        {
            // Compares by reference, so only the exact Card instance that is selected lights this
            // slot.
            if (CardPanel.Main.SelectedCard == Card)
                OnSelect();
            else
                OnUnSelect();
        }

        void RequestSelect()
        {
            CardPanel.Main.Select(Card);
        }

        public void OnSelect()
        {
            selectedSignal.color = selectedSignalColor;
        }
        public void OnUnSelect()
        {
            selectedSignal.color = unSelectedSignalColor;
        }
        #endregion

        public void UpdateUsable()
        {
            if (Card == null)
                return;
            // An unusable card gets the overlay and a non-interactable canvas group, which blocks
            // both of its buttons.
            overlay.SetActive(!Card.CanUse);
            canvasGroup.interactable = Card.CanUse;
        }
    }
}
