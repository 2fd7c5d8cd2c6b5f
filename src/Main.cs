using GTA;
using GTA.Math;
using GTA.Native;
using NAudio.Wave;
using NativeUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FightClubV
{
    /// <summary>
    /// Owns all arena state as statics so that Entrance, Shop and Settings can reach it. Every tick
    /// it runs rounds, music and crowd checks while isFightClub is set.
    /// </summary>
    public class Main : Script
    {
        // Variables
        public static bool isFightClub;
        public static int round;
        public static int money;
        /// <summary>
        /// Health given to each new ped, friends included. It starts at 50 and grows by 25 per
        /// cleared round, so the enemies of round 3 spawn with 100.
        /// </summary>
        public static int enemyHealthAdder = 50;

        public static List<Ped> friends = new List<Ped>();
        public static List<Ped> enemies = new List<Ped>();
        public static List<Ped> crowdPeds = new List<Ped>();
        public static Random rand = new Random();

        public static Vector3 fightClubArenaEntrance;
        public static Vector3 fightClubArenaOrigin;

        /// <summary>
        /// Handle returned by AddRelationshipGroup in Init. Enemies and angered spectators are
        /// moved into this group.
        /// </summary>
        public static int enemyRelationship;

        public static Mp3FileReader mp3Reader;
        public static WaveChannel32 waveChannel;

        public static MenuPool menuPool = new MenuPool();

        /// <summary>
        /// Replaced by PlayFightMusic on every replay. StopFightMusic only stops the instance held
        /// here.
        /// </summary>
        public static DirectSoundOut fightMusicPlayer = new DirectSoundOut();

        public Main()
        {
            Init();
            Tick += OnTick;
            KeyDown += OnKeyDown;
        }

        public static void Init()
        {
            fightClubArenaEntrance = new Vector3(-8.017f, -1295.495f, 29.3463f); // The exact entrance of the arena.
            fightClubArenaOrigin = new Vector3(-30.4225f, -1234.294f, 29.335f); // The centre of the arena.

            Blip blip = World.CreateBlip(fightClubArenaEntrance); // Create a blip at the entrance.
            blip.Sprite = BlipSprite.Punching; // Set the blip to a punch.
            blip.SetBlipName("Fight Club"); // Name the blip.
            blip.IsShortRange = true; // Make the blip short range.

            enemyRelationship = World.AddRelationshipGroup("fightClubEnemyRelationShipGroup"); // Add a new relationship group for enemies.
            // Set the player group to hate enemies and vice versa.
            World.SetRelationshipBetweenGroups(Relationship.Hate, Game.Player.Character.RelationshipGroup, enemyRelationship);
            World.SetRelationshipBetweenGroups(Relationship.Hate, enemyRelationship, Game.Player.Character.RelationshipGroup);
        }

        /// <summary>
        /// Spawns one enemy within 3 m of the arena centre, scaled to the current round. It adds
        /// the enemy to enemies so RoundCheck can count it.
        /// </summary>
        public static void CreateEnemy()
        {
            Ped ped = World.CreateRandomPed(fightClubArenaOrigin.Around(3f)); // Choose a random Ped and position it near center of Fight Club.
            ped.Health = enemyHealthAdder; // Modify this Ped health to create stonger enemies.
            ped.RelationshipGroup = enemyRelationship; // Modify this Ped relationship group to hate the players relationship group.
            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, ped, 46, true); // Set this Ped to always fight.
            ped.AddBlip(); // Add a blip to this Ped.
            ped.Task.FightAgainstHatedTargets(50f); // Make this Ped instantly attack nearby enemies.
            ped.AlwaysKeepTask = true; // Always make this enemy want to attack.

            // Weapons appear only from round 5 onward. Each enemy then has a 1 in 5 chance of one
            // of five melee weapons, so any given weapon has a 1 in 25 chance.
            if (round > 4) // If you are past round 4 we want to equip them sometimes.
            {
                // The upper bound of Random.Next is exclusive, so (1, 6) yields 1 to 5.
                int i = rand.Next(1, 6);
                if (i == 1) // 1 in 5 chance.
                {
                    int r = rand.Next(1, 6); // Pick random number between 1 and 5.
                    if (r == 1) // Equip a Knife.
                    {
                        ped.Weapons.Give(WeaponHash.Knife, 0, true, true); // Give them the weapon.
                    }
                    if (r == 2) // Equip a Machete.
                    {
                        ped.Weapons.Give(WeaponHash.Machete, 0, true, true); // Give them the weapon.
                    }
                    if (r == 3) // Equip a Bat.
                    {
                        ped.Weapons.Give(WeaponHash.Bat, 0, true, true); // Give them the weapon.
                    }
                    if (r == 4) // Equip a Bottle.
                    {
                        ped.Weapons.Give(WeaponHash.Bottle, 0, true, true); // Give them the weapon.
                    }
                    if (r == 5) // Equip a Crowbar.
                    {
                        ped.Weapons.Give(WeaponHash.Crowbar, 0, true, true); // Give them the weapon.
                    }
                }
            }

            ped.PlayAmbientSpeech("GENERIC_INSULT_HIGH", true); // Make the enemy say an insult.

            enemies.Add(ped);

            // From round 15 on no branch matches, so no combat ability is set and the ped keeps
            // its default.
            if (round <= 4) // If the next round is 4 or less we want a level one brawler.
            {
                Function.Call(Hash.SET_PED_COMBAT_ABILITY, ped, 0);
            }
            else if (round <= 9) // If the next round is 9 or less we want a level two brawler.
            {
                Function.Call(Hash.SET_PED_COMBAT_ABILITY, ped, 1);
            }
            else if (round <= 14) // If the next round is 14 or less we want a level three brawler.
            {
                Function.Call(Hash.SET_PED_COMBAT_ABILITY, ped, 2);
            }
        }

        public static void DeleteEnemies()
        {
            // The index is stepped back after each RemoveAt, so index 0 is removed every time
            // until the list is empty.
            for (int i = 0; i < enemies.Count; i++)
            {
                enemies[i].Delete(); // Delete this enemy.
                enemies.RemoveAt(i); // Remove this enemy slot.
                i--; // Modify i for next cycle.
            }
        }

        /// <summary>
        /// Deletes every dead ped within 100 m of the centre, including ambient ones, not just the
        /// tracked lists.
        /// </summary>
        public static void DeleteDead()
        {
            foreach (Ped ped in World.GetNearbyPeds(fightClubArenaOrigin, 100f)) // Get all Peds in 100 meter radius.
            {
                if (ped.IsDead) // If this Ped is dead.
                {
                    ped.Delete(); // Delete this Ped.
                }
            }
        }

        /// <summary>
        /// Same setup as CreateEnemy, but the ped joins the player's relationship group and gets a
        /// friendly blip. Its health follows the current enemy health value.
        /// </summary>
        public static void CreateFriend()
        {
            Ped ped = World.CreateRandomPed(fightClubArenaOrigin.Around(3f)); // Choose a random Ped and position it near center of Fight Club.
            ped.Health = enemyHealthAdder; // Modify this Ped health to create stonger enemies.
            ped.RelationshipGroup = Game.Player.Character.RelationshipGroup; // Set this Peds relationship group to the player group.
            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, ped, 46, true); // Set this Ped to always fight.
            ped.AddBlip(); // Add a blip to this Ped.
            ped.CurrentBlip.IsFriendly = true; // Make the blip appear as friendly.
            ped.Task.FightAgainstHatedTargets(50f); // Make this Ped instantly attack nearby enemies.
            ped.AlwaysKeepTask = true; // Always make this enemy want to attack.

            if (round > 4) // If you are past round 4 we want to equip them sometimes.
            {
                int i = rand.Next(1, 6);
                if (i == 1) // 1 in 5 chance.
                {
                    int r = rand.Next(1, 6); // Pick random number between 1 and 5.
                    if (r == 1) // Equip a Knife.
                    {
                        ped.Weapons.Give(WeaponHash.Knife, 0, true, true); // Give them the weapon.
                    }
                    if (r == 2) // Equip a Machete.
                    {
                        ped.Weapons.Give(WeaponHash.Machete, 0, true, true); // Give them the weapon.
                    }
                    if (r == 3) // Equip a Bat.
                    {
                        ped.Weapons.Give(WeaponHash.Bat, 0, true, true); // Give them the weapon.
                    }
                    if (r == 4) // Equip a Bottle.
                    {
                        ped.Weapons.Give(WeaponHash.Bottle, 0, true, true); // Give them the weapon.
                    }
                    if (r == 5) // Equip a Crowbar.
                    {
                        ped.Weapons.Give(WeaponHash.Crowbar, 0, true, true); // Give them the weapon.
                    }
                }
            }

            ped.PlayAmbientSpeech("GENERIC_INSULT_HIGH", true); // Make the friend say an insult.

            friends.Add(ped);

            if (round <= 4) // If the next round is 4 or less we want a level one brawler.
            {
                Function.Call(Hash.SET_PED_COMBAT_ABILITY, ped, 0);
            }
            else if (round <= 9) // If the next round is 9 or less we want a level two brawler.
            {
                Function.Call(Hash.SET_PED_COMBAT_ABILITY, ped, 1);
            }
            else if (round <= 14) // If the next round is 14 or less we want a level three brawler.
            {
                Function.Call(Hash.SET_PED_COMBAT_ABILITY, ped, 2);
            }
        }

        public static void DeleteFriends()
        {
            for (int i = 0; i < friends.Count; i++)
            {
                friends[i].Delete(); // Delete this friend.
                friends.RemoveAt(i); // Remove this friend slot.
                i--; // Modify i for next cycle.
            }
        }

        /// <summary>
        /// The 21 spectators stand within 10 m of the centre. Blocking events keeps them passive
        /// until CrowdCheck turns one hostile.
        /// </summary>
        public static void CreateCrowd() // Create the crowd Peds so its not a disaster with 100 Peds all following you around and killing each other.
        {
            for (int i = 0; i < 21; i++) // Spawn 21 Peds that will act as spectators.
            {
                Ped ped = World.CreateRandomPed(fightClubArenaOrigin.Around(10f)); // Create them within 10 meters of center.
                ped.BlockPermanentEvents = true; // Block events so they dont try to kill you until you kill one of them.
                ped.CanBeTargetted = false; // Make them unable to be targetted by enemies.
                // The heading is computed from the vector pointing toward the centre, after the
                // ped has been placed, so each spectator faces the arena.
                ped.Heading = Function.Call<float>(Hash.GET_HEADING_FROM_VECTOR_2D, fightClubArenaOrigin.X - ped.Position.X, fightClubArenaOrigin.Y - ped.Position.Y); // Make them face the center.
                ped.StartScenarioInPlace("WORLD_HUMAN_CHEERING", false); // Make them cheer.

                crowdPeds.Add(ped);
            }
        }

        public static void DeleteCrowd()
        {
            for (int i = 0; i < crowdPeds.Count; i++)
            {
                crowdPeds[i].Delete(); // Delete this crowd Ped.
                crowdPeds.RemoveAt(i); // Remove this crowd Ped slot.
                i--; // Modify i for next cycle.
            }
        }

        public static void DrawPedMarkers()
        {
            if (Settings.pedMarkers) // Only draw markers if Settings say to.
            {
                foreach (var e in enemies) // Draw marker on all enemies.
                {
                    World.DrawMarker(MarkerType.UpsideDownCone, e.GetBoneCoord(Bone.SKEL_Head) + e.UpVector * 0.75f, Vector3.Zero, Vector3.Zero, new Vector3(0.25f, 0.25f, 0.25f), System.Drawing.Color.Red); // Red marker on enemies.
                }

                foreach (var f in friends) // Draw marker on all friends.
                {
                    World.DrawMarker(MarkerType.UpsideDownCone, f.GetBoneCoord(Bone.SKEL_Head) + f.UpVector * 0.75f, Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.25f, 0.25f), System.Drawing.Color.Blue); // Blue marker on friends.
                }
            }
        }

        public static void CheckFriends()
        {
            // A dead friend's blip is removed and the ped is released to the game. Friends that
            // are still alive stay tracked until DeleteFriends runs.
            if (friends.Count >= 1) // If there is at least 1 friend spawned.
            {
                for (int i = 0; i < friends.Count; i++) // Loop through all friends in the list.
                {
                    if (friends[i].IsDead) // If this friend is dead.
                    {
                        friends[i].CurrentBlip.Remove(); // Remove this friends blip from minimap.
                        friends[i].MarkAsNoLongerNeeded(); // Free up token for this friend.
                        // RemoveAt without stepping i back skips the element that slides into this
                        // slot. That ped is checked again on the next tick.
                        friends.RemoveAt(i); // Remove this friend entirely.
                    }
                }
            }
        }

        /// <summary>
        /// Called every tick. While enemies remain, it only removes the dead ones. Once the list is
        /// empty, it pays out a reward and spawns the next round.
        /// </summary>
        public static void RoundCheck()
        {
            if (enemies.Count >= 1) // If we still have active enemies.
            {
                for (int i = 0; i < enemies.Count; i++) // Loop through all enemies in the list.
                {
                    if (enemies[i].IsDead) // If this enemy is dead.
                    {
                        enemies[i].CurrentBlip.Remove(); // Remove this enemies blip from minimap.
                        enemies[i].MarkAsNoLongerNeeded(); // Free up token for this enemy.
                        enemies.RemoveAt(i); // Remove this enemy entirely.
                    }
                }
            }
            else if (enemies.Count <= 0) // If we dont have any active enemies.
            {
                enemyHealthAdder = enemyHealthAdder + 25; // Add 25 health for the next enemies to spawn with.
                // The reward is 1 to 1000 per cleared round. Rounds cleared before the opening
                // spawn also pay.
                money = money + rand.Next(1, 1001); // Reward player with a random amount of money.
                round++; // Add a round.
                PlayRoundStartSound(); // Play start round sound.
                // The maximum enemy count rises by one every five rounds. For example, round 12
                // draws 1 to 3 enemies.
                if (round <= 4) // If the next round is 4 or less we want 1 enemy.
                {
                    CreateEnemy();
                }
                else if (round <= 9) // If the next round is 9 or less we want between 1 and 2 enemies.
                {
                    int i = rand.Next(1, 3); // Pick a random number between 1 and 2.
                    for (int e = 0; e < i; e++) // For however many times that was picked.
                    {
                        CreateEnemy(); // Create an enemy.
                    }
                }
                else if (round <= 14) // If the next round is 14 or less we want between 1 and 3 enemies.
                {
                    int i = rand.Next(1, 4); // Pick a random number between 1 and 3.
                    for (int e = 0; e < i; e++) // For however many times that was picked.
                    {
                        CreateEnemy(); // Create an enemy.
                    }
                }
                else if (round <= 19) // If the next round is 19 or less we want between 1 and 4 enemies.
                {
                    int i = rand.Next(1, 5); // Pick a random number between 1 and 4.
                    for (int e = 0; e < i; e++) // For however many times that was picked.
                    {
                        CreateEnemy(); // Create an enemy.
                    }
                }
                else if (round <= 24) // If the next round is 24 or less we want between 1 and 5 enemies.
                {
                    int i = rand.Next(1, 6); // Pick a random number between 1 and 5.
                    for (int e = 0; e < i; e++) // For however many times that was picked.
                    {
                        CreateEnemy(); // Create an enemy.
                    }
                }
                else if (round <= 29) // If the next round is 29 or less we want between 1 and 6 enemies.
                {
                    int i = rand.Next(1, 7); // Pick a random number between 1 and 6.
                    for (int e = 0; e < i; e++) // For however many times that was picked.
                    {
                        CreateEnemy(); // Create an enemy.
                    }
                }
                else if (round >= 34 || round <= 34) // Every later round we want between 1 and 7 enemies.
                {
                    int i = rand.Next(1, 8); // Pick a random number between 1 and 7.
                    for (int e = 0; e < i; e++) // For however many times that was picked.
                    {
                        CreateEnemy(); // Create an enemy.
                    }
                }
            }
        }

        public static void CrowdCheering()
        {
            for (int i = 0; i < crowdPeds.Count; i++)
            {
                crowdPeds[i].PlayAmbientSpeech("GENERIC_CHEER", false); // Play crowd cheer speech continously.
            }
        }

        /// <summary>
        /// A spectator hit by the player is turned into an enemy and moved from crowdPeds to
        /// enemies. RoundCheck then counts it toward the round.
        /// </summary>
        private void CrowdCheck()
        {
            for (int i = 0; i < crowdPeds.Count; i++) // Loop through all crowd peds.
            {
                if (crowdPeds[i].HasBeenDamagedBy(Game.Player.Character)) // Check if the terrorized a crowd ped.
                {
                    // Make the crowd Ped become an enemy.
                    crowdPeds[i].BlockPermanentEvents = false;
                    crowdPeds[i].CanBeTargetted = true;
                    crowdPeds[i].RelationshipGroup = enemyRelationship;
                    Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, crowdPeds[i], 46, true);
                    crowdPeds[i].AddBlip();
                    crowdPeds[i].Task.FightAgainstHatedTargets(50f);
                    crowdPeds[i].AlwaysKeepTask = true;
                    enemies.Add(crowdPeds[i]);
                    crowdPeds.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Each call makes a new reader and output device that no field keeps; both are released
        /// once the sound stops. The shared mp3Reader and waveChannel fields are overwritten.
        /// </summary>
        public static void PlayRoundStartSound()
        {
            if(Settings.playRoundStartSound)
            {
                mp3Reader = new Mp3FileReader(@"scripts\Fight Club\roundstart.mp3");
                waveChannel = new WaveChannel32(mp3Reader);
                // With padding turned off, the stream ends at the end of the file. Playback then
                // reaches Stopped, which FightMusicLoop uses to replay the track.
                waveChannel.PadWithZeroes = false;
                DirectSoundOut player = new DirectSoundOut();
                ReleaseWhenStopped(player, waveChannel);
                player.Init(waveChannel);
                player.Play();
            }
        }

        public static void PlayFightMusic()
        {
            if (Settings.playFightMusic)
            {
                mp3Reader = new Mp3FileReader(@"scripts\Fight Club\fightmusic.mp3");
                waveChannel = new WaveChannel32(mp3Reader);
                // The volume comes from the ini file, where the default is 1.
                waveChannel.Volume = Settings.fightMusicVolume;
                waveChannel.PadWithZeroes = false;
                fightMusicPlayer = new DirectSoundOut();
                ReleaseWhenStopped(fightMusicPlayer, waveChannel);
                fightMusicPlayer.Init(waveChannel);
                fightMusicPlayer.Play();
            }
        }

        /// <summary>
        /// Disposes the output device, and the channel with its reader and open file, once playback
        /// has stopped, at the end of the track or by Stop.
        /// </summary>
        private static void ReleaseWhenStopped(DirectSoundOut player, WaveChannel32 channel)
        {
            player.PlaybackStopped += (sender, e) =>
            {
                player.Dispose();
                channel.Dispose(); // Disposes the reader too.
            };
        }

        public static void StopFightMusic()
        {
            if (Settings.playFightMusic)
            {
                fightMusicPlayer.Stop(); // Stop fight music.
            }
        }

        /// <summary>
        /// Polled every tick. It restarts the track whenever the player has stopped, which loops
        /// the music for as long as the fight lasts.
        /// </summary>
        public static void FightMusicLoop()
        {
            if (Settings.playFightMusic) // If we are playing fight music
            {
                if (fightMusicPlayer != null) // If there is a music player.
                {
                    if (fightMusicPlayer.PlaybackState == PlaybackState.Stopped) // If the music has stopped.
                    {
                        PlayFightMusic(); // Play the music again.
                    }
                }
            }
        }

        /// <summary>
        /// Moving 13.5 m or more from the centre ends the fight as a forfeit. The arena spawns lie
        /// within 10 m of the centre.
        /// </summary>
        private void DistanceCheck()
        {
            if (Game.Player.Character.Position.DistanceTo(fightClubArenaOrigin) >= 13.5f) // If we are farther away from the arena center than 13.5f
            {
                LeaveFightClub(); // Use this method to fade out and leave the fight.
                UI.Notify("You forfeited by leaving the arena."); // Prompt the user that they forfeited.
            }
        }

        /// <summary>
        /// The order matters. Script.Wait blocks this script for five seconds before the crowd and
        /// the first enemy spawn, and isFightClub is set last, so OnTick stays idle until
        /// everything exists.
        /// </summary>
        public static void StartFightClub()
        {
            UI.Notify("Welcome to Fight Club by evdelio."); // Welcome the player.
            Game.WantedMultiplier = 0f; // Remove wanted levels.
            Game.Player.Character.Health = 100; // Reset the player health as well.
            Game.Player.Character.Armor = 0; // Reset the player armor just in case.
            Game.Player.Character.Weapons.RemoveAll(); // Remove all the weapons just in case.
            Game.Player.Character.Position = fightClubArenaOrigin; // Teleport them to the center of arena.
            // The player is teleported before this wait, so peds spawn after the surroundings have
            // had time to load.
            Script.Wait(5000); // Wait 5 seconds.
            CreateCrowd(); // Create the crowd.
            CreateEnemy(); // Create the first enemy.
            PlayFightMusic(); // Play the fight music.
            PlayRoundStartSound(); // Play the round start sound.
            // The round counter is set after the spawn, so CreateEnemy reads the previous value,
            // 0, when it scales the first enemy.
            round = 1; // Set the round to 1.
            isFightClub = true; // Set is Fight Club to true.
        }

        /// <summary>
        /// Restores wanted levels, recreates the entrance guard and clears all spawned peds. It
        /// then resets round, money and enemy health to their starting values.
        /// </summary>
        private void EndFightClub()
        {
            Scripts.Entrance.Init(); // Re-initialize the entrance so someone can enter another fight.
            Game.WantedMultiplier = 1f; // Give back wanted levels.
            StopFightMusic(); // Stop the music.
            DeleteCrowd(); // Delete the crowd.
            DeleteEnemies(); // Delete the enemies.
            DeleteFriends(); // Delete the friends.
            // This runs after the tracked lists are cleared, so it removes any bodies left behind
            // by peds that were released earlier.
            DeleteDead(); // Delete extra dead bodies.
            round = 0; // Reset round.
            money = 0; // Reset money.
            enemyHealthAdder = 50; // Reset enemy health.
            isFightClub = false; // Set is Fight Club to false.
        }

        private void LeaveFightClub()
        {
            Game.FadeScreenOut(500); // Fade out screen.
            Script.Wait(1000);
            // The round count is shown before EndFightClub resets it to 0.
            UI.Notify("You did " + round.ToString() + " rounds at the Fight Club.", true); // Prompt stats.
            EndFightClub(); // End the fight.
            Game.Player.Character.Position = fightClubArenaEntrance; // Teleport them outside the arena.
            Script.Wait(1000);
            Game.FadeScreenIn(500); // Fade in screen.
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (Main.isFightClub) // If we are inside of Fight Club.
            {
                Game.Player.WantedLevel = 0; // Remove wanted level if we have one.
                // The density multipliers apply to one frame only, so they must be called on every
                // tick.
                Function.Call(Hash.SET_PED_DENSITY_MULTIPLIER_THIS_FRAME, 0f); // Keep ambient peds away.
                Function.Call(Hash.SET_VEHICLE_DENSITY_MULTIPLIER_THIS_FRAME, 0f); // Keep ambient vehicles away.

                CrowdCheering(); // Start Crowd Cheering loop.
                RoundCheck(); // Start round check.
                CheckFriends(); // Start Friend Check.
                FightMusicLoop(); // Only loops if the fight music is already playing.
                DrawPedMarkers(); // Only draws markers if Settings says to.
                CrowdCheck(); // Start Crowd check.
                DistanceCheck(); // Start Distance check.

                // NativeUI menus respond only while ProcessMenus runs each tick. The menu
                // therefore works only during a fight.
                menuPool.ProcessMenus(); // Must be called in Tick to make the menu function.

                if (!Menus.Shop.menu.Visible) // Only show if the menu isnt visible.
                {
                    Utils.DisplayHelpTextThisFrame("Round: ~r~" + round.ToString() + "~s~\nMoney: ~g~$" + money.ToString()); // Displays current stats at helptext.
                    // IsKeyPressed is true for as long as the key is held. LeaveFightClub clears
                    // isFightClub before the next tick, which keeps it from firing twice.
                    if (Game.IsKeyPressed(System.Windows.Forms.Keys.E)) // If player presses E
                    {
                        LeaveFightClub(); // Leave Fight Club.
                    }
                }
                else
                {
                    UI.ShowSubtitle("Money: ~g~$" + money.ToString(), 0); // Only display current money if the menu is visible.
                }

                if (Game.Player.Character.IsDead) // If the player is dead.
                {
                    // The wait gives the game time to respawn the player before the cleanup runs.
                    Script.Wait(14000);
                    UI.Notify("You survived " + round.ToString() + " rounds at the Fight Club.", true); // Prompt the player respawning.
                    EndFightClub();
                }
            }
        }

        private void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // J toggles the fight from anywhere, skipping the entrance and its fade.
            if (e.KeyCode == System.Windows.Forms.Keys.J) // If the player presses J.
            {
                if (isFightClub == false) // If Fight Club is not active.
                {
                    StartFightClub(); // Start Fight Club.
                }
                else // If Fight Club is active.
                {
                    EndFightClub(); // End Fight Club.
                }
            }

            if (isFightClub) // Only works if we are inside of Fight Club.
            {
                if (e.KeyCode == Settings.shopKey) // If player presses the ShopKey. (Default: B)
                {
                    Menus.Shop.menu.Visible = !Menus.Shop.menu.Visible; // Toggle the visiblity of the shop menu.
                }
            }
        }
    }
}

// Custom Methods
namespace FightClubV
{
    public static class Utils
    {
        public static void DisplayHelpTextThisFrame(string text)
        {
            // Help text must be built with begin, add-component and end calls, in that order.
            Function.Call((Hash)0x8509B634FBE7DA11, "STRING"); // BEGIN_TEXT_COMMAND_DISPLAY_HELP
            Function.Call((Hash)0x6C188BE134E074AA, text); // ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME
            Function.Call((Hash)0x238FFE5C7B0498A6, 0, 0, 1, -1); // END_TEXT_COMMAND_DISPLAY_HELP
        }

        public static void StartScenarioInPlace(this Ped ped, string scenarioName, bool playEnterAnim)
        {
            Function.Call(Hash.TASK_START_SCENARIO_IN_PLACE, ped, scenarioName, 0, playEnterAnim);
        }

        public static void PlayAmbientSpeech(this Ped ped, string speechFile, bool immediately)
        {
            if (immediately)
                Function.Call(Hash.STOP_CURRENT_PLAYING_AMBIENT_SPEECH, ped);
            // The flag is turned on around the speech call and off again straight after it.
            Function.Call(Hash.SET_AUDIO_FLAG, "IsDirectorModeActive", true);
            Function.Call((Hash)0x8E04FEDD28D42462, ped, speechFile, "SPEECH_PARAMS_FORCE"); // PLAY_PED_AMBIENT_SPEECH_NATIVE
            Function.Call(Hash.SET_AUDIO_FLAG, "IsDirectorModeActive", false);
        }

        public static void SetBlipName(this Blip blip, string text)
        {
            Function.Call((Hash)0xF9113A30DE5C6670, "STRING"); // BEGIN_TEXT_COMMAND_SET_BLIP_NAME
            Function.Call((Hash)0x6C188BE134E074AA, text); // ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME
            Function.Call((Hash)0xBC38B49BCB83BC9B, blip); // END_TEXT_COMMAND_SET_BLIP_NAME
        }
    }
}
