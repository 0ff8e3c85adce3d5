/*
 * Builds the boost palette in Start, with one RaceBoostActionable per enabled template, sorted by
 * order. Each item gets a delay one interval longer than the last, so their entrances stagger. As
 * a session observer, it also registers a check with the reward handler. That check suppresses
 * notifications while the session state is at or before Playing, and OnDestroy unregisters it.
 */
using System;
using System.Linq;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using UnityEngine;

namespace UI.HUD.RaceBoost
{
    public class RaceBoostPalette : MonoBehaviour, IGameSessionObserver
    {
        [SerializeField] private RaceBoostActionable boostPrefab;
        [SerializeField] private RectTransform boostsContainer;
        [SerializeField] private float delayInterval = 0.12f;

        private PlayerProfile player;
        private RaceBoostTemplate[] raceBoostTemplates;

        private void Awake()
        {
            // Falls back to this object's own transform, which must then be a RectTransform.
            if (!boostsContainer)
            {
                boostsContainer = (RectTransform) this.transform;
            }
        }

        private void Start()
        {
            Setup(App.Instance.Profile, GameConfigHandler.Instance.Data.RaceBoostTemplates
                .Where(r => r.enabled).OrderBy(r => r.order).ToArray());
        }

        private Func<bool> areNotificationsSuppressed;
        private GameSessionModel gameSession;

        void IGameSessionObserver.SetGameSession(GameSessionModel gameSession)
        {
            this.gameSession = gameSession;
            // The delegate is created once and reused, so the Contains check stops duplicates and
            // Remove finds the same instance.
            this.areNotificationsSuppressed = this.areNotificationsSuppressed ?? AreNotificationsSuppressed;
            if (!App.Instance.RewardHandler.NotificationSuppressants.Contains(this.areNotificationsSuppressed))
            {
                App.Instance.RewardHandler.NotificationSuppressants.Add(this.areNotificationsSuppressed);
            }
        }

        private void OnDestroy()
        {
            if (this.areNotificationsSuppressed != null)
            {
                App.Instance.RewardHandler.NotificationSuppressants.Remove(this.areNotificationsSuppressed);
            }
        }

        private bool AreNotificationsSuppressed()
        {
            // The comparison uses enum order. With no session set, notifications are not
            // suppressed.
            return this.gameSession != null && this.gameSession.State <= GameSessionModel.GameState.Playing;
        }

        public void Setup(PlayerProfile player, RaceBoostTemplate[] raceBoostTemplates)
        {
            this.player = player;
            this.raceBoostTemplates = raceBoostTemplates;
            Refresh();
        }

        void Refresh()
        {
            // Existing children are destroyed before rebuilding. Three boosts get delays of 0,
            // 0.12 and 0.24 with the default interval, and each one logs an analytics view.
            boostsContainer.DestroyChildren(false);
            var delay = 0f;

            foreach (var boostTemplate in raceBoostTemplates)
            {
                var newBoost = Instantiate(boostPrefab, boostsContainer);
                newBoost.Setup(this.player, boostTemplate, delay);
                delay += delayInterval;

                PangolinAnalytics.TrackAppView("boost_upsell_" + boostTemplate.id);
            }
        }
    }
}
