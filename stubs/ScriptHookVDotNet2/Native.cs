// A stand-in for GTA V with ScriptHookVDotNet v2: the natives that the mod calls, and the vector.
using System.Collections.Generic;

namespace GTA.Native
{
    public static class Function
    {
        const float SceneLength = 3000f;
        const ulong NotificationPicture = 0x5CBF7BADE20DB93E;
        static readonly System.Random random = new System.Random();
        internal static readonly List<Scene> scenes = new List<Scene>();
        internal static readonly HashSet<int> particleEffects = new HashSet<int>();
        static int particleEffectCount;
        static int soundCount;
        static string textComponent;
        static string notificationSender;

        public static void Call(Hash hash, params object[] arguments)
        {
            Call<object>(hash, arguments);
        }

        // The natives whose answers the mod reads back are worked out on the world; the others do nothing.
        public static T Call<T>(Hash hash, params object[] arguments)
        {
            object result = null;
            switch (hash)
            {
                case Hash.CREATE_SYNCHRONIZED_SCENE:
                    scenes.Add(new Scene());
                    result = scenes.Count - 1;
                    break;
                case Hash.GET_SYNCHRONIZED_SCENE_PHASE:
                    result = scenes[(int)arguments[0]].Phase;
                    break;
                case Hash.SET_SYNCHRONIZED_SCENE_RATE:
                    scenes[(int)arguments[0]].SetRate((float)arguments[1]);
                    break;
                case Hash.GET_RANDOM_INT_IN_RANGE:
                    result = random.Next((int)arguments[0], (int)arguments[1]);
                    break;
                case Hash.START_PARTICLE_FX_LOOPED_AT_COORD:
                    // Effect handles count up from 1 and are not reused within a run, and nothing
                    // is drawn.
                    particleEffects.Add(++particleEffectCount);
                    result = particleEffectCount;
                    break;
                case Hash.STOP_PARTICLE_FX_LOOPED:
                    particleEffects.Remove((int)arguments[0]);
                    break;
                case Hash.GET_SOUND_ID:
                    result = ++soundCount;
                    break;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    textComponent = (string)arguments[0];
                    break;
                case Hash.END_TEXT_COMMAND_DISPLAY_HELP:
                    UI.Show("help", textComponent);
                    break;
                case (Hash)NotificationPicture:
                    notificationSender = (string)arguments[4];
                    break;
                case Hash._DRAW_NOTIFICATION:
                    UI.Show("notification", notificationSender + " " + textComponent);
                    break;
            }
            // A native outside the switch, or a handled one that sets no result, gives default(T)
            // here, whereas the game runs the native itself. So HAS_SOUND_FINISHED always answers
            // false, and REQUEST_ANIM_DICT does nothing.
            return result == null ? default(T) : (T)result;
        }

        // Its phase runs from 0 to 1 over SceneLength ms of the world's clock, times its rate.
        internal sealed class Scene
        {
            float phase;
            float rate = 1f;
            int time = World.time;

            internal float Phase
            {
                get
                {
                    phase = System.Math.Min(1f, phase + (World.time - time) * rate / SceneLength);
                    time = World.time;
                    return phase;
                }
            }

            internal void SetRate(float value)
            {
                phase = Phase;
                rate = value;
            }
        }
    }

    // The natives that the mod calls by name; their numbers are the stand-in's own.
    public enum Hash : ulong
    {
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
        BEGIN_TEXT_COMMAND_DISPLAY_HELP,
        CREATE_SYNCHRONIZED_SCENE,
        END_TEXT_COMMAND_DISPLAY_HELP,
        GET_RANDOM_INT_IN_RANGE,
        GET_SOUND_ID,
        GET_SYNCHRONIZED_SCENE_PHASE,
        HAS_SOUND_FINISHED,
        PLAY_SOUND_FROM_ENTITY,
        PLAY_SYNCHRONIZED_ENTITY_ANIM,
        REQUEST_ANIM_DICT,
        REQUEST_STREAMED_TEXTURE_DICT,
        SET_SYNCHRONIZED_SCENE_RATE,
        START_PARTICLE_FX_LOOPED_AT_COORD,
        STOP_PARTICLE_FX_LOOPED,
        STOP_SOUND,
        TASK_PLAY_ANIM,
        TASK_SYNCHRONIZED_SCENE,
        _DRAW_NOTIFICATION,
        _SET_NOTIFICATION_TEXT_ENTRY
    }

    public enum PedHash : uint
    {
    }

    public enum VehicleHash : uint
    {
    }

    public enum WeaponHash : uint
    {
        MicroSMG,
        CombatPistol,
        AssaultRifle,
        PumpShotgun
    }
}

namespace GTA.Math
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float DistanceTo(Vector3 position)
        {
            float x = position.X - X, y = position.Y - Y, z = position.Z - Z;
            return (float)System.Math.Sqrt(x * x + y * y + z * z);
        }
    }
}
