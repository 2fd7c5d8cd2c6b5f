/*
 * Tests each job of the scripts end to end, driving them the way the start does. The constructor
 * runs Host.Reset before every test, so each one begins with no fight, the shop closed on its
 * first item, the shipped ini read and the player at the origin. Steps go through Host.Run as the
 * start's commands, where each key and press also runs one frame, and the console text the player
 * would see comes back for matching. Assertions then read the scripts' static fields and the
 * stub's World, which every test shares, and that sharing is why the assembly turns test
 * parallelization off.
 */
using System;
using System.Drawing;
using System.Linq;
using FightClubV.Menus;
using GTA;
using GTA.Math;
using GTA.Native;
using NAudio.Wave;
using Xunit;

namespace FightClubV.Tests
{
    /// <summary>
    /// One test a job, through the scripts as the start loads them and drives them.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every one and the
        /// tests do not depend on their order.
        /// </summary>
        public JobTests()
        {
            Host.Reset();
        }

        private static Ped Player
        {
            get { return Game.Player.Character; }
        }

        /// <summary>
        /// Last takes the bouncer created most recently, so a guard put at the door later wins over
        /// any bouncer still in the world. It throws InvalidOperationException when there is none.
        /// </summary>
        private static Ped Guard()
        {
            return World.Peds.Last(p => p.Model == PedHash.Bouncer01SMM);
        }

        [Fact]
        public void SettingsReadTheIniAndKeepTheDefaultForAValueThatDoesNotRead()
        {
            Host.InNewFolder("[Keys]\nShopKey=N\n[Settings]\nPlayRoundStartSound=false\nPlayFightMusic=no\nFightMusicVolume=0.5\nPedMarkers=false\n");
            // The constructor fills the static fields that the asserts read, from the ini that
            // InNewFolder wrote into the folder it made current.
            new Settings();
            Assert.Equal(System.Windows.Forms.Keys.N, Settings.shopKey);
            Assert.False(Settings.playRoundStartSound);
            // Convert.ChangeType to bool accepts only true or false, so "no" throws. GetValue then
            // returns the default passed in, which this test requires to be true.
            Assert.True(Settings.playFightMusic);
            Assert.Equal(0.5f, Settings.fightMusicVolume);
            Assert.False(Settings.pedMarkers);
        }

        [Fact]
        public void TheArenaHasItsBlipAndAnEnemyGroupThatHatesThePlayers()
        {
            Blip blip = World.Blips.Single(b => b.Name == "Fight Club");
            Assert.Equal(BlipSprite.Punching, blip.Sprite);
            Assert.True(blip.IsShortRange);
            // A distance of exactly 0 means the blip sits on the entrance itself.
            Assert.Equal(0f, blip.Position.DistanceTo(Main.fightClubArenaEntrance));
            int players = Player.RelationshipGroup;
            Assert.NotEqual(players, Main.enemyRelationship);
            // SetRelationshipBetweenGroups stores one ordered pair per call, so hatred both ways
            // shows up as two keys: players to enemies, and enemies to players.
            Assert.Equal(Relationship.Hate, World.Relationships[Tuple.Create(players, Main.enemyRelationship)]);
            Assert.Equal(Relationship.Hate, World.Relationships[Tuple.Create(Main.enemyRelationship, players)]);
        }

        [Fact]
        public void TheDoorGuardLetsThePlayerInFromWithinOneMetre()
        {
            Ped guard = Guard();
            Assert.Equal(WeaponHash.Pistol, guard.Weapons.Held.Single());
            Assert.Equal("WORLD_HUMAN_GUARD_STAND", guard.CurrentTask);

            // At 1.1 m out along X the player is just past the one-metre reach. The tick shows no
            // help, and pressing Context does not enter.
            Player.Position = Main.fightClubArenaEntrance + new Vector3(1.1f, 0f, 0f);
            Assert.DoesNotContain("help:", Host.Run("tick", "press Context"));
            Assert.False(Main.isFightClub);

            // This goto puts the player within reach of the door. The tick then shows the help and
            // sets the guard's speech.
            Assert.Contains("help: Press ~INPUT_CONTEXT~ to enter Fight Club.", Host.Run("goto -8.017 -1295.495 29.3463", "tick"));
            Assert.Equal("GENERIC_HI", guard.Speech);
            string seen = Host.Run("press Context");
            // Matches finds the three lines anywhere in the output, but they must come in this
            // order with nothing between them.
            Assert.Matches("screen fades out\nnotify: Welcome to Fight Club by evdelio.\nscreen fades in", seen);
            Assert.True(Main.isFightClub);
            Assert.DoesNotContain(guard, World.Peds);
        }

        [Fact]
        public void StartingAFightReadiesThePlayerTheCrowdAndTheFirstEnemy()
        {
            Player.Health = 60;
            Player.Armor = 20;
            // The player starts hurt, armoured and armed, so the asserts below can show the fight
            // resetting health to 100, armour to 0 and the weapons to none.
            Player.Weapons.Give(WeaponHash.Knife, 0, true, true);

            Assert.Contains("notify: Welcome to Fight Club by evdelio.", Host.Run("key J"));
            Assert.Equal(0f, Game.WantedMultiplier);
            Assert.Equal(100, Player.Health);
            Assert.Equal(0, Player.Armor);
            Assert.Empty(Player.Weapons.Held);
            Assert.Equal(0f, Player.Position.DistanceTo(Main.fightClubArenaOrigin));
            Assert.Equal(21, Main.crowdPeds.Count);
            foreach (Ped spectator in Main.crowdPeds)
            {
                // The facing direction for a heading counted counter-clockwise from +Y, as
                // GET_HEADING_FROM_VECTOR_2D gives it. Heading 90 yields (-1, 0, 0), so a
                // spectator 10 m along +X from the centre, facing 90, points at the centre. The
                // 0.01 m tolerance absorbs float rounding.
                Vector3 ahead = new Vector3(-(float)Math.Sin(spectator.Heading * Math.PI / 180), (float)Math.Cos(spectator.Heading * Math.PI / 180), 0f);
                Assert.True((spectator.Position + ahead * 10f).DistanceTo(Main.fightClubArenaOrigin) < 0.01f); // 10 m away, facing the centre.
                Assert.True(spectator.BlockPermanentEvents);
                Assert.False(spectator.CanBeTargetted);
                Assert.Equal("WORLD_HUMAN_CHEERING", spectator.CurrentTask);
            }
            // Single also checks that round 1 has exactly one enemy.
            Ped enemy = Main.enemies.Single();
            Assert.Equal(50, enemy.Health);
            Assert.Equal(Main.enemyRelationship, enemy.RelationshipGroup);
            Assert.NotNull(enemy.CurrentBlip);
            Assert.Equal("FightAgainstHatedTargets", enemy.CurrentTask);
            Assert.Equal("GENERIC_INSULT_HIGH", enemy.Speech);
            Assert.Equal(1, Main.round);
        }

        [Fact]
        public void JStartsAFightFromAnywhereAndEndsIt()
        {
            Host.Run("goto 500 500 0", "key J");
            Assert.True(Main.isFightClub);
            Host.Run("key J");
            Assert.False(Main.isFightClub);
            Assert.Empty(Main.crowdPeds);
        }

        [Fact]
        public void ADeadEnemyIsReleasedAndAClearedRoundPaysAndSpawnsTheNext()
        {
            Host.Run("key J");
            Ped first = Main.enemies.Single();
            Blip blip = first.CurrentBlip;
            // The first tick removes the dead enemy's blip and releases it, leaving it in the
            // world. The round only moves on in the next tick.
            Host.Run("kill " + first.Handle, "tick");
            Assert.DoesNotContain(blip, World.Blips);
            Assert.True(first.IsReleased);
            Assert.Contains(first, World.Peds);
            Assert.Equal(1, Main.round);

            Host.Run("tick");
            Assert.Equal(2, Main.round);
            // Only the range of the pay, 1 to 1000, is checked.
            Assert.InRange(Main.money, 1, 1000);
            // The health added for enemies goes from 50 to 75 after round 1, and the next enemy
            // spawns with it.
            Assert.Equal(75, Main.enemyHealthAdder);
            Assert.Equal(75, Main.enemies.Single().Health);
        }

        [Fact]
        public void TheFightsScreenHoldsTheWantedLevelAndShowsRoundAndMoney()
        {
            Host.Run("key J");
            Game.Player.WantedLevel = 3;
            Main.money = 120;
            // The same tick shows the round and money help and clears the wanted level of 3 set
            // just before.
            Assert.Contains("help: Round: ~r~1~s~\nMoney: ~g~$120\n", Host.Run("tick"));
            Assert.Equal(0, Game.Player.WantedLevel);
            Assert.All(Main.crowdPeds, p => Assert.Equal("GENERIC_CHEER", p.Speech));

            // UI.EndFrame prints a help text only when it differs from the last frame's, so this
            // check passes whether the frame repeats the same help or shows none.
            string seen = Host.Run("key B");
            Assert.Contains("subtitle: Money: ~g~$120\n", seen);
            Assert.DoesNotContain("help:", seen);
        }

        [Fact]
        public void TheShopSellsEachItemForItsPriceAndClosesBackOnTheFirst()
        {
            Host.Run("key J");
            // Opening the shop draws it once with Health selected, and the right labels are the
            // prices.
            Assert.Contains("menu: Fight Club Shop\n  > Health  $500\n    Weapon  $1500\n    Friend  $3000\n", Host.Run("key B"));
            Main.money = 500;
            // The money equals the price exactly, and health 100 from the fight's start becomes
            // 125.
            Assert.Contains("notify: Successfully bought health!", Host.Run("press FrontendAccept"));
            Assert.Equal(125, Player.Health);
            Main.money = 1500;
            Assert.Contains("notify: Successfully bought a weapon!", Host.Run("press FrontendDown", "press FrontendAccept"));
            Assert.Single(Player.Weapons.Held);
            Main.money = 3000;
            // Each FrontendDown moves one item down in its own frame. Buying the friend at 3000
            // leaves exactly 0.
            Assert.Contains("notify: Successfully bought a friend!", Host.Run("press FrontendDown", "press FrontendAccept"));
            Assert.Single(Main.friends);
            Assert.Equal(0, Main.money);

            Host.Run("press FrontendCancel");
            Assert.False(Shop.menu.Visible);
            // Reopening draws the menu again because setting Visible resets the last drawn
            // selection, and the arrow is back on Health.
            Assert.Contains("  > Health", Host.Run("key B"));
            // A second B closes the shop again.
            Host.Run("key B");
            Assert.False(Shop.menu.Visible);
        }

        [Fact]
        public void ABoughtFriendFightsForThePlayerAndIsReleasedWhenDead()
        {
            Host.Run("key J");
            Main.enemyHealthAdder = 125;
            Main.money = 3000;
            // FrontendUp from Health wraps to the last item: index (0 + 3 - 1) % 3 = 2, which is
            // Friend.
            Host.Run("key B", "press FrontendUp", "press FrontendAccept");
            Ped friend = Main.friends.Single();
            // The friend gets the enemy health value set above, 125.
            Assert.Equal(125, friend.Health);
            // The friend stands within 3 m of the centre, and the extra 0.01 allows for float
            // rounding.
            Assert.True(friend.Position.DistanceTo(Main.fightClubArenaOrigin) < 3.01f);
            Assert.Equal(Player.RelationshipGroup, friend.RelationshipGroup);
            Assert.True(friend.CurrentBlip.IsFriendly);
            Assert.Equal("FightAgainstHatedTargets", friend.CurrentTask);

            Blip blip = friend.CurrentBlip;
            // As with enemies, a dead friend leaves the list and loses its blip but stays in the
            // world, released.
            Host.Run("kill " + friend.Handle, "tick");
            Assert.Empty(Main.friends);
            Assert.DoesNotContain(blip, World.Blips);
            Assert.True(friend.IsReleased);
            Assert.Contains(friend, World.Peds);
        }

        [Fact]
        public void ASpectatorThePlayerHitsTurnsEnemyAndCountsTowardTheRound()
        {
            Host.Run("key J");
            Ped first = Main.enemies.Single();
            Ped spectator = Main.crowdPeds[0];
            // hit deals 10 damage with the player's character recorded as the attacker. The tick
            // then turns the spectator into a full enemy.
            Host.Run("hit " + spectator.Handle, "tick");
            Assert.DoesNotContain(spectator, Main.crowdPeds);
            Assert.Contains(spectator, Main.enemies);
            Assert.Equal(Main.enemyRelationship, spectator.RelationshipGroup);
            Assert.NotNull(spectator.CurrentBlip);
            Assert.True(spectator.CanBeTargetted);
            Assert.False(spectator.BlockPermanentEvents);
            Assert.Equal("FightAgainstHatedTargets", spectator.CurrentTask);

            // Two ticks again: one releases the dead, the next checks the round. With the
            // spectator enemy still alive, round 1 is not cleared.
            Host.Run("kill " + first.Handle, "tick", "tick");
            Assert.Equal(1, Main.round);
            Host.Run("kill " + spectator.Handle, "tick", "tick");
            Assert.Equal(2, Main.round);
        }

        [Fact]
        public void MarkersAreDrawnRedOverEnemiesAndBlueOverFriendsWhenOn()
        {
            Host.Run("key J");
            // Called directly, so no money or menu is needed.
            Main.CreateFriend();
            Host.Run("tick");
            foreach (Ped ped in new[] { Main.enemies.Single(), Main.friends.Single() })
            {
                // Markers are matched on X and Y alone because each one floats above its ped.
                Marker marker = World.Markers.Single(m => m.Position.X == ped.Position.X && m.Position.Y == ped.Position.Y);
                Assert.Equal(MarkerType.UpsideDownCone, marker.Type);
                // The marker must be above the head bone, which the stub puts 0.6 m over the ped's
                // position.
                Assert.True(marker.Position.Z > ped.GetBoneCoord(Bone.SKEL_Head).Z);
                Assert.Equal(ped == Main.enemies[0] ? Color.Red : Color.Blue, marker.Color);
            }

            Settings.pedMarkers = false;
            Host.Run("tick");
            // Frame clears World.Markers before every tick, so an empty list means nothing was
            // drawn in this one.
            Assert.Empty(World.Markers);
        }

        [Fact]
        public void EWalksThePlayerOutAndDeathEndsTheFight()
        {
            Host.Run("key J");
            string seen = Host.Run("key E");
            // The count in the message is the round reached, 1 here. Afterwards the player stands
            // exactly on the entrance.
            Assert.Matches("screen fades out\nnotify: You did 1 rounds at the Fight Club.\nscreen fades in", seen);
            Assert.False(Main.isFightClub);
            Assert.Equal(0f, Player.Position.DistanceTo(Main.fightClubArenaEntrance));

            Host.Run("key J");
            // Health 0 makes the player's character dead, and this ending's message says survived
            // instead of did.
            Assert.Contains("notify: You survived 1 rounds at the Fight Club.", Host.Run("kill " + Player.Handle, "tick"));
            Assert.False(Main.isFightClub);
        }

        [Fact]
        public void EndingAFightClearsTheArenaAndPutsANewGuardAtTheDoor()
        {
            Host.Run("key J");
            Main.CreateFriend();
            // A dead ped exactly 90 m from the centre that no list of the scripts holds, which
            // ending the fight is still expected to remove.
            Ped body = World.CreateRandomPed(Main.fightClubArenaOrigin.Around(90f));
            body.Health = 0;
            // Gathered now because ending the fight empties these lists.
            Ped[] arena = Main.crowdPeds.Concat(Main.enemies).Concat(Main.friends).Concat(new[] { body }).ToArray();
            Ped guard = Guard();
            // Values away from their start, so the reset to 0, 0 and 50 below is visible.
            Main.round = 3;
            Main.money = 700;
            Main.enemyHealthAdder = 100;

            Host.Run("key J");
            Assert.NotSame(guard, Guard());
            Assert.Equal("WORLD_HUMAN_GUARD_STAND", Guard().CurrentTask);
            // The multiplier, 0 during a fight, is back to 1.
            Assert.Equal(1f, Game.WantedMultiplier);
            Assert.Empty(arena.Intersect(World.Peds));
            Assert.Empty(Main.crowdPeds.Concat(Main.enemies).Concat(Main.friends));
            Assert.Equal(0, Main.round);
            Assert.Equal(0, Main.money);
            Assert.Equal(50, Main.enemyHealthAdder);
        }

        [Fact]
        public void FightMusicPlaysAgainAtItsVolumeWhenStoppedAndEachRoundPlaysTheStartSound()
        {
            // Set before the fight starts, so the music begins at this volume.
            Settings.fightMusicVolume = 0.5f;
            Host.Run("key J");
            DirectSoundOut first = Main.fightMusicPlayer;
            Main.StopFightMusic(); // As at the end of the track.
            // The tick finds the music stopped and starts a new player at the same volume.
            Host.Run("tick");
            Assert.NotSame(first, Main.fightMusicPlayer);
            Assert.Equal(0.5f, Main.waveChannel.Volume);
            // A read that returns more than 0 bytes shows the new reader decodes the mp3.
            Assert.True(Main.mp3Reader.Read(new byte[4096], 0, 4096) > 0);

            Settings.playFightMusic = false;
            // With music off and the reader cleared, a reader seen after the next round can only
            // come from the round start sound, which plays at volume 1.
            Main.mp3Reader = null;
            Host.Run("kill " + Main.enemies[0].Handle, "tick", "tick");
            Assert.True(Main.mp3Reader.Read(new byte[4096], 0, 4096) > 0);
            Assert.Equal(1f, Main.waveChannel.Volume);
        }
    }
}
