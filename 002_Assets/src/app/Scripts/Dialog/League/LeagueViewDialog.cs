/*
 * Builds a scrolling list of league rooms: a top element, one element per league template ordered
 * from highest tier to lowest, then a bottom element, all parented under Content in that order.
 * Each room element gets its template, the next lower template's CityPath and the shared info
 * popup. If PlayAnims was called before Start, the rooms around the player's current tier animate.
 * The list is then tweened to a scroll position derived from that tier.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;
using pelvotro.pangolin.config;

public class LeagueViewDialog : BaseDialog
{
    [SerializeField]
    private GameObject Content;
    [SerializeField]
    private GameObject LeagueElementPrefab;
    [SerializeField]
    private GameObject LeagueBottomElementPrefab;
    [SerializeField]
    private GameObject LeagueTopElementPrefab;
    [SerializeField]
    private ScrollRect ScrollRect;
    [SerializeField]
    public LeagueViewInfo InfoPopup;

    bool ShouldPlayAnims;

    protected override void Start()
    {
        base.Start();

        // Copies the configured list into a new one, so sorting here leaves the config data's
        // order unchanged.
        var templates = new List<LeagueRoomTemplate>(GameConfigHandler.Instance.Data.LeagueRoomDatabase);

        // names are funny because it's the other way around
        // higher index is closer to top.
        // bigger is better.
        templates.Sort((LeagueRoomTemplate lhs, LeagueRoomTemplate rhs) => {
            return rhs.Tier.CompareTo(lhs.Tier);
        });

        var currentLeague = App.Instance.Profile.LeagueTier;

        GameObject go = GameObject.Instantiate(LeagueTopElementPrefab);
        go.transform.SetParent(Content.transform, false);

        for (int i = 0; i < templates.Count; ++i)
        {
            var template = templates[i];

            go = GameObject.Instantiate(LeagueElementPrefab);
            go.transform.SetParent(Content.transform, false);

            var element = go.GetComponent<LeagueElement>();
            var nextTemplate = i + 1 < templates.Count ? templates[i + 1] : null;
            // The lowest tier has no following template, so it gets CityPath 1.
            element.Init(template, (nextTemplate != null) ? nextTemplate.CityPath : 1, InfoPopup);

            // With the player now at tier 4, tier 3 plays the defeat animation and tier 4 the
            // promote animation, and all others stay still.
            if (this.ShouldPlayAnims)
            {
                if (template.Tier + 1 == currentLeague)
                {
                    element.PlayDefeatAnimation();
                }
                else if (template.Tier == currentLeague)
                {
                    element.PlayPromoteAnimation();
                }
            }
        }

        go = GameObject.Instantiate(LeagueBottomElementPrefab);
        go.transform.SetParent(Content.transform, false);

        // Eleven templates at tier 3 give 1 / 12.8 * 2 ≈ 0.156. Tier 1 gives 0, the bottom of a
        // ScrollRect, and Clamp01 keeps high tiers at or below 1, the top.
        var targetPos = Mathf.Clamp01(1f / (templates.Count + 1.8f) * (currentLeague - 1));
        DOTween.To(
            () => { return this.ScrollRect.verticalNormalizedPosition; }
        , (float x) => {
            this.ScrollRect.verticalNormalizedPosition = x;
        }, targetPos, 0.3f).SetEase(Ease.InOutQuad);
    }

    /// <summary>
    /// The flag is only read in Start, so this must be called before the dialog's first frame to
    /// have any effect.
    /// </summary>
    internal void PlayAnims()
    {
        this.ShouldPlayAnims = true;
    }

    protected override bool CanCloseFromEscKey
    {
        get { return true; }
    }
}
