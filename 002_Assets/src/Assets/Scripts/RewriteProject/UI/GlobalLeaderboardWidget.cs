/*
 * Shows a lazily loaded window of the global leaderboard inside a scroll view, plus two pinned
 * copies of the player's own row. Rows are kept in entries, and topIndex is the global index of
 * the first one, so bottomIndex is one past the last; every add or remove must keep that pair
 * consistent. Each frame, Update reads the scroll position and velocity. When connected and no
 * fill coroutine is running, it starts FillBelow or FillAbove, which fetch pages through the
 * shared model and add rows one at a time. It also prunes at most one row from each end once a row
 * drifts far off screen. Bus events update single rows and the player's own row, and a pinned copy
 * shows when the player's real row is past that side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using pelvotro.utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
    
    public class GlobalLeaderboardWidget : MonoBehaviour
    {
        [SerializeField] 
        private LeaderboardElement LeaderboardBossElement;
        
        /// <summary>
        /// Rows requested per fetch, and the number of pooled instances made up front.
        /// </summary>
        private int fetchPageSize = 25;
        
        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private RectTransform leaderboardContent;
        
        [SerializeField]
        private LeaderboardElement elementPrefab;
        
        /// <summary>
        /// Lets a given rank use its own prefab; see SpawnLeaderboardElement.
        /// </summary>
        [Serializable]
        private class SpecialElementPrefab
        {
            [SerializeField]
            internal LeaderboardElement elementPrefab;
            
            [SerializeField]
            internal int rank = 1;
        }
        
        [SerializeField]
        private SpecialElementPrefab[] specialElementPrefabs;

        [SerializeField]
        private LeaderboardElement myElementTop;

        [SerializeField]
        private LeaderboardElement myElementBottom;

        /// <summary>
        /// Load and prune distances, in multiples of the scroll view's height, measured from the
        /// view's local origin.
        /// </summary>
        [SerializeField]
        private float pagesAheadLoadThreshold = 2f;

        /// <summary>
        /// By default this is larger than the load threshold (3 against 2), so a row loaded 2
        /// heights away is not pruned until it is 3 away; this keeps rows from loading and
        /// unloading on alternate frames.
        /// </summary>
        [SerializeField]
        private float pagesBehindUnloadThreshold = 3f;

        /// <summary>
        /// Seconds of animation offset per global index; see StartAnimationOnItem.
        /// </summary>
        [SerializeField]
        private float carShowDelay = 0.16f;
        
        [SerializeField]
        private GameObject loadingIndicator;
        
        [SerializeField]
        private GameObject offlineIndicator;
        
        /// <summary>
        /// Loaded rows in rank order, the first at topIndex.
        /// </summary>
        [SerializeField]
        private List<LeaderboardElement> entries;
        
        /// <summary>
        /// Zero-based global index of entries[0]; the row at global index i shows rank i + 1.
        /// </summary>
        private int topIndex;
        
        private int bottomIndex => topIndex + entries.Count;

        /// <summary>
        /// Set while a fill or refresh coroutine runs; Update starts nothing new while it is true.
        /// </summary>
        private bool isFetching = false;

        private GameObjectPool pool;

        /// <summary>
        /// The row in the list that currently shows the player, or null when it is not loaded; used
        /// to place the pinned copies.
        /// </summary>
        private LeaderboardElement myElementInLeaderboard;

        private GlobalLeaderboardModel model;

        /// <summary>
        /// Time.time at the last enable, the zero point for animation phases.
        /// </summary>
        private float showTime;

        private void Awake()
        {
            // These bus listeners are registered with this GameObject; the network listener is
            // added separately in OnEnable.
            App.Instance.Bus.AddListener<PlayerDetailsChangedEvent>(OnProfileDetailsChanged, gameObject);
            App.Instance.Bus.AddListener<GlobalLeaderboardEntryUpdated>(HandleEntryUpdated, gameObject);
            App.Instance.Bus.AddListener<GlobalLeaderboardMyPositionChanged>(HandleMyPositionChanged, gameObject);

            if (!pool)
            {
                GameObject newPool = new GameObject("GlobalLeaderboardPool", typeof(GameObjectPool));
                pool = newPool.GetComponent<GameObjectPool>();
                pool.PrePool(elementPrefab.gameObject, fetchPageSize);
            }

            // The pinned rows start hidden until the player's position is known.
            GameObjectUtils.SetActiveIfExists(myElementTop, false);
            GameObjectUtils.SetActiveIfExists(myElementBottom, false);
            
            model = App.Instance.GlobalLeaderboard;
            
            UpdateNetworkStatusDisplay();
        }

        private void OnEnable()
        {
            showTime = Time.time;
            
            UpdateNetworkStatusDisplay();

            // Paired with the removal in OnDisable, so network changes only redraw the indicators
            // while the widget is enabled.
            App.Instance.Bus.AddListener<NetworkStateChange>(HandleNetworkStateChange);
            
            var model = App.Instance.GlobalLeaderboard;
            // Only a filled list is fetched again; an empty one is loaded by Update through
            // FillBelow anyway.
            if (model.ShouldExpireCache() && entries.Count > 0)
            {
                model.ClearCache();
                StartCoroutine(RefreshAll());
            }
        }

        private void OnDisable()
        {
            App.Instance.Bus.RemoveListener<NetworkStateChange>(HandleNetworkStateChange);
            // Clears the flag in case a fill coroutine was stopped partway by deactivation, which
            // would otherwise block loading in Update after the widget is enabled again.
            isFetching = false;
        }

        private void HandleNetworkStateChange(NetworkStateChange change)
        {
            UpdateNetworkStatusDisplay();
        }

        private IEnumerator RefreshAll()
        {
            isFetching = true;

            NetworkManager network = App.Instance.Network;
            // Up to three connection attempts, with timeouts of 1, 2 and 3 seconds, stopping early
            // once connected.
            for (float timeout = 1f;  network.State != NetworkManager.NetworkState.Connected && timeout <= 3f; timeout++)
            {
                yield return network.TryConnectNow(timeout);
                // Unity's overloaded bool check is false once this widget is destroyed, so the
                // coroutine ends rather than touch a dead object.
                if (!this)
                {
                    yield break;
                }
            }

            if (network.State == NetworkManager.NetworkState.Connected)
            {
                // Fetches again the range now loaded; the rows themselves are not rewritten here.
                yield return App.Instance.CoroutineRunner.StartProfiledCoroutine("GlobalLeaderboard OnEnable refresh", model.FetchRange(topIndex, entries.Count));
                if (!this)
                {
                    yield break;
                }
            }

            isFetching = false;
        }

        private void UpdateNetworkStatusDisplay()
        {
            // With any rows, both indicators hide; with none, Disconnected shows the offline one
            // and any other state shows loading.
            bool hasEntries = entries.Any();
            bool isOffline = App.Instance.Network.State == NetworkManager.NetworkState.Disconnected;
            
            GameObjectUtils.SetActiveIfExists(offlineIndicator, !hasEntries && isOffline);
            GameObjectUtils.SetActiveIfExists(loadingIndicator, !hasEntries && !isOffline);
        }

        /// <summary>Called by the global event bus.  Updates entry data.</summary>
        private void HandleEntryUpdated(GlobalLeaderboardEntryUpdated update)
        {
            // Converts the global index to a list position. Example: topIndex 50 and globalIndex
            // 57 give position 7, which is set to rank 58; updates outside the window are dropped.
            int index = update.globalIndex - topIndex;
            if (index >= 0 && index < entries.Count)
            {
                LeaderboardElement entry = entries[index];
                entry.Set(update.globalIndex + 1, update.entry);
            }
        }
        
        private void OnProfileDetailsChanged(PlayerDetailsChangedEvent profile)
        {
            SetupMyElements(App.Instance.GlobalLeaderboard);
        }

        private void HandleMyPositionChanged(GlobalLeaderboardMyPositionChanged myPosition)
        {
            SetupMyElements(App.Instance.GlobalLeaderboard);
        }

        private void RefreshLeaderUI(pelvotro.pangolin.model.LeagueRoomEntryTO leader)
        {
            // Fills the boss element from the rank-1 entry's score, name and profile image.
            LeaderboardBossElement.SetForTopPlayer(leader.Score, LeaderboardUtil.GetName(leader), leader.PlayerInfo.ProfileImage);
        }

        private IEnumerator FillBelow()
        {
            isFetching = true;

            // Each pass fetches one page starting at bottomIndex, then appends its rows until the
            // list reaches far enough ahead.
            while (ShouldFillBelow())
            {
                if (fetchPageSize <= 0)
                {
                    break;
                }

                yield return App.Instance.CoroutineRunner.StartProfiledCoroutine("GlobalLeaderboard FillBelow", model.FetchRange(bottomIndex, fetchPageSize));
                if (!this)
                {
                    yield break;
                }

                string myClide = App.Instance.Profile.GetServerOrLocalClide();
                // A null or empty range ends the loop, which covers both the end of the data and a
                // fetch that returned nothing.
                List<LeagueRoomEntryTO> newEntries = model.GetRange(bottomIndex, fetchPageSize);
                if (newEntries != null && newEntries.Count > 0)
                {
                    foreach (LeagueRoomEntryTO newEntry in newEntries)
                    {
                        // bottomIndex + 1 is the new row's rank, so a special prefab can be picked
                        // before the row is added.
                        LeaderboardElement item = SpawnLeaderboardElement(bottomIndex + 1);
                        RectTransform itemTransform = (RectTransform)item.transform;
                        itemTransform.SetParent(leaderboardContent.transform, false);
                        itemTransform.sizeDelta = new Vector2(0, itemTransform.sizeDelta.y);

                        LeaderboardElement previousLastItem = entries.LastOrDefault();
                        if (previousLastItem != null)
                        {
                            RectTransform previousTransform = (RectTransform)previousLastItem.transform;
                            // Stacks the new row directly under the old last row and grows the
                            // content so the scroll view can reach it.
                            itemTransform.anchoredPosition = previousTransform.anchoredPosition - new Vector2(0f, previousTransform.rect.height);
                            leaderboardContent.sizeDelta = new Vector2(leaderboardContent.sizeDelta.x, -itemTransform.anchoredPosition.y + itemTransform.rect.height);
                        }
                        else
                        {
                            // The first row of an empty list sits at the top of the content.
                            itemTransform.anchoredPosition = new Vector2(itemTransform.anchoredPosition.x, 0f);
                        }
                        
                        entries.Add(item);
                        UpdateNetworkStatusDisplay();
                        // After the Add, bottomIndex already equals the new row's rank. Example:
                        // topIndex 0 with 25 rows; the new row makes bottomIndex 26 and shows rank
                        // 26.
                        item.Set(bottomIndex, newEntry);

                        if (newEntry.Clide == myClide)
                        {
                            myElementInLeaderboard = item;
                        }
                        
                        // A row with RankNumber 1 also feeds the boss element.
                        if (item.RankNumber == 1)
                        {
                            RefreshLeaderUI(newEntry);
                        }

                        // Waiting for each vehicle display makes rows appear one by one.
                        yield return item.LoadVehicleDisplay();

                        StartAnimationOnItem(item, bottomIndex);
                        
                        // Stops adding rows from this page once the list reaches far enough ahead;
                        // the remaining rows are requested again from the new bottomIndex on a
                        // later fill.
                        if (!ShouldFillBelow())
                        {
                            break;
                        }
                    }
                    GameObjectUtils.SetActiveIfExists(loadingIndicator, false);
                }
                else
                {
                    break;
                }
            }
            
            // Refreshes the pinned rows now that myElementInLeaderboard may have been found.
            SetupMyElements(model);
            
            isFetching = false;
        }

        private IEnumerator FillAbove()
        {
            isFetching = true;
            string myClide = App.Instance.Profile.GetServerOrLocalClide();

            while (ShouldFillAbove())
            {
                // Never reaches below global index 0. Example: topIndex 10 fetches 10 rows
                // starting at index 0; topIndex 60 fetches 25 starting at 35.
                int fetchCount = Mathf.Min(topIndex, fetchPageSize);
                if (fetchCount <= 0)
                {
                    break;
                }

                int newTopIndex = topIndex - fetchCount;
                yield return App.Instance.CoroutineRunner.StartProfiledCoroutine("GlobalLeaderboard FillAbove", model.FetchRange(newTopIndex, fetchCount));
                if (!this)
                {
                    yield break;
                }

                List<LeagueRoomEntryTO> newEntries = model.GetRange(newTopIndex, fetchCount);
                if (newEntries != null && newEntries.Count > 0)
                {
                    // Walks the page backwards because each row is inserted at the front, which
                    // keeps the list in rank order.
                    for (int entryIndex = newEntries.Count - 1; entryIndex >= 0; --entryIndex) 
                    {
                        LeagueRoomEntryTO newEntry = newEntries[entryIndex]; 
                        LeaderboardElement item = SpawnLeaderboardElement(topIndex);
                        RectTransform itemTransform = (RectTransform)item.transform;
                        itemTransform.SetParent(leaderboardContent.transform, false);
                        itemTransform.sizeDelta = new Vector2(0, itemTransform.sizeDelta.y);

                        LeaderboardElement previousFirstItem = entries.FirstOrDefault();
                        if (previousFirstItem != null)
                        {
                            RectTransform previousTransform = (RectTransform)previousFirstItem.transform;
                            // Places the new row one of its own heights above the old first row.
                            itemTransform.anchoredPosition = previousTransform.anchoredPosition + new Vector2(0f, itemTransform.rect.height);
                        }
                        
                        // topIndex is the rank of the row at global index topIndex - 1. Example:
                        // topIndex 10 gives this row rank 10, then topIndex drops to 9.
                        int index = topIndex;
                        item.Set(index, newEntry);
                        UpdateNetworkStatusDisplay();
                        topIndex--;
                        
                        entries.Insert(0, item);
                        
                        if (newEntry.Clide == myClide)
                        {
                            myElementInLeaderboard = item;
                        }

                        yield return item.LoadVehicleDisplay();

                        // index here is the row's rank, not its list position.
                        StartAnimationOnItem(item, index);
                        
                        if (!ShouldFillAbove())
                        {
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
            
            isFetching = false;
        }
        
        // Given the [carShowDelay] property, each entry should be staggered in its vehicle animation because they load in
        // at different times.  So this method goes to a point in the repeating animation, based on the [index]
        // of the entry in the leaderboard.
        private void StartAnimationOnItem(LeaderboardElement item, int index)
        {
            // Example: a 2-second sequence with index 5 and carShowDelay 0.16 gives 0.8; if the
            // widget was shown 0.3 seconds ago, the difference is 0.5 and the sequence jumps to
            // 1.5 seconds.
            Sequence seq = item.StartVehicleDisplayAnimation();
            if (seq != null)
            {
                float duration = seq.Duration();
                float sinceShown = Time.time - showTime;
                
                // The added time delay for this shadow is [index * carShowDelay],
                // so now we may need to subtract that much.
                float difference = index * carShowDelay - sinceShown;
                
                // Get one cycle ahead of the current time, to avoid negative animation points
                float normalizedTime = duration - (difference % duration);

                seq.Goto(normalizedTime, true);
            }
        }
        
        /// <summary>
        /// The first special prefab whose rank matches is instantiated fresh; every other rank
        /// takes an element from the pool.
        /// </summary>
        private LeaderboardElement SpawnLeaderboardElement(int rank)
        {
            LeaderboardElement element = null;
            for (int elIndex = 0; elIndex < specialElementPrefabs.Length; elIndex++)
            {
                SpecialElementPrefab specialElement = specialElementPrefabs[elIndex];
                if (specialElement.rank == rank && specialElement.elementPrefab)
                {
                    element = Instantiate(specialElement.elementPrefab);
                    break;
                }
            }

            if (element == null)
            {
                element = pool.TryGetC(elementPrefab);
            }

            return element;
        }
        
        // Do this after model changes, but also whenever the model/element visibility changes
        private void SetupMyElements(GlobalLeaderboardModel model)
        {
            // With no position, the rows keep their old data, but visibility is still updated
            // below.
            int? myPosition = model.GetMyPosition();
            if (myPosition.HasValue)
            {
                // The model's own entry for the player, created when missing, is written to both
                // pinned rows and to the row in the list.
                LeagueRoomEntryTO entryTO = App.Instance.GlobalLeaderboard.GetOrCreateMyEntry();
                
                if (myElementBottom)
                {
                    myElementBottom.Set(myPosition.Value, entryTO);
                }

                if (myElementTop)
                {
                    myElementTop.Set(myPosition.Value, entryTO);
                }
                
                if (this.myElementInLeaderboard)
                {
                    this.myElementInLeaderboard.Set(myPosition.Value, entryTO);
                }
            }
            
            UpdateMyElementVisibility();
        }

        // Run this from Update, as it polls the relative position of the widget and represents the movement
        // of the "My Car" sprite.
        private void UpdateMyElementVisibility()
        {
            // Both pinned rows must exist, or nothing is toggled.
            if (myElementBottom && myElementTop)
            {
                var model = App.Instance.GlobalLeaderboard;
                
                var myPosition = model.GetMyPosition();
                // The pinned rows stay hidden unless the player has a position and AmIABlackWidow
                // returns true.
                bool myRank = myPosition.HasValue && model.AmIABlackWidow();

                // The element we remembered may now show another player; forget it in that case.
                if (this.myElementInLeaderboard && this.myElementInLeaderboard.Clide != App.Instance.Profile.ServerClide)
                {
                    this.myElementInLeaderboard = null;
                }

                // When the player's row is loaded, the bottom copy shows if that row sits lower on
                // screen than the copy; otherwise it shows when its rank is past the last loaded
                // rank. Example: 40 rows from topIndex 0 make bottomIndex 40, so rank 41 or more
                // shows it.
                myElementBottom.gameObject.SetActive(myRank && (this.myElementInLeaderboard ? 
                    this.myElementInLeaderboard.transform.position.y < myElementBottom.transform.position.y
                    : myElementBottom.RankNumber >= bottomIndex + 1));
                
                // The top copy works the other way: it shows when the player's row is above it,
                // or, when that row is not loaded, when its rank comes before the first loaded
                // one. Example: topIndex 20 means rank 21 is first, so rank 5 shows it.
                myElementTop.gameObject.SetActive(myRank && (this.myElementInLeaderboard ? 
                    this.myElementInLeaderboard.transform.position.y > myElementTop.transform.position.y
                    : myElementTop.RankNumber < topIndex + 1));
            }
        }

        // Whether, based on the scroll position, we should fill items above the current first visible item.
        private bool ShouldFillAbove()
        {
            // Only while the content moves downward, which brings the rows above into view.
            bool shouldFetch = entries.Count > 0 && scrollRect.velocity.y < 0;
            if (shouldFetch)
            {
                LeaderboardElement topElement = entries.First();
                
                // Already at the first rank
                if (topElement.RankNumber <= 1)
                {
                    return false;
                }

                var topPosition = GetTopElementPosition();
                float scrollHeight = GetScrollRectHeight();
                // Positions are in the scroll view's local space. Example: a view height of 800
                // with threshold 2 gives 1600, so rows load above once the first row is less than
                // 1600 above the origin.
                float aboveThreshold = scrollHeight * pagesAheadLoadThreshold;
                
                // Only fill if the top element's on-screen position is below the threshold
                shouldFetch = topPosition.y < aboveThreshold;
            }
            return shouldFetch;
        }
        
        // Whether, based on the scroll position, we should fill items below the last visible item.
        private bool ShouldFillBelow()
        {
            // An empty list is what starts the first load in Update.
            if (entries.Count == 0)
            {
                // Always fetch if we're in this state
                return true;
            }
            
            // Zero velocity counts here, so loading below goes on while the list is still, unlike
            // loading above.
            bool shouldFetch = scrollRect.velocity.y >= 0;
            if (shouldFetch)
            {
                LeaderboardElement bottomElement = entries.Last();

                // Already fetched last item
                if (bottomElement.RankNumber >= GameConfigHandler.Instance.Data.GlobalConfig.TopLeaderboardConstants.Size)
                {
                    return false;
                }

                // Example: a height of 800 with threshold 2 gives -1600; rows load while the last
                // row is above that line.
                var bottomPosition = GetBottomElementPosition();
                float scrollHeight = GetScrollRectHeight();
                float belowThreshold = -scrollHeight * pagesAheadLoadThreshold;
                
                // Only fill if the bottom element's on-screen position is above the threshold
                shouldFetch = bottomPosition.y > belowThreshold;
            }
            return shouldFetch;
        }
        
        // Whether, based on the scroll position, we should prune items above the current first visible item.
        private bool ShouldPruneAbove()
        {
            if (entries.Count == 0)
            {
                return false;
            }
            
            // Only prune if scroll is upward
            bool shouldPrune = scrollRect.velocity.y > 0;
            if (shouldPrune)
            {
                float scrollHeight = GetScrollRectHeight();
                var topPosition = GetTopElementPosition();
                // The first item is far enough above our current view, prune it
                float aboveThreshold = scrollHeight * pagesBehindUnloadThreshold;
                // Example: a height of 800 with threshold 3 prunes the first row once it is more
                // than 2400 above the origin.
                shouldPrune = entries.Count > 0 && topPosition.y > aboveThreshold;
            }
            return shouldPrune;
        }
        
        // Whether, based on the scroll position, we should prune items below the last visible item.
        private bool ShouldPruneBelow()
        {
            if (entries.Count == 0)
            {
                return false;
            }
            
            // Only prune if scroll is downward
            bool shouldPrune = scrollRect.velocity.y < 0;
            if (shouldPrune)
            {
                var bottomPosition = GetBottomElementPosition();
                float scrollHeight = GetScrollRectHeight();
                // The same test in the other direction, at -2400 for the same numbers.
                float belowThreshold = -scrollHeight * pagesBehindUnloadThreshold;
                // The last item is far enough below our current view, prune it
                shouldPrune = entries.Count > 0 && bottomPosition.y < belowThreshold;
            }

            return shouldPrune;
        }

        private float GetScrollRectHeight()
        {
            // Height of the scroll view's own rect, the unit for every threshold.
            return ((RectTransform)scrollRect.transform).rect.height;
        }

        private Vector3 GetTopElementPosition()
        {
            // Both position helpers read the first or last row, so every caller checks that the
            // list is not empty first.
            return scrollRect.transform.InverseTransformPoint(entries.First().transform.position);
        }

        private Vector3 GetBottomElementPosition()
        {
            return scrollRect.transform.InverseTransformPoint(entries.Last().transform.position);
        }

        /// <summary>
        /// The scroll view's rect shifted by its anchored position; used only for the gizmo line
        /// widths.
        /// </summary>
        private Rect GetScrollRect()
        {
            RectTransform t = (RectTransform) scrollRect.transform;
            Rect rect = t.rect;
            rect.center += t.anchoredPosition;
            
            return rect;
        }

        private void Update()
        {
            if (!isFetching)
            {
                if (App.Instance.Network.State == NetworkManager.NetworkState.Connected)
                {
                    // Lazy-loading: Whenever we scroll past/near enough to the top/bottom of the fetched entries,
                    // fetch more entries
                    if (ShouldFillBelow())
                    {
                        // FillBelow and FillAbove cannot both start in one frame: with no rows
                        // only FillBelow qualifies, and otherwise their velocity tests (>= 0 and <
                        // 0) exclude each other.
                        StartCoroutine(FillBelow());
                    }

                    if (ShouldFillAbove())
                    {
                        StartCoroutine(FillAbove());
                    }

                    // While scrolling, prune entries above/below the current configuration as they pass the pruning threshold
                    if (ShouldPruneAbove())
                    {
                        // Removing the first row moves the window's start, so topIndex rises to
                        // keep bottomIndex correct; removing the last row needs no change because
                        // bottomIndex is derived.
                        PruneEntryAtIndex(0);
                        topIndex++;
                    }

                    if (ShouldPruneBelow())
                    {
                        PruneEntryAtIndex(entries.Count - 1);
                    }
                }
                else
                {
                    // While offline, any scroll movement drops every row and shows the offline
                    // indicator.
                    if (IsScrollMoving())
                    {
                        ShowNetworkOfflineMessage();
                    }
                }
            }

            UpdateMyElementVisibility();
        }

        private void ShowNetworkOfflineMessage()
        {
            entries.Clear();
            // Releases every pooled object under the content once the list has been emptied.
            ClearAllItems();
            
            UpdateNetworkStatusDisplay();
        }

        private void PruneEntryAtIndex(int index)
        {
            LeaderboardElement element = entries[index];

            // Forgets the player's row when it leaves, so the pinned copies go back to comparing
            // ranks.
            if (element.Clide == App.Instance.Profile.GetServerOrLocalClide() || element == this.myElementInLeaderboard)
            {
                this.myElementInLeaderboard = null;
            }

            entries.RemoveAt(index);
            PooledGameObject.Release(element.gameObject);
        }

        private void ClearAllItems()
        {
            var elements = leaderboardContent.GetComponentsInChildren<PooledGameObject>();
            foreach (var element in elements)
            {
                element.Release();
            }
        }

        private bool IsScrollMoving()
        {
            return scrollRect.velocity.y != 0;
        }

        /// <summary>
        /// Editor aid: magenta lines for the first and last rows, cyan for the prune thresholds and
        /// yellow for the load thresholds, with each second line at half brightness, drawn in this
        /// widget's local space through DrawLine.
        /// </summary>
        private void OnDrawGizmos()
        {
            Rect scrollRectRect = GetScrollRect();

            if (entries.Count > 0)
            {
                var topPosition = GetTopElementPosition();
                var bottomPosition = GetBottomElementPosition();
                
                // set top
                Gizmos.color = Color.magenta;
                DrawLine(new Vector3(-scrollRectRect.width, topPosition.y, 0),
                    new Vector3(scrollRectRect.width, topPosition.y, 0));
                
                // set bottom
                DarkenGizmosColor();
                DrawLine(new Vector3(-scrollRectRect.width, bottomPosition.y, 0),
                    new Vector3(scrollRectRect.width, bottomPosition.y, 0));
                
            }
            
            // Prune thresholds
            Gizmos.color = Color.cyan;
            DrawLine(new Vector3(-scrollRectRect.width, GetScrollRectHeight() * pagesBehindUnloadThreshold, 0),
                new Vector3(scrollRectRect.width, GetScrollRectHeight() * pagesBehindUnloadThreshold, 0));
            DarkenGizmosColor();
            DrawLine(new Vector3(-scrollRectRect.width, -GetScrollRectHeight() * pagesBehindUnloadThreshold, 0),
               new Vector3(scrollRectRect.width, -GetScrollRectHeight() * pagesBehindUnloadThreshold, 0));
            
            // Load thresholds
            Gizmos.color = Color.yellow;
            DrawLine(new Vector3(-scrollRectRect.width, GetScrollRectHeight() * pagesAheadLoadThreshold, 0),
                new Vector3(scrollRectRect.width, GetScrollRectHeight() * pagesAheadLoadThreshold, 0));
            DarkenGizmosColor();
            DrawLine(new Vector3(-scrollRectRect.width, -GetScrollRectHeight() * pagesAheadLoadThreshold, 0),
                new Vector3(scrollRectRect.width, -GetScrollRectHeight() * pagesAheadLoadThreshold, 0));
        }

        private static void DarkenGizmosColor()
        {
            // Halves red, green and blue and leaves alpha unchanged.
            Color color = Gizmos.color;
            color.r *= 0.5f;
            color.g *= 0.5f;
            color.b *= 0.5f;
            Gizmos.color = color;
        }

        private void DrawLine(Vector3 p0, Vector3 p1)
        {
            p0 = transform.localToWorldMatrix.MultiplyPoint(p0);
            p1 = transform.localToWorldMatrix.MultiplyPoint(p1);
            Gizmos.DrawLine(p0, p1);
        }
        
    }
} // namespace
