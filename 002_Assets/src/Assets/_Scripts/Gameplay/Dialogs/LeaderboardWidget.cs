/*
 * Shows the player's league room as a scrolling leaderboard. When the network reports room
 * entries, a coroutine destroys the previous rows, rebuilds the header and boss row, and creates
 * one row per entry near the player. It can then animate rows whose rank improved since the scores
 * were last shown. Previously seen scores come from the league room service, and the new ones are
 * stored back after each run, which lets the next visit animate the difference. Two sticky copies
 * of the player's row are kept in step with the list row, and Update toggles them by whether that
 * row has scrolled past them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.Util;
using JetBrains.Annotations;
using pelvotro.pangolin.events;

public class LeaderboardWidget : MonoBehaviour
{
	/// <summary>
	/// Only read in Start, where it enables or disables vertical scrolling on the scroll rect.
	/// </summary>
	public bool AllowScrolling = true;

	[SerializeField] private LeaderboardElement LeaderboardBossElement;
	[SerializeField] private GameObject WonObject;
	[SerializeField] private LeaderboardElement TopSticky;
	[SerializeField] private LeaderboardElement BottomSticky;
	[SerializeField] private LeaderboardElement LeaderboardElementPrefab;
	[SerializeField] private ScrollRect ScrollRect;
	[SerializeField] private RectTransform LeaderboardContent;
	[SerializeField] private GameObject LoadingRoot;
	[SerializeField] private Text LeagueName;
	[SerializeField] private Image LeagueImage;
	/// <summary>
	/// Limits how many rows are built above and below the player; 0 means no limit on that side.
	/// With the player at index 10 and ShowNumAbove 3, indices 7 to 10 are kept above.
	/// </summary>
	public int ShowNumAbove;
	public int ShowNumBelow;

	[SerializeField] private bool trackPlayerDuringMovement;
	[SerializeField] private bool debugAlwaysMoveSomeEntries;

	/// <summary>
	/// The list row for the local player, used to update the sticky copies and to decide their
	/// visibility in Update.
	/// </summary>
	private LeaderboardElement PlayerElement;
	/// <summary>
	/// The running rebuild coroutine, kept so a newer refresh can stop it before starting again.
	/// </summary>
	private IEnumerator leaderboardRefreshTask;
	/// <summary>
	/// Rows currently in the content, in display order; LayoutEntries and AnimateEntries place each
	/// row by its index here.
	/// </summary>
	private readonly List<LeaderboardElement> activeEntries = new List<LeaderboardElement>();
	private bool showStickyPlayer;

	protected void Start()
	{
		ScrollRect.vertical = AllowScrolling;
	}

	protected void OnEnable()
	{
		// Subscribes before requesting fresh data so that the refresh result reaches
		// HandleLeaderboardRefresh.
		App.Instance.Network.LeagueRoom.RefreshLeagueRoomEntries.AddListener(HandleLeaderboardRefresh);
		App.Instance.Network.RefreshLeaderboardData();
		App.Instance.Bus.AddListener<PlayerDetailsChangedEvent>(OnProfileDetailsChanged);
	}

	protected void OnDisable()
	{
		App.Instance.Network.LeagueRoom.RefreshLeagueRoomEntries.RemoveListener(HandleLeaderboardRefresh);
		App.Instance.Bus.RemoveListener<PlayerDetailsChangedEvent>(OnProfileDetailsChanged);
	}

	/// <summary>
	/// Keeps the player's name and picture current on the list row and on both sticky copies.
	/// </summary>
	private void OnProfileDetailsChanged(PlayerDetailsChangedEvent e)
	{
		PlayerProfile profile = e.PlayerProfile;
		if (PlayerElement != null)
		{
			PlayerElement.SetNameAndProfileImage(profile.Name, profile.ProfileImage);
		}
		if (TopSticky != null)
		{
			TopSticky.SetNameAndProfileImage(profile.Name, profile.ProfileImage);
		}
		if (BottomSticky != null)
		{
			BottomSticky.SetNameAndProfileImage(profile.Name, profile.ProfileImage);
		}
	}

	private void HandleLeaderboardRefresh(List<LeagueRoomEntryModel> entries)
	{
		if (leaderboardRefreshTask != null)
		{
			StopCoroutine(leaderboardRefreshTask);
		}
		StartCoroutine(leaderboardRefreshTask = LeaderboardRefreshTask(entries));
	}

	private IEnumerator LeaderboardRefreshTask(List<LeagueRoomEntryModel> entries)
	{
		showStickyPlayer = true;

		// remove everything from view
		foreach (LeaderboardElement activeEntry in activeEntries)
			Destroy(activeEntry.gameObject);
		activeEntries.Clear();

		// re-build current room UI
		PlayerProfile profile = App.Instance.Profile;
		LeagueRoomTemplate room = GameConfigHandler.Instance.GetLeagueRoom(profile.LeagueTier);
		Lang.SetTran(LeagueName, room.Name);
		ResourceCache.LoadSpriteIntoImage(room.LeaderboardSprite, LeagueImage);
		// The game counts as won only when this tier's boss is dead and no room exists for the
		// next tier; in that case the won banner replaces the boss row.
		bool gameWon = profile.LeagueBossKilled && GameConfigHandler.Instance.GetLeagueRoom(profile.LeagueTier + 1) == null;
		GameObjectUtils.SetActiveIfExists(WonObject, gameWon);
		GameObjectUtils.SetActiveIfExists(LeaderboardBossElement, !gameWon);

		// set up boss entry
		if (!gameWon)
		{
			LeaderboardBossElement.SetForBoss(
				room.BossScoreToBeat,
				Lang.Tran(room.BossName),
				room.BossPortrait,
				Lang.Tran(room.Subtitle),
				room.GangIcon,
				profile.LeagueBossKilled);
		}

		// new list of levels and debug rigging
		Dictionary<string, long> previousSeenScores = App.Instance.Network.LeagueRoom.GetSeenLeagueScores();
		// Debug option that overwrites the seen scores with generated ones so that some rows have
		// a move to animate.
		if (debugAlwaysMoveSomeEntries)
		{
			MockPreviousSeenScores(entries, previousSeenScores);
		}

		// cache latest score for each pos
		Dictionary<string, long> newLeagueScores = GetLeagueScores(entries);

		// sort entries by where user have seen them on previous screen view
		SortByPreviousOrCurrentScore(entries, previousSeenScores);

		// Ranks as the player last saw them: after sorting by previously seen score, position 0
		// becomes rank 1.
		Dictionary<string, int> previousSeenRankPositions = new Dictionary<string, int>();
		for (int irank = 0; irank < entries.Count; ++irank)
		{
			LeagueRoomEntryModel entry = entries[irank];
			previousSeenRankPositions[entry.Clide] = irank + 1;
		}

		// sort by new levels
		SortByScore(entries);

		// create levels for all ranks

		int playerIdx = GetPlayerIndex(entries);

		// Animation needs the feature flag and no pending tutorial steps; otherwise rows show
		// final scores and ranks at once.
		bool shouldAnimateLeaderboard = FeatureFlags.AnimatedLeaderboard && !App.Instance.TutorialSequenceRunner.HasAnythingToDo();

		for (int idx = 0; idx < entries.Count; idx++)
		{
			if (ShowNumAbove != 0 && playerIdx - idx > ShowNumAbove)
			{
				continue;
			}
			if (ShowNumBelow != 0 && idx - playerIdx > ShowNumBelow)
			{
				continue;
			}

			LeaderboardElement leaderboardEntry = Instantiate(LeaderboardElementPrefab);

			bool isPlayer = playerIdx == idx;
			int prevRank;
			LeagueRoomEntryModel entry = entries[idx];

			leaderboardEntry.Clide = entry.Clide;

			int rank = idx + 1;

			if (!previousSeenRankPositions.TryGetValue(entry.Clide, out prevRank))
			{
				previousSeenRankPositions[entry.Clide] = prevRank = rank;
			}

			long prevScore;
			// Unseen entries get their current score recorded here, so the later
			// previousSeenScores lookup in TweenScore finds every built row.
			if (!previousSeenScores.TryGetValue(entry.Clide, out prevScore))
			{
				previousSeenScores[entry.Clide] = prevScore = entry.Score;
			}

			if (isPlayer)
			{
				// The sticky copies are set without animation and show the final rank and score
				// immediately.
				TopSticky.Set(
					 rank,
					 entry.Score,
					 LeaderboardUtil.GetName(entry),
					 entry.PortraitSprite,
					 entry.Level,
					 isPlayer,
					 prevRank,
					 animate: false,
					 entry.PlayerInfo.CarLevel,
					 entry.PlayerInfo.BodyId,
					 entry.PlayerInfo.PaintId,
					 entry.PlayerInfo.LiverySlot);

				BottomSticky.Set(
					 rank,
					 entry.Score,
					 LeaderboardUtil.GetName(entry),
					 entry.PortraitSprite,
					 entry.Level,
					 isPlayer,
					 prevRank,
					 animate: false,
					 entry.PlayerInfo.CarLevel,
							 entry.PlayerInfo.BodyId,
							 entry.PlayerInfo.PaintId,
							 entry.PlayerInfo.LiverySlot);

				PlayerElement = leaderboardEntry;
			}

			// When animating, the row starts at the previously seen score so TweenScore can later
			// count it to the new one.
			leaderboardEntry.Set(
				rank,
				(shouldAnimateLeaderboard ? prevScore : entry.Score),
				LeaderboardUtil.GetName(entry),
				entry.PortraitSprite,
				entry.Level,
				isPlayer,
				prevRank,
				animate: shouldAnimateLeaderboard,
				entry.PlayerInfo.CarLevel,
				entry.PlayerInfo.BodyId,
				entry.PlayerInfo.PaintId,
				entry.PlayerInfo.LiverySlot);

			leaderboardEntry.transform.SetParent(LeaderboardContent, false);
			activeEntries.Add(leaderboardEntry);
		}

		// Animated runs lay rows out in their old rank order so promotions can visibly move them;
		// otherwise rows go straight to their final order.
		if (shouldAnimateLeaderboard)
		{
			SortByPrevRank(activeEntries);
		}
		else
		{
			SortByRank(activeEntries);
		}

		// layout UI entries
		LayoutEntries();

		// set scroll position
		ScrollRect.verticalNormalizedPosition = GetNormalizedScrollPosition(GetPlayerIndex(activeEntries));

		LoadingRoot.SetActive(false);

		if (shouldAnimateLeaderboard)
		{
			// get all the entries whose rank improved since last time we saw leaderboards so we can animate
			List<LeaderboardElement> promotingEntries = activeEntries.FindAll(e => e.RankNumber < e.PrevRankNumber);

			// character car rank animation order from top to bottom
			SortByRank(promotingEntries);

			// wait for all other animations / screens to transition in
			BaseDialog dialog = GetComponentInParent<BaseDialog>();
			// Holds the animation until the enclosing dialog has finished transitioning and the
			// app's sequence runner is idle.
			while ((dialog != null && dialog.IsTransitioning) || App.Instance.SequenceRunner.HasAnythingToDo())
				yield return null;

			// run initial anim
			yield return new WaitForSeconds(initialDuration);

			// Promoting rows are handled one at a time, best new rank first; each one is moved
			// from its current list position to index RankNumber - 1.
			foreach (LeaderboardElement promotingEntry in promotingEntries)
			{
				// current state
				int startIndex = activeEntries.IndexOf(promotingEntry);
				int endIndex = promotingEntry.RankNumber - 1;
				int playerIndex = GetPlayerIndex(activeEntries);
				int entryMinIndex = Mathf.Min(promotingEntry.RankNumber, promotingEntry.PrevRankNumber);
				int entryMaxIndex = Mathf.Max(promotingEntry.RankNumber, promotingEntry.PrevRankNumber);
				// entryMinIndex and entryMaxIndex hold ranks, not indices. With the player at rank
				// 5, a move from 8 to 3 animates (3 ≤ 6 and 8 ≥ 5), 4 to 2 does not (4 < 5), and
				// 12 to 7 does not (7 > 6).
				int currentPlayerRank = playerIndex + 1;

				// animate only top rank by 2 positions / and bottom rank by any range
				bool shouldAnimate = (entryMinIndex <= currentPlayerRank + 1) && !(entryMaxIndex < currentPlayerRank);

				// only animate entries that is close to the current player rank
				if (shouldAnimate)
				{
					// Without player tracking, the view first scrolls to the row's current
					// position and waits for that scroll to finish.
					if (!trackPlayerDuringMovement)
					{
						float startScrollPosition = GetNormalizedScrollPosition(startIndex);
						DOTween.To(() => ScrollRect.verticalNormalizedPosition, a => ScrollRect.verticalNormalizedPosition = a, startScrollPosition, initialDuration)
							.SetEase(scrollEasing);

						yield return new WaitForSeconds(initialDuration);
					}

					// bring rank to front to avoid other ranks obscuring it as it moves
					promotingEntry.transform.SetAsLastSibling();

					// start moving effect
					yield return promotingEntry.StartMoving();
				}

				// move entry in list
				activeEntries.RemoveAt(startIndex);
				// The list is reordered before tweening, so AnimateEntries sends every row to its
				// slot in the new order.
				activeEntries.Insert(endIndex, promotingEntry);

				if (shouldAnimate)
				{
					// start position change
					float shuffleDuration = shuffleDurationBase + shuffleDurationPerEntry * (startIndex - endIndex);
					// Longer moves take longer: with the defaults, a jump from index 7 to index 2
					// lasts 0.5 + 0.1 × 5 = 1.0 s.
					AnimateEntries(shuffleDuration);

					// animate the text for rank number
					int movingRank = startIndex + 1;
					// The rank label counts through the intermediate ranks during the move, e.g.
					// 8, 7, 6, 5, 4, 3.
					DOTween.To(() => movingRank, r =>
					{
						movingRank = r;
						promotingEntry.SetRank(r);
					}, endIndex + 1, shuffleDuration);

					// animate score
					promotingEntry.TweenScore(previousSeenScores[promotingEntry.Clide], newLeagueScores[promotingEntry.Clide], shuffleDuration);

					// change scroll view
					int targetIndex = trackPlayerDuringMovement ? GetPlayerIndex(activeEntries) : endIndex;
					// With tracking on, the scroll follows the player's row, which moves down one
					// slot if the promoted row passed it; otherwise the scroll follows the moving
					// row to its destination.
					float endScrollPosition = GetNormalizedScrollPosition(targetIndex);
					DOTween.To(() => ScrollRect.verticalNormalizedPosition, a => ScrollRect.verticalNormalizedPosition = a, endScrollPosition, shuffleDuration)
							.SetEase(scrollEasing);

					// wait for animation to complete
					yield return new WaitForSeconds(shuffleDuration);

					// stop moving effect
					yield return promotingEntry.StopMoving();
				}
				else
				{
					// update score
					promotingEntry.SetScore(newLeagueScores[promotingEntry.Clide]);

					// force update entry order
					LayoutEntries();
				}

				// set ranks from final positions
				SetRankTextsFromPositions();
			}
		}

		// animate scroll to player
		playerIdx = GetPlayerIndex(activeEntries);
		// After all moves, the view settles on the player's row again.
		float targetPositionNorm = GetNormalizedScrollPosition(playerIdx);

		DOTween.To(() => ScrollRect.verticalNormalizedPosition, a => ScrollRect.verticalNormalizedPosition = a, targetPositionNorm, initialDuration)
			.SetEase(scrollEasing);

		// cache levels result  for future visits
		App.Instance.Network.LeagueRoom.SetSeenLeagueScores(newLeagueScores);

		showStickyPlayer = true;

		if (shouldAnimateLeaderboard)
		{
			// Each row whose rank-change effect starts is followed by a one-frame pause, which
			// staggers the effects down the list.
			for (int i = 0; i < activeEntries.Count; ++i)
			{
				LeaderboardElement entryUi = activeEntries[i];

				// activate star meter animations
				if (entryUi.ActivateRankChange())
				{
					yield return null;
				}
			}
		}

		// load car entry textures
		for (int i = 0; i < activeEntries.Count; ++i)
		{
			LeaderboardElement entryUi = activeEntries[i];

			// Vehicle displays load one row at a time; a row that returns a task holds up the rows
			// after it, and the player's sticky copies load right after the player's row.
			IEnumerator childTask = entryUi.LoadVehicleDisplay();
			if (childTask != null)
			{
				yield return childTask;
			}

			bool isPlayer = playerIdx == i;
			if (isPlayer)
			{
				childTask = TopSticky.LoadVehicleDisplay();
				if (childTask != null)
				{
					yield return childTask;
				}

				childTask = BottomSticky.LoadVehicleDisplay();
				if (childTask != null)
				{
					yield return childTask;
				}
			}
		}

		// start car entry animations
		for (int i = 0; i < activeEntries.Count; ++i)
		{
			LeaderboardElement entryUi = activeEntries[i];

			entryUi.StartVehicleDisplayAnimation();

			bool isPlayer = playerIdx == i;
			if (isPlayer)
			{
				TopSticky.StartVehicleDisplayAnimation();
				BottomSticky.StartVehicleDisplayAnimation();
			}

			// Car animations start down the list, one row every carShowDelay seconds (0.16 s by
			// default).
			yield return new WaitForSeconds(carShowDelay);
		}
	}

	/// <summary>
	/// Highest score first; equal scores fall back to ordinal Clide order, so the order is the same
	/// on every run.
	/// </summary>
	private static void SortByScore(List<LeagueRoomEntryModel> entries)
	{
		entries.Sort((a, b) =>
		{
			int levelsDiff = b.Score.CompareTo(a.Score);

			if (levelsDiff == 0)
			{
				levelsDiff = string.CompareOrdinal(a.Clide, b.Clide);
			}

			return levelsDiff;
		});
	}

	/// <summary>
	/// Ascending rank, with the same ordinal Clide tie-break as SortByScore; SortByPrevRank does
	/// the same on the previous rank.
	/// </summary>
	private static void SortByRank(List<LeaderboardElement> leaderboardElements)
	{
		leaderboardElements.Sort((a, b) =>
		{
			int rankDiff = a.RankNumber.CompareTo(b.RankNumber);

			if (rankDiff == 0)
			{
				rankDiff = string.CompareOrdinal(a.Clide, b.Clide);
			}

			return rankDiff;
		});
	}

	private static void SortByPrevRank(List<LeaderboardElement> leaderboardElements)
	{
		leaderboardElements.Sort((a, b) =>
		{
			int rankDiff = a.PrevRankNumber.CompareTo(b.PrevRankNumber);

			if (rankDiff == 0)
			{
				rankDiff = string.CompareOrdinal(a.Clide, b.Clide);
			}

			return rankDiff;
		});
	}

	/// <summary>
	/// Rewrites each row's rank from its list position after a move, and gives the player's sticky
	/// copies the same rank.
	/// </summary>
	private void SetRankTextsFromPositions()
	{
		for (int irank = 0; irank < activeEntries.Count; ++irank)
		{
			LeaderboardElement entry = activeEntries[irank];

			int rank = irank + 1;

			// update rank manually as in sorted order
			entry.SetRank(rank);

			// player character has 3 versions with copies on either side

			if (entry == PlayerElement)
			{
				if (TopSticky)
				{
					TopSticky.SetRank(rank);
				}

				if (BottomSticky)
				{
					BottomSticky.SetRank(rank);
				}
			}
		}
	}

	private static Dictionary<string, long> GetLeagueScores(List<LeagueRoomEntryModel> entries)
	{
		Dictionary<string, long> result = new Dictionary<string, long>();

		for (int idx = 0; idx < entries.Count; idx++)
		{
			LeagueRoomEntryModel entry = entries[idx];
			result[entry.Clide] = entry.Score;
		}

		return result;
	}

	/// <summary>
	/// Returns the index of the last entry whose Clide matches the local player's, or 0 when none
	/// matches, so the first row is then treated as the player's.
	/// </summary>
	private static int GetPlayerIndex(List<LeagueRoomEntryModel> entries)
	{
		int playerIdx = 0;
		string clide = App.Instance.Profile.GetServerOrLocalClide();

		for (int i = 0; i < entries.Count; i++)
		{
			bool isPlayer = entries[i].Clide == clide;
			if (isPlayer)
			{
				playerIdx = i;
			}
		}
		return playerIdx;
	}

	private static int GetPlayerIndex(List<LeaderboardElement> entries)
	{
		int playerIdx = 0;
		string clide = App.Instance.Profile.GetServerOrLocalClide();

		for (int i = 0; i < entries.Count; i++)
		{
			bool isPlayer = entries[i].Clide == clide;
			if (isPlayer)
			{
				playerIdx = i;
			}
		}
		return playerIdx;
	}

	/// <summary>
	/// Starts from the real scores. Then, four times, it picks a random entry and sets its seen
	/// score to a random fraction between 0 and 1 of the score of an entry at the same or a later
	/// index.
	/// </summary>
	private static void MockPreviousSeenScores(List<LeagueRoomEntryModel> entries, Dictionary<string, long> previousSeenScores)
	{
		// cache all scores
		for (int i = 0; i < entries.Count; ++i)
		{
			LeagueRoomEntryModel entry = entries[i];
			previousSeenScores[entry.Clide] = entry.Score;
		}

		// debug: make some up to become decreasing score
		for (int i = 0; i < 4; ++i)
		{
			int belowIndex = UnityEngine.Random.Range(0, entries.Count - 1);
			LeagueRoomEntryModel below = entries[belowIndex];

			int aboveIndex = UnityEngine.Random.Range(belowIndex, entries.Count);
			LeagueRoomEntryModel above = entries[aboveIndex];

			long previousBelowScore = (long)(above.Score * (1.0f - UnityEngine.Random.Range(0.0f, 1.0f) * UnityEngine.Random.Range(0.0f, 1.0f)));

			previousSeenScores[below.Clide] = previousBelowScore;
		}
	}

	/// <summary>
	/// Orders by previously seen score, highest first, using the current score for entries not seen
	/// before; equal values get no tie-break.
	/// </summary>
	private static void SortByPreviousOrCurrentScore(List<LeagueRoomEntryModel> entries, Dictionary<string, long> previousSeenScores)
	{
		// sort entries. highest score first

		entries.Sort((a, b) =>
		{
			long prev;
			if (!previousSeenScores.TryGetValue(a.Clide, out prev))
			{
				prev = a.Score;
			}

			long next;
			if (!previousSeenScores.TryGetValue(b.Clide, out next))
			{
				next = b.Score;
			}

			int scoreDiff = next.CompareTo(prev);

			return scoreDiff;
		});
	}

	/// <summary>
	/// Maps a row index to a ScrollRect position, where 1 is the top and 0 the bottom, keeping two
	/// rows of context above the target. For 10 rows the span is 10 - 4 = 6, so index 5 gives 1 -
	/// (5 - 2) / 6 = 0.5, and indices 0 to 2 clamp to 1.
	/// </summary>
	private float GetNormalizedScrollPosition(int index)
	{
		const int alignIndex = 2;

		int visibleLevels = activeEntries.Count - alignIndex - alignIndex;
		int levelIndex = index - alignIndex;

		return 1.0f - Mathf.Clamp01((float)levelIndex / (float)visibleLevels);
	}

	/// <summary>
	/// Stacks rows downward from the content's top by each row's height, then sets the content
	/// height to the total. Three rows 100 high sit at 0, -100 and -200 and make the content 300
	/// tall.
	/// </summary>
	private void LayoutEntries()
	{
		float offset = 0;

		for (int idx = 0; idx < activeEntries.Count; idx++)
		{
			LeaderboardElement entryUi = activeEntries[idx];

			RectTransform entryTransform = entryUi.transform as RectTransform;

			entryTransform.SetParent(LeaderboardContent, false);
			entryTransform.anchoredPosition3D = new Vector3(0, offset, 0);

			offset -= entryTransform.sizeDelta.y;
		}

		// set height so content covers all entries
		LeaderboardContent.sizeDelta = new Vector2(LeaderboardContent.sizeDelta.x, -offset);
	}

	/// <summary>
	/// Uses the same stacking as LayoutEntries, but tweens each row to its slot and leaves the
	/// content height unchanged.
	/// </summary>
	private void AnimateEntries(float duration)
	{
		float offset = 0;

		for (int idx = 0; idx < activeEntries.Count; idx++)
		{
			LeaderboardElement entryUi = activeEntries[idx];

			RectTransform entryTransform = entryUi.transform as RectTransform;
			StartTween(entryTransform, new Vector3(0, offset, 0), duration);

			offset -= entryTransform.sizeDelta.y;
		}
	}

	[Header("Leaderboard Animation Stuff")]
	[SerializeField]
	private float initialDuration = 0.25f;

	[SerializeField]
	private float shuffleDurationBase = 0.5f;

	[SerializeField]
	private Ease scrollEasing = Ease.InOutQuad;

	[SerializeField]
	private Ease entryEasing = Ease.InOutCubic;

	[SerializeField]
	private float shuffleDurationPerEntry = 0.1f;

	[SerializeField]
	private float carShowDelay = 0.16f;

	/// <summary>
	/// Writes a position only when it changed, and marks the content for a layout rebuild on each
	/// change.
	/// </summary>
	private void StartTween(RectTransform entryTransform, Vector3 endValue, float duration)
	{
		DOTween.To(() => entryTransform.anchoredPosition3D, p =>
		{
			if (p != entryTransform.anchoredPosition3D)
			{
				entryTransform.anchoredPosition3D = p;
				// mark canvas as needing re-layout to reflect child order changes
				LayoutRebuilder.MarkLayoutForRebuild(LeaderboardContent);
			}
		}, endValue, duration)
			.SetEase(entryEasing);
	}

	/// <summary>
	/// The top copy shows once the player's row is above it, and the bottom copy while that row is
	/// below it or absent, so the player's row stays in view when scrolled away.
	/// </summary>
	protected void Update()
	{
		GameObjectUtils.SetActiveIfExists(TopSticky, showStickyPlayer && PlayerElement != null && PlayerElement.transform.position.y > TopSticky.transform.position.y);
		GameObjectUtils.SetActiveIfExists(BottomSticky, showStickyPlayer && (PlayerElement == null || PlayerElement.transform.position.y < BottomSticky.transform.position.y));
	}
}
