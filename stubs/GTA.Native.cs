// Stand-in for the script hook's GTA.Native namespace (ScriptHookVDotNet v2): the natives that the
// scripts call, done on the stand-in's world, and the model and weapon names that they use.

namespace GTA.Native
{
    /// <summary>
    /// Here the members are plain 0, 1, 2 and so on, whereas the script hook's enums hold the
    /// game's hashes of the models and weapons.
    /// </summary>
    public enum PedHash { Random, Player, Bouncer01SMM }
    public enum WeaponHash { Pistol, Knife, Machete, Bat, Bottle, Crowbar }

    public enum Hash : ulong
    {
        SET_PED_COMBAT_ATTRIBUTES = 0x9F7794730795E019,
        SET_PED_COMBAT_ABILITY = 0xC7622C0D36B2FDA8,
        GET_HEADING_FROM_VECTOR_2D = 0x2FFB6B224F4B2926,
        TASK_START_SCENARIO_IN_PLACE = 0x142A02425FF02BD9,
        STOP_CURRENT_PLAYING_AMBIENT_SPEECH = 0x7A73D05A607734C7,
        SET_AUDIO_FLAG = 0xB9EFD5C25018725A,
        SET_PED_DENSITY_MULTIPLIER_THIS_FRAME = 0x95E3D6257B166CF2,
        SET_VEHICLE_DENSITY_MULTIPLIER_THIS_FRAME = 0x245A6883D966D537,
        BEGIN_TEXT_COMMAND_DISPLAY_HELP = 0x8509B634FBE7DA11,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME = 0x6C188BE134E074AA,
        END_TEXT_COMMAND_DISPLAY_HELP = 0x238FFE5C7B0498A6,
        PLAY_PED_AMBIENT_SPEECH_NATIVE = 0x8E04FEDD28D42462,
        BEGIN_TEXT_COMMAND_SET_BLIP_NAME = 0xF9113A30DE5C6670,
        END_TEXT_COMMAND_SET_BLIP_NAME = 0xBC38B49BCB83BC9B,
    }

    /// <summary>
    /// Calls a native by its hash. The text commands keep the component added between their
    /// BEGIN_ and END_ calls.
    /// </summary>
    public static class Function
    {
        private static string textComponent;

        public static void Call(Hash hash, params object[] arguments)
        {
            Call<object>(hash, arguments);
        }

        /// <summary>
        /// Only the hashes with a case act on the stub's world, and any other returns default(T);
        /// the script hook runs the game's own native for any hash.
        /// </summary>
        public static T Call<T>(Hash hash, params object[] arguments)
        {
            Ped ped = arguments.Length > 0 ? arguments[0] as Ped : null;
            switch (hash)
            {
                case Hash.SET_PED_COMBAT_ATTRIBUTES:
                    if ((bool)arguments[2])
                    {
                        ped.CombatAttributes.Add((int)arguments[1]);
                    }
                    break;
                case Hash.SET_PED_COMBAT_ABILITY:
                    ped.CombatAbility = (int)arguments[1];
                    break;
                case Hash.GET_HEADING_FROM_VECTOR_2D: // Degrees, 0 along +Y, counter-clockwise.
                    double heading = System.Math.Atan2(-(float)arguments[0], (float)arguments[1]) * 180.0 / System.Math.PI;
                    return (T)(object)(float)(heading < 0 ? heading + 360.0 : heading);
                case Hash.TASK_START_SCENARIO_IN_PLACE:
                    ped.CurrentTask = (string)arguments[1];
                    break;
                case Hash.STOP_CURRENT_PLAYING_AMBIENT_SPEECH:
                    ped.Speech = "";
                    break;
                case Hash.PLAY_PED_AMBIENT_SPEECH_NATIVE:
                    ped.Speech = (string)arguments[1];
                    break;
                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP:
                case Hash.BEGIN_TEXT_COMMAND_SET_BLIP_NAME:
                    textComponent = "";
                    break;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    textComponent += (string)arguments[0];
                    break;
                case Hash.END_TEXT_COMMAND_DISPLAY_HELP:
                    UI.ShowHelp(textComponent);
                    break;
                case Hash.END_TEXT_COMMAND_SET_BLIP_NAME:
                    ((Blip)arguments[0]).Name = textComponent;
                    break;
            }
            return default(T); // The density multipliers and the audio flag do nothing here.
        }
    }
}
