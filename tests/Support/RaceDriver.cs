using System;
using System.Linq;
using pelvotro.pangolin.config;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Support
{
    // A player's hands in a race of the booted game: the finger on the screen is the device's pointer, the HUDs' buttons
    // are the handlers they call.
    public sealed class RaceDriver
    {
        readonly BootedGame game;
        /// <summary>
        /// Screen x of the finger. It is kept between calls, so steering always continues from
        /// where the finger last was.
        /// </summary>
        float pointerX = 500f;

        public RaceDriver(BootedGame game)
        {
            this.game = game;
        }

        PlayerProfile Profile { get { return game.App.Profile; } }
        /// <summary>
        /// Read anew on every call from the scene's GameRunner, so it follows a new race.
        /// </summary>
        public GameSessionModel Session { get { return UnityEngine.Object.FindObjectOfType<GameRunner>().GameSession; } }

        /// <summary>
        /// One-line race state for assertion messages; "no race" when there is no session.
        /// </summary>
        public string Why()
        {
            var s = Session;
            return s == null ? "no race" : s.State + " at " + (int)s.DistanceTravelled + ", car " + (int)s.PlayerVehicle.Runner.Position + " hp " + s.PlayerVehicle.Health.CurrentHealth
                + ", score " + s.TotalScore + ", boss " + (s.BossVehicle == null ? "-" : s.BossVehicle.Template.id + " hp " + s.BossVehicle.Health.CurrentHealth + " at " + (int)s.BossVehicle.Runner.Position + "@" + (int)s.BossVehicle.Runner.Distance)
                + ", kills " + Profile.Stats.Get(StatType.VehiclesDestroyed) + ", pickups " + Profile.Stats.Get(StatType.PickupsCollected) + ", coins " + s.SessionResources.Get(ResourceType.SoftCurrency1);
        }

        public static T Hud<T>() where T : BaseHUD
        {
            // Only an active HUD counts; null when none is active.
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(hud => hud.gameObject.activeInHierarchy);
        }

        // Plays as a player would until the condition holds: drives over the nearest pickup ahead, else lines the car (its gun
        // fires straight up the road) up with the nearest vehicle ahead, in the nearest lane that no obstacle coming up is in
        // or on the way to (or else away from them).
        public bool Hunt(Func<bool> until, int maxFrames)
        {
            return game.Step(() =>
            {
                var car = Session.PlayerVehicle;
                float at = car.Runner.Position, wanted = at;
                // Only pickups and vehicles further along the road than the car are considered.
                var pickup = Session.Pickups.Where(p => p.Runner.Distance > car.Runner.Distance).OrderBy(p => p.Runner.Distance).FirstOrDefault();
                var prey = Session.Vehicles.Where(v => v != car && v.Runner.Distance > car.Runner.Distance).OrderBy(v => v.Runner.Distance).FirstOrDefault();
                if (pickup != null)
                    wanted = pickup.Runner.Position;
                else if (prey != null)
                    wanted = prey.Runner.Position;
                // Obstacles from 150 behind the car to 1000 ahead.
                var obstacles = Session.Obstacles.Where(o => o.Runner.Distance > car.Runner.Distance - 150 && o.Runner.Distance < car.Runner.Distance + 1000).Select(o => o.Runner.Position).ToList();
                // A move between two positions is clear when every obstacle lies more than 120
                // outside the span. For example, from 0 to 200, an obstacle at 250 blocks it and
                // one at 330 does not.
                Func<float, float, bool> clear = (from, to) => obstacles.All(o => o < Mathf.Min(from, to) - 120f || o > Mathf.Max(from, to) + 120f);
                // True when x is on the same side of every obstacle as the car, so getting there
                // crosses none.
                Func<float, bool> away = x => obstacles.All(o => Mathf.Sign(x - o) == Mathf.Sign(at - o));
                // Five lanes, -2 to 2 lane widths, each with no obstacle within 120. Ranked:
                // reachable without crossing, then on the car's side, then the rest; ties go to
                // the lane nearest wanted. With no free lane the result is wanted.
                float target = Enumerable.Range(-2, 5).Select(lane => lane * (float)GameConstants.LaneWidth).Where(x => clear(x, x))
                    .OrderBy(x => clear(at, x) ? 0 : away(x) ? 1 : 2).ThenBy(x => Mathf.Abs(x - wanted)).DefaultIfEmpty(wanted).First();
                // && binds before ||: the wanted spot wins when there are no obstacles, or when it
                // is both free and reachable.
                if (obstacles.Count == 0 || clear(wanted, wanted) && clear(at, wanted))
                    target = wanted;
                // The finger moves 30% of the gap per frame, capped at 40. A gap of 200 moves it
                // 40; a gap of 50 moves it 15.
                pointerX += Mathf.Clamp((target - at) * 0.3f, -40f, 40f);
                Input.SetPointer(new Vector3(pointerX, 0f), true);
                // Stepping also stops once the race leaves Playing; the result then depends on
                // until alone.
                return until() || Session.State != GameSessionModel.GameState.Playing;
            }, maxFrames) && until();
        }

        // The finger on the screen, moved a little each frame until the car is at the position (false: the race left Playing first).
        bool SteerTo(float position)
        {
            // The finger is pressed before the first frame, so the car reads the pointer from the
            // start.
            Input.SetPointer(new Vector3(pointerX, 0f), true);
            return game.Step(() =>
            {
                float off = position - Session.PlayerVehicle.Runner.Position;
                // Capped at 20 a frame, half of Hunt's, for a finer approach.
                pointerX += Mathf.Clamp(off * 0.3f, -20f, 20f);
                Input.SetPointer(new Vector3(pointerX, 0f), true);
                // Within 10 of the position counts as arrived.
                return Mathf.Abs(off) < 10f || Session.State != GameSessionModel.GameState.Playing;
            }, 300) && Session.State == GameSessionModel.GameState.Playing;
        }

        // Drives into the next obstacle on the road ahead; true once the car is wrecked.
        public bool CrashIntoAnObstacle()
        {
            var car = Session.PlayerVehicle;
            // At most 20 obstacles are tried.
            for (int tries = 0; tries < 20 && car.Health.IsAlive; tries++)
            {
                // Up to 900 frames for an obstacle to appear ahead; none means giving up.
                if (!game.Step(() => Session.Obstacles.Exists(o => o.Runner.Distance > car.Runner.Distance) || !car.Health.IsAlive, 900))
                    break;
                var cones = Session.Obstacles.First(o => o.Runner.Distance > car.Runner.Distance);
                if (SteerTo(cones.Runner.Position))
                    game.Step(() => !car.Health.IsAlive || !Session.Obstacles.Contains(cones), 300);
            }
            return !car.Health.IsAlive;
        }

        // The results as FinishedHUD plays them (XP, then the score), and its button out of the race.
        public void LeaveTheResults()
        {
            // Up to 3000 frames for an active FinishedHUD whose Blocker is showing.
            Assert.True(game.Step(() => Hud<FinishedHUD>() != null && Hud<FinishedHUD>().Blocker.activeSelf, 3000));
            var results = Hud<FinishedHUD>();
            // Both results animations must have finished before the player leaves.
            Assert.True(results.ExperienceResults.IsComplete && results.ScoreResults.IsComplete);
            results.Finished();
        }
    }
}
