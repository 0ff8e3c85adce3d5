    /*
     * Shows a mission rank's star progress as a hex grid of star elements plus a row of reward
     * symbols. Init stores a profile and, if asked, calls Refresh with the profile's mission rank
     * and MissionStars count. Refresh destroys and rebuilds both child sets. AddStar then fills
     * stars one at a time, using CurrentCount as an index into Elements, so it depends on a prior
     * Refresh.
     */
    using pelvotro.pangolin.config;
    using pelvotro.pangolin.ui;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;


    public class MissionStarWidget : MonoBehaviour
    {
        public HexLayoutGroup Content;
        public Text Title;
        public MissionStarElement ElementPrefab;
        public PlayerProfile Profile;
        public RectTransform TransitionRoot;
        public Transform RewardsRoot;
        public ResourceSymbol RewardElementPrefab;
        public bool AutoInit;
        /// <summary>
        /// Star elements in creation order: index i is the i-th star.
        /// </summary>
        private List<MissionStarElement> Elements = new List<MissionStarElement>();

        public int CurrentCount { get; private set; }

        public int CurrentMax { get; private set; }

        public Vector2 StartAnchorPos { get; private set; }
        protected void Awake()
        {
            // Awake runs before Start, so this position is recorded before Init can rebuild
            // anything.
            this.StartAnchorPos = this.TransitionRoot.anchoredPosition;
        }

        protected void Start()
        {
            // Without AutoInit, only the profile is stored and nothing is built.
            this.Init(App.Instance.Profile, this.AutoInit);
        }

        public void Init(PlayerProfile profile, bool refresh = false)
        {
            this.Profile = profile;
            if (refresh)
            {
                this.Refresh(this.Profile.Missions.MissionRank, this.Profile.Resources.Get(ResourceType.MissionStars));
            }
        }

        public void Refresh(MissionRankTemplate template, int starCount)
        {
            // Clearing the list along with destroying the children keeps Elements matching the
            // visible stars.
            this.Elements.Clear();
            this.Content.gameObject.DestroyChildren();
            this.Title.text = template.name;
            this.CurrentCount = starCount;
            this.CurrentMax = template.starCount;
            // For more than five stars, columns are max/2 + 1, so 7 stars give 4 columns;
            // otherwise the layout's current MaxColumns is kept.
            if (this.CurrentMax > 5)
            {
                this.Content.MaxColumns = (this.CurrentMax / 2) + 1;
            }

            for (int i = 0; i < this.CurrentMax; i++)
            {
                MissionStarElement element = Instantiate(this.ElementPrefab, this.Content.transform, false);
                // Stars below the earned count are filled, so 3 earned of 5 fills indices 0–2.
                element.Set(i < this.CurrentCount);
                this.Elements.Add(element);
            }

            this.RewardsRoot.gameObject.DestroyChildren();
            for (int i = 0; i < template.Rewards.Length; i++)
            {
                var element = Instantiate(RewardElementPrefab, RewardsRoot, false);
                if (element != null)
                {
                    element.Set(template.Rewards[i].type, template.Rewards[i].amount, 0, 0);
                }
            }
        }

        public void AddStar()
        {
            // At CurrentMax, further calls do nothing; the post-increment fills the star at the
            // old count, so a count of 2 fills Elements[2] and becomes 3.
            if (this.CurrentCount < this.CurrentMax)
            {
                this.Elements[this.CurrentCount++].Set(true, true);
            }
        }
    }
