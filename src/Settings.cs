/*
 * Loads the mod's options from an INI file into static fields that the other scripts read, falling
 * back to built-in defaults if loading throws.
 */
using System;
using GTA;

namespace FightClubV
{
    public class Settings : Script
    {
        private ScriptSettings iniFile;

        public static System.Windows.Forms.Keys shopKey;

        public static bool playRoundStartSound;
        public static bool playFightMusic;
        public static float fightMusicVolume;

        public static bool pedMarkers;

        public Settings()
        {
            try
            {
                iniFile = ScriptSettings.Load(@"scripts\FightClub.ini");

                shopKey = iniFile.GetValue<System.Windows.Forms.Keys>("Keys", "ShopKey", System.Windows.Forms.Keys.B);

                playRoundStartSound = iniFile.GetValue<bool>("Settings", "PlayRoundStartSound", true);
                playFightMusic = iniFile.GetValue<bool>("Settings", "PlayFightMusic", true);
                // Copied straight into WaveChannel32.Volume whenever the fight music starts, where
                // 1 is full volume.
                fightMusicVolume = iniFile.GetValue<float>("Settings", "FightMusicVolume", 1f);

                pedMarkers = iniFile.GetValue<bool>("Settings", "PedMarkers", true);
            }
            catch (Exception)
            {
                // Any exception resets every option to the same defaults the GetValue calls use,
                // so a partly read file is discarded.
                shopKey = System.Windows.Forms.Keys.B;

                playRoundStartSound = true;
                playFightMusic = true;
                fightMusicVolume = 1f;

                pedMarkers = true;
            }
        }
    }
}
