/*
 * A card panel that keeps one card list per entity type and shows the current tab's list a page at
 * a time through a fixed set of card views. SwitchTab picks the list and resets to page 1.
 * ViewPage fills DisplayCards, and ReloadCardUIs binds the views and refreshes usability. A
 * selected card goes straight to EntityPlacer, and the selection is then cleared. Other classes
 * reach the panel through the static Main, which is set in Awake.
 */
using Blesses;
using Cores;
using Entities;
using System.Collections.Generic;
using UnityEngine;

namespace Cards
{
    public class CardPanel : MonoBehaviour
    {
        public static CardPanel Main;
        [SerializeField] List<CardView> cardViews = new List<CardView>();

        public EntityType CurrentTab { get; private set; }
        [Header("Tabs")]
        [SerializeField] List<CardTabButton> tabButtons;

        /// <summary>
        /// Pages are numbered from 1, and maxPage is 0 when the current list is empty.
        /// </summary>
        public int currentPage, maxPage;
        bool CanNextPage => currentPage < maxPage;
        bool CanPreviousPage => currentPage > 1;

        UX.ErrorContext _errorContext;

        void ViewPage(int page)
        {
            currentPage = page;
            DisplayCards.Clear();
            for (int i = 0; i < cardViews.Count; i++)
            {
                // Example: with 3 views on page 2, slots 0 to 2 map to list indices 3 to 5, and
                // any index past the end of the list leaves its slot empty.
                var index = (currentPage - 1) * cardViews.Count + i;
                if (index < _currentCards.Count)
                    DisplayCards.Add(_currentCards[index]);
            }
            ReloadCardUIs();
        }

        public void SwitchTab(EntityType type, bool forceSwitch = false)
        {
            // forceSwitch skips this check, so the same tab's list is read again and the page is
            // rebuilt.
            if (!forceSwitch && CurrentTab == type)
                return;
            CurrentTab = type;

            _currentCards = GetCards(CurrentTab);
            // Example: 7 cards over 3 views gives ceil(2.33) = 3 pages, and the last page holds
            // one card.
            maxPage = Mathf.CeilToInt((float)_currentCards.Count / cardViews.Count);
            foreach (var button in tabButtons)
                button.Refresh();
            ViewPage(1);
        }

        void ReloadCardUIs()
        {
            for (int i = 0; i < cardViews.Count; i++)
            {
                var exist = i < DisplayCards.Count;
                // A view with no card on this page is hidden but not cleared, so it still holds
                // its previous Card.
                cardViews[i].gameObject.SetActive(exist);
                if (exist)
                {
                    var card = DisplayCards[i];
                    cardViews[i].SetData(card);
                }
            }
            RecalculateUsable();
        }

        [Space]
        public List<Card> SelectedCards = new List<Card>();

        #region ==========Cards==============
        [Space]
        public List<Card> HeroCards = new List<Card>();
        public List<Card> MinionCards = new List<Card>();
        public List<Card> TowerCards = new List<Card>();
        public List<Card> SpecialsCards = new List<Card>();
        public List<Card> TrapCards = new List<Card>();
        public List<Card> SpellCards = new List<Card>();
        public List<Card> EnemiesCards = new List<Card>();
        public List<Card> DisplayCards = new List<Card>();
        #endregion

        /// <summary>
        /// Holds the same list instance that GetCards returns, not a copy.
        /// </summary>
        public List<Card> _currentCards = new List<Card>();
        readonly List<Card> _emptyCards = new List<Card>();

        void Awake()
        {
            Main = this;
        }

        #region ==========Execute==============
        void ShowCommand()
        {
            ExecuteCommand();
        }

        void ExecuteCommand()
        {
            // Spells are cast, and every other type is placed as an entity.
            if (SelectedCard.type == EntityType.Spell)
                EntityPlacer.Main.StartCast(SelectedCard);
            else
                EntityPlacer.Main.StartPlace(SelectedCard);
            // Clearing the selection at once lets the same card be selected again, because Select
            // ignores a card that is already selected.
            UnSelect();
            RecalculateUsable();
        }

        public void RecalculateUsable()
        {
            // Only cards on the visible page get CanUse recomputed; cards on other pages or tabs
            // keep their last value until they are shown.
            foreach (var card in DisplayCards)
            {
                card.RecalculateUsable();
            }
            foreach (var view in cardViews)
                view.UpdateUsable();
        }
        #endregion

        #region ==========Selection==============
        void RefreshSelectSignal()
        {
            foreach (var view in cardViews)
                view.RefreshSelectSignal();
        }
        Card _selectedCard;
        public Card SelectedCard {
            get => _selectedCard;
            private set {
                _selectedCard = value;
                IsSelecting = _selectedCard != null;
            }
        }
        public bool IsSelecting { get; private set; }

        public void Select(Card card)
        {
            if (SelectedCard == card)
                return;
            SelectedCard = card;
            RefreshSelectSignal();
            ShowCommand();
        }

        public void UnSelect()
        {
            SelectedCard = null;
            RefreshSelectSignal();
            SelectHandler.Main.StopFocusUIs();
        }
        #endregion

        public void OnPlace(Card card)
        {
            // Takes the card's cost out of battle gold, then re-checks which visible cards are
            // still affordable.
            TDGame.Battle.Gold -= card.Config.cost;
            Main.RecalculateUsable();
        }

        List<Card> GetCards(EntityType type)
        {
            switch (type)
            {
                case EntityType.Hero:
                    return HeroCards;
                case EntityType.Minion:
                    return MinionCards;
                case EntityType.Tower:
                    return TowerCards;
                case EntityType.Special:
                    return SpecialsCards;
                case EntityType.Trap:
                    return TrapCards;
                case EntityType.Spell:
                    return SpellCards;
                case EntityType.Monster:
                    return EnemiesCards;
            }
            // Any type without its own list gets one shared empty list, which shows no cards.
            return _emptyCards;
        }
    }
}
