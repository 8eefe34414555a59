// A stand-in for GTA V with ScriptHookVDotNet v2: the world, what stands in it, and the models.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA.Math;
using GTA.Native;

namespace GTA
{
    public static class World
    {
        internal const int FrameTime = 33;
        internal static int time;
        internal static readonly List<Entity> entities = new List<Entity>();
        internal static readonly List<Blip> blips = new List<Blip>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly HashSet<int> loadedModels = new HashSet<int>();
        static readonly Dictionary<Tuple<int, int>, Relationship> relationships = new Dictionary<Tuple<int, int>, Relationship>();

        public static Camera RenderingCamera { get; set; }

        // The game's and the player's side: what the world holds.
        public static IReadOnlyList<Entity> Entities => entities;
        public static IReadOnlyList<Blip> Blips => blips;
        public static int LoopedParticleEffects => Function.particleEffects.Count;

        public static Relationship? GetRelationshipBetweenGroups(int group1, int group2)
        {
            Relationship relationship;
            return relationships.TryGetValue(Tuple.Create(group1, group2), out relationship) ? relationship : (Relationship?)null;
        }

        internal static void Clear()
        {
            time = 0;
            entities.Clear();
            blips.Clear();
            cameras.Clear();
            loadedModels.Clear();
            relationships.Clear();
            RenderingCamera = null;
        }

        /// <summary>
        /// The heading is always 0, and dynamic and placeOnGround are ignored, so the prop stands
        /// exactly at position, unlike the game, which can set it on the ground.
        /// </summary>
        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround)
        {
            return Add(new Prop(model, position, 0f));
        }

        public static Ped CreatePed(Model model, Vector3 position, float heading)
        {
            return Add(new Ped(model, position, heading));
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading)
        {
            return Add(new Vehicle(model, position, heading));
        }

        /// <summary>
        /// Any model is created at once, loaded or not, and the result is never null, unlike
        /// ScriptHookVDotNet, which gives null for a model it cannot load.
        /// </summary>
        static T Add<T>(T entity) where T : Entity
        {
            entities.Add(entity);
            return entity;
        }

        public static Blip CreateBlip(Vector3 position)
        {
            var blip = new Blip(position);
            blips.Add(blip);
            return blip;
        }

        public static Camera CreateCamera(Vector3 position, Vector3 rotation, float fov)
        {
            var camera = new Camera();
            cameras.Add(camera);
            return camera;
        }

        public static Prop[] GetNearbyProps(Vector3 position, float radius)
        {
            return entities.OfType<Prop>().Where(prop => prop.Position.DistanceTo(position) <= radius).ToArray();
        }

        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color)
        {
        }

        public static void AddExplosion(Vector3 position, ExplosionType type, float radius, float cameraShake)
        {
            // The explosion is only printed; nothing nearby is harmed or moved, as it would be in
            // the game.
            UI.Show("explosion", FormattableString.Invariant($"{type} at {position.X}, {position.Y}, {position.Z}"));
        }

        // A group is its name's hash.
        public static int AddRelationshipGroup(string groupName)
        {
            return Model.Jenkins(groupName);
        }

        public static void SetRelationshipBetweenGroups(Relationship relationship, int group1, int group2)
        {
            relationships[Tuple.Create(group1, group2)] = relationship;
        }
    }

    public abstract class Entity
    {
        internal Entity(Model model, Vector3 position, float heading)
        {
            Model = model;
            Position = position;
            Heading = heading;
        }

        public Model Model { get; }
        public Vector3 Position { get; set; }
        public float Heading { get; set; }
        public Vector3 Rotation => new Vector3(0f, 0f, Heading);
        public bool FreezePosition { get; set; }

        public bool Exists()
        {
            return World.entities.Contains(this);
        }

        public void Delete()
        {
            World.entities.Remove(this);
        }
    }

    public sealed class Prop : Entity
    {
        internal Prop(Model model, Vector3 position, float heading) : base(model, position, heading)
        {
        }
    }

    public sealed class Ped : Entity
    {
        internal Ped(Model model, Vector3 position, float heading) : base(model, position, heading)
        {
        }

        public int RelationshipGroup { get; set; }
        public Tasks Task { get; } = new Tasks();
        public WeaponCollection Weapons { get; } = new WeaponCollection();
        public Blip CurrentBlip { get; private set; }
        public bool IsDead { get; private set; }

        public Blip AddBlip()
        {
            // The blip stays where the ped stood when it was added, whereas the game's entity blip
            // follows the ped.
            return CurrentBlip = World.CreateBlip(Position);
        }

        // The player's side: the ped is killed.
        public void Kill()
        {
            IsDead = true;
        }
    }

    public sealed class Tasks
    {
        public void ClearAll()
        {
        }

        public void PlayAnimation(string animDict, string animName, float speed, int duration, AnimationFlags flags)
        {
        }
    }

    public sealed class WeaponCollection
    {
        public void Give(WeaponHash weaponHash, int ammoCount, bool equipNow, bool isAmmoLoaded)
        {
        }
    }

    public sealed class Vehicle : Entity
    {
        readonly HashSet<VehicleNeonLight> neonLightsOn = new HashSet<VehicleNeonLight>();

        internal Vehicle(Model model, Vector3 position, float heading) : base(model, position, heading)
        {
        }

        public VehicleColor PrimaryColor { get; set; }
        public VehicleWindowTint WindowTint { get; set; }

        public void SetNeonLightsOn(VehicleNeonLight light, bool on)
        {
            if (on)
                neonLightsOn.Add(light);
            else
                neonLightsOn.Remove(light);
        }
    }

    public sealed class Blip
    {
        internal Blip(Vector3 position)
        {
            Position = position;
        }

        public Vector3 Position { get; }
        public BlipSprite Sprite { get; set; }
        public BlipColor Color { get; set; }
        public string Name { get; set; }
        public bool ShowRoute { get; set; }

        public bool Exists()
        {
            return World.blips.Contains(this);
        }

        public void Remove()
        {
            World.blips.Remove(this);
        }
    }

    public sealed class Camera
    {
        internal Camera()
        {
        }

        public void Destroy()
        {
            World.cameras.Remove(this);
        }
    }

    public struct Model
    {
        public Model(string name) : this(Jenkins(name))
        {
        }

        Model(int hash)
        {
            Hash = hash;
        }

        public int Hash { get; }
        /// <summary>
        /// Any nonzero hash counts as a model here, whereas the game checks the hash against its
        /// own models.
        /// </summary>
        public bool IsValid => Hash != 0;
        public bool IsInCdImage => Hash != 0;
        public bool IsLoaded => World.loadedModels.Contains(Hash);

        public void Request(int timeout)
        {
            // The model loads at once, and timeout is ignored.
            World.loadedModels.Add(Hash);
        }

        public static implicit operator Model(PedHash hash)
        {
            return new Model((int)hash);
        }

        public static implicit operator Model(VehicleHash hash)
        {
            return new Model((int)hash);
        }

        public static bool operator ==(Model left, Model right)
        {
            return left.Hash == right.Hash;
        }

        public static bool operator !=(Model left, Model right)
        {
            return left.Hash != right.Hash;
        }

        public override bool Equals(object obj)
        {
            return obj is Model && (Model)obj == this;
        }

        public override int GetHashCode()
        {
            return Hash;
        }

        // The game's hash of a name: Jenkins one-at-a-time over the lower-case name.
        internal static int Jenkins(string name)
        {
            uint hash = 0;
            foreach (char c in name.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return (int)hash;
        }
    }

    public enum Relationship
    {
        Hate,
        Like
    }

    public enum BlipSprite
    {
    }

    public enum BlipColor
    {
        Red
    }

    public enum MarkerType
    {
        VerticalCylinder
    }

    public enum ExplosionType
    {
    }

    public enum VehicleColor
    {
        MatteBlack
    }

    public enum VehicleWindowTint
    {
        PureBlack
    }

    public enum VehicleNeonLight
    {
        Left,
        Right,
        Front,
        Back
    }

    public enum AnimationFlags
    {
        Loop
    }
}
