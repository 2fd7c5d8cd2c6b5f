using GTA;
using GTA.Math;
using GTA.Native;
using System;

namespace FightClubV.Scripts
{
    /// <summary>
    /// Places the arena door guard once at load and again each time a fight ends. Only its tick
    /// watches the door and starts a fight.
    /// </summary>
    public class Entrance : Script
    {
        /// <summary>
        /// Static so that Main can call Init again after a fight without a reference to this
        /// script. Each call replaces the previous guard.
        /// </summary>
        private static Ped entranceBodyguard;
        private static bool greeted; // Whether the guard has greeted the player since the player came within one metre.

        public Entrance()
        {
            Init();
            Tick += OnTick;
        }

        public static void Init()
        {
            entranceBodyguard = World.CreatePed(PedHash.Bouncer01SMM, new Vector3(-7.192f, -1297.274f, 29.3461f), 84.0479f); // Create Ped outside Arena.
            entranceBodyguard.Weapons.Give(WeaponHash.Pistol, 100, true, false); // Give it a weapon.
            entranceBodyguard.StartScenarioInPlace("WORLD_HUMAN_GUARD_STAND", false); // Make ped act like a guard.
            greeted = false; // A new guard greets the player afresh.
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (!Main.isFightClub) // If we aren't inside of Fight Club.
            {
                // The prompt appears only within one metre of the entrance. Outside a fight this
                // check runs every tick.
                if (Game.Player.Character.Position.DistanceTo(Main.fightClubArenaEntrance) <= 1f)
                {
                    if (!greeted) // Greet once, not on every tick the player stays.
                    {
                        entranceBodyguard.PlayAmbientSpeech("GENERIC_HI", false); // Ped say greeting.
                        greeted = true;
                    }
                    Utils.DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to enter Fight Club."); // Display helptext near entrance.
                    if (Game.IsControlJustPressed(0, GTA.Control.Context))
                    {
                        Game.FadeScreenOut(500); // Fade the screen out before entering.
                        Script.Wait(1000);
                        // The guard is deleted before the fight starts. EndFightClub creates a
                        // fresh one through Init.
                        entranceBodyguard.Delete();
                        // StartFightClub waits five seconds, so the screen stays dark for about
                        // seven seconds in total.
                        Main.StartFightClub();
                        Script.Wait(1000);
                        Game.FadeScreenIn(500); // Fade the screen back in after we are inside.
                    }
                }
                else
                {
                    greeted = false; // The player stepped away, so the guard greets again on return.
                }
            }
        }
    }
}
