/*
 * Holds leaderboard utilities: a debug dump of league room entries, generation of bot rivals, and
 * a score sort. Both bot entry points share one generic generator. A converter callback lets the
 * generator produce either LeagueRoomEntryModel or LeagueRoomEntryTO. Bots take names and pictures
 * from shuffled config templates. Looks are randomized, and the generator adds the bots to the
 * caller's list without clearing it.
 */
using System.Collections.Generic;
using TorviNex.Linq;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using TorviNex;
using UnityEngine;
using Mathf = UnityEngine.Mathf;
using Random = UnityEngine.Random;

namespace pelvotro.pangolin.Network
{
    public static class LeaderboardHelpers
    {
        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled away unless the
        /// NETWORK_SPAM symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("NETWORK_SPAM")]
        internal static void DebugPrintLeagueRoom(IList<LeagueRoomEntryTO> entries)
        {
            CharArray sb = Logger.Start();
            if (entries == null)
            {
                sb.Write("entries == null");
            }
            else
            {
                sb.Write("League Room Info\n");

                for (int i = 0; i < entries.Count; i++)
                {
                    var entry = entries[i];

                    sb.Write("Entry ").Write(i + 1);

                    if (entry == null)
                    {
                        sb.Write(" - NULL!\n");
                        continue;
                    }

                    sb.Write(" ");
                    sb.Write(entry.Clide);
                    sb.Write(" - name=");

                    if (entry.PlayerInfo == null) { sb.Write("NO PLAYER INFO"); }
                    else { sb.Write(entry.PlayerInfo.Name); }

                    sb.Write(" - score=")
                        .Write(entry.Score, 2)
                        .Write("\n");
                }
            }
            Logger.Info(sb, "Leagues");
        }

        /// <summary>
        /// Builds 14 bots spread under league room 1's boss score. With BossScoreToBeat 1500,
        /// pointDif is 1500 / 15 = 100 and bottomScore 100. Scores then run 1500 - i * 1400 / 14,
        /// giving 1500, 1400 and so on down to 200. The bottom value itself is never reached.
        /// </summary>
        public static void GenerateBotsForOfflineLeaderboard(List<LeagueRoomEntryModel> leagueRoomEntryModels)
        {
            LeagueRoomTemplate currentLeagueRoom = GameConfigHandler.Instance.GetLeagueRoom(1);
            int sizeOfBots = 14;
            long topScore = currentLeagueRoom.BossScoreToBeat;
            long pointDif = topScore / (sizeOfBots + 1);
            long bottomScore = pointDif;
            GenerateLeaderboardBots(sizeOfBots, topScore, bottomScore, leagueRoomEntryModels, (clide, score, playerInfo) => new LeagueRoomEntryModel(clide, score, playerInfo));
        }

        /// <summary>
        /// Its parameters come in bottom-then-top order, while the generator takes top then bottom.
        /// They are swapped here.
        /// </summary>
        public static void GenerateBotsForLeaderboard(int numEntries, long bottomScore, long topScore, List<LeagueRoomEntryTO> entries)
        {
            GenerateLeaderboardBots(numEntries, topScore, bottomScore, entries, (clide, score, playerInfo) => new LeagueRoomEntryTO { Clide = clide, Score = score, PlayerInfo = playerInfo });
        }

        /// <summary>
        /// The score for bot i multiplies before dividing, so integer truncation happens once per
        /// bot rather than compounding a rounded step.
        /// </summary>
        private static void GenerateLeaderboardBots<T>(int numEntries, long topScore, long bottomScore, List<T> output, System.Func<string, long, LeagueRoomPlayerInfoTO, T> converter)
        {
            List<BotTemplate> templates = GetShuffledBotTemplates();
            for (int i = 0; i < numEntries; i++)
            {
                // Templates are reused in rotation by modulo when there are more bots than
                // templates. With none, each bot uses a localized "Rival [number]" name and a
                // missing-image picture.
                BotTemplate template = templates.Count > 0 ? templates[i % templates.Count] : null;
                var playerInfo = new LeagueRoomPlayerInfoTO();
                // The ids bot0, bot1 and so on are unique only within one call.
                string clide = "bot" + i;
                playerInfo.Name = template != null && !string.IsNullOrEmpty(template.name) ? template.name : Lang.Tran("bot-name-template", "number", (i + 1).ToString(), "Rival [number]");
                playerInfo.ProfileImage = template != null && !string.IsNullOrEmpty(template.picture) ? template.picture : "ProfileImages/missing";
                playerInfo.Level = 1;
                // Two uniform values are multiplied, scaled by 1.7 and offset by 1, giving a value
                // from 1 to 2.7 that rounds to 1, 2 or 3. Since the product skews toward zero,
                // level 1 is the most common result.
                playerInfo.CarLevel = (uint)Mathf.RoundToInt((Random.Range(0f, 1f) * Random.Range(0f, 1f) * 1.7f + 1f));
                // The integer Range excludes its upper bound, so this is a one-in-three chance of
                // using a body instead of a paint.
                bool useBodyOrSkin = Random.Range(0, 3) == 0;
                if (useBodyOrSkin)
                {
                    VehicleBodyConfig bodyId = GameConfigHandler.Instance.Data.VehicleBodyConfigs.GetRandomElement();
                    playerInfo.BodyId = bodyId.id;
                }
                else
                {
                    SkinConfig skin = GameConfigHandler.Instance.Data.SkinConfigs.GetRandomElement();
                    LiverySlot liverySlot = VehicleSpriteUtil.GetValidLiveries(skin).GetRandomElement();
                    VehicleTemplate template1 = GameConfigHandler.Instance.GetPlayerVehicleTemplateByVehicleLevel((int)playerInfo.CarLevel);
                    // The livery and paint are applied only if the slot is real and the template
                    // for the bot's car level supports it. Otherwise the bot gets neither a body
                    // nor a paint.
                    if (liverySlot != LiverySlot.None && VehicleSpriteUtil.HasLivery(template1, liverySlot))
                    {
                        playerInfo.LiverySlot = liverySlot;
                        playerInfo.PaintId = skin.id;
                    }
                }

                // Spread scores from topScore down to bottomScore
                long score = topScore - i * (topScore - bottomScore) / numEntries;
                output.Add(converter(clide, score, playerInfo));
            }
        }

        /// <summary>
        /// Shuffling gives each generation call a fresh name order. A missing or empty config
        /// yields an empty list.
        /// </summary>
        private static List<BotTemplate> GetShuffledBotTemplates()
        {
            var templates = new List<BotTemplate>();
            BotTemplate[] configTemplates = GameConfigHandler.Instance.GlobalConfig.DefaultBots;
            if (configTemplates != null && configTemplates.Length > 0) { templates.AddRange(configTemplates); }
            templates.Shuffle();
            return templates;
        }

        /// <summary>
        /// Sorts in place by score, highest first. Equal scores are ordered by ordinal comparison
        /// of the clide, so ties always land in the same order.
        /// </summary>
        public static void SortLeaderboard<T>(List<T> leaderboard, System.Func<T, string> getClide, System.Func<T, long> getScore)
        {
            leaderboard.Sort((a, b) =>
            {
                int result = getScore(b).CompareTo(getScore(a));
                if (result == 0) { result = System.String.CompareOrdinal(getClide(a), getClide(b)); }
                return result;
            });
        }

        /// <summary>
        /// The array overload applies the same ordering rule through Array.Sort.
        /// </summary>
        public static void SortLeaderboard<T>(T[] leaderboard, System.Func<T, string> getClide, System.Func<T, long> getScore)
        {
            System.Array.Sort(leaderboard, (a, b) =>
            {
                int result = getScore(b).CompareTo(getScore(a));
                if (result == 0) { result = System.String.CompareOrdinal(getClide(a), getClide(b)); }
                return result;
            });
        }
    }
}
