/*
 * Exercises the fight club's rules by driving a test host with scripted commands such as key
 * presses, ticks and kills, then checking the static state on Main and Settings and the
 * notifications that Host.Run returns. That state is static, so the per-test reset keeps a round,
 * money or enemies from leaking between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using Xunit;

namespace FightClubV.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        public RuleTests()
        {
            // xUnit builds a new instance for each test, so this reset runs before every one.
            Host.Reset();
        }

        [Fact]
        public void AMissingIniKeepsEveryDefault()
        {
            // Non-default values are set first, so the test proves that a new Settings restores
            // each default rather than merely leaving it alone.
            Settings.shopKey = System.Windows.Forms.Keys.N;
            Settings.playRoundStartSound = Settings.playFightMusic = Settings.pedMarkers = false;
            Settings.fightMusicVolume = 0.5f;
            Host.InNewFolder(null);
            new Settings();
            Assert.Equal(System.Windows.Forms.Keys.B, Settings.shopKey);
            Assert.True(Settings.playRoundStartSound && Settings.playFightMusic && Settings.pedMarkers);
            Assert.Equal(1f, Settings.fightMusicVolume);
        }

        [Fact]
        public void EachRoundDrawsItsBracketOfEnemiesAndAbilityAndWeaponsComeFromRoundFive()
        {
            Host.Run("key J");
            Main.rand = new Random(5);
            foreach (int round in new[] { 1, 4, 5, 9, 10, 14, 15, 19, 20, 24, 25, 29, 30, 40 })
            {
                HashSet<int> counts = new HashSet<int>();
                bool armed = false;
                for (int draw = 0; draw < 60; draw++)
                {
                    Main.DeleteEnemies();
                    // The tick starts the next round, so this is set one below the round under
                    // test.
                    Main.round = round - 1;
                    Host.Run("tick");
                    counts.Add(Main.enemies.Count);
                    armed |= Main.enemies.Any(e => e.Weapons.Held.Count > 0);
                    // For example, round 9 gives (9+5)/5-1 = 1 and round 14 gives 19/5-1 = 2.
                    Assert.All(Main.enemies, e => Assert.Equal(round <= 14 ? (round + 5) / 5 - 1 : -1, e.CombatAbility)); // -1: left at the ped's default.
                }
                // Round 20 allows 1 to 5 enemies (25/5), while round 40 gives 9, capped at 7.
                // Sixty draws with seed 5 are expected to hit every size.
                Assert.Equal(Enumerable.Range(1, Math.Min((round + 5) / 5, 7)), counts.OrderBy(c => c));
                Assert.Equal(round >= 5, armed);
            }
        }

        [Fact]
        public void APurchaseIsRefusedWhenTheMoneyIsShort()
        {
            Host.Run("key J", "key B");
            foreach ((int price, string item) in new[] { (500, "health"), (1500, "a weapon"), (3000, "a friend") })
            {
                // The price is one dollar short, and the money must stay unchanged after the
                // refusal.
                Main.money = price - 1;
                Assert.Contains("notify: You need $" + price + " to buy " + item + ".", Host.Run("press FrontendAccept"));
                Assert.Equal(price - 1, Main.money);
                // Moves to the next menu item, in the order health, weapon, friend.
                Host.Run("press FrontendDown");
            }
            Assert.Equal(100, Game.Player.Character.Health);
            Assert.Empty(Game.Player.Character.Weapons.Held);
            Assert.Empty(Main.friends);
        }

        [Fact]
        public void LeavingTheArenaForfeitsFrom13Point5Metres()
        {
            Host.Run("key J");
            Game.Player.Character.Position = Main.fightClubArenaOrigin + new Vector3(13.49f, 0f, 0f);
            Assert.DoesNotContain("forfeited", Host.Run("tick"));
            Assert.True(Main.isFightClub);

            // 13.49 metres stays in the fight, while 13.5 forfeits, so the limit itself counts as
            // leaving.
            Game.Player.Character.Position = Main.fightClubArenaOrigin + new Vector3(13.5f, 0f, 0f);
            Assert.Contains("notify: You forfeited by leaving the arena.", Host.Run("tick"));
            Assert.False(Main.isFightClub);
            Assert.Equal(0f, Game.Player.Character.Position.DistanceTo(Main.fightClubArenaEntrance));
        }

        [Fact]
        public void WithBothSoundsOffAFightRunsWithoutTheMp3Files()
        {
            Settings.playFightMusic = Settings.playRoundStartSound = false;
            Main.mp3Reader = null;
            Host.InNewFolder(null);
            Host.Run("key J");
            // Killing the single round-1 enemy and ticking twice advances to round 2.
            Host.Run("kill " + Main.enemies[0].Handle, "tick", "tick");
            Assert.Equal(2, Main.round);
            Host.Run("key J");
            Assert.False(Main.isFightClub);
            Assert.Null(Main.mp3Reader);
        }
    }
}
