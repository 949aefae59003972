// Stand-in for EXILED 5's Exiled.API (Features, Items, Enums, Extensions, Interfaces, DamageHandlers):
// only what IXLABEX calls. Players, rounds, broadcasts and hints are kept here and printed as the host's screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommandSystem;
using Exiled.API.Enums;
using Exiled.API.Extensions;
using Exiled.API.Features.DamageHandlers;
using Exiled.API.Features.Items;
using Exiled.API.Interfaces;
using Mirror;
using UnityEngine;
using Handlers = Exiled.Events.Handlers;

namespace Exiled.API.Interfaces
{
    public interface IConfig
    {
        bool IsEnabled { get; set; }
    }
}

namespace Exiled.API.Enums
{
    public enum SpawnReason { None, RoundStart, Respawn, Died, Escaped, ForceClass }
    public enum DamageType { Unknown, Firearm, Scp207, Decontamination, Falldown, Asphyxiation, Warhead, PocketDimension, Poison, Tesla, Explosion }
    public enum ZoneType { Unspecified, LightContainment, HeavyContainment, Entrance, Surface }
    public enum AmmoType { None, Nato556, Nato762, Nato9, Ammo12Gauge, Ammo44Cal }
    public enum HotkeyButton { Keycard, PrimaryFirearm, SecondaryFirearm, Medical, Grenade }
}

namespace Exiled.API.Extensions
{
    public static class Extensions
    {
        public static bool IsMedical(this ItemType item) =>
            item == ItemType.Medkit || item == ItemType.Painkillers || item == ItemType.Adrenaline || item == ItemType.SCP500;

        // One spawn point a role in this stand-in's map.
        public static Tuple<Vector3, float> GetRandomSpawnProperties(this RoleType role) =>
            Tuple.Create(new Vector3((int)role * 10f, 0f, 0f), 0f);

        public static object InvokeStaticMethod(this Type type, string name, object[] parameters) =>
            type.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, parameters);

        public static Team GetTeam(this RoleType role)
        {
            switch (role)
            {
                case RoleType.ClassD: return Team.CDP;
                case RoleType.Scientist: return Team.RSC;
                case RoleType.Tutorial: return Team.TUT;
                case RoleType.None: case RoleType.Spectator: return Team.RIP;
                case RoleType.NtfSpecialist: case RoleType.NtfSergeant: case RoleType.NtfCaptain:
                case RoleType.NtfPrivate: case RoleType.FacilityGuard: return Team.MTF;
                case RoleType.ChaosConscript: case RoleType.ChaosRifleman: case RoleType.ChaosRepressor:
                case RoleType.ChaosMarauder: return Team.CHI;
                default: return Team.SCP;
            }
        }
    }
}

namespace Exiled.API.Features.DamageHandlers
{
    public class DamageHandlerBase
    {
        public string ServerLogsText { get; set; }
    }

    public class CustomDamageHandler
    {
        public DamageType Type { get; }
        public DamageHandlerBase Base { get; }
        public CustomDamageHandler(DamageType type, string serverLogsText = null)
        {
            Type = type;
            Base = new DamageHandlerBase { ServerLogsText = serverLogsText ?? type.ToString() };
        }
    }
}

namespace Exiled.API.Features.Items
{
    public class Item
    {
        private static ushort serials;
        public ItemType Type { get; }
        public ushort Serial { get; } = ++serials;
        public Item(ItemType type) { Type = type; }

        public static Item Create(ItemType type) => type.ToString().StartsWith("Gun") ? new Firearm(type) : new Item(type);
    }

    public class Firearm : Item
    {
        /// <summary>
        /// Every firearm gets 40 as both capacity and starting ammo in this stub, whatever its
        /// type, while in the game the capacity depends on the weapon.
        /// </summary>
        public byte MaxAmmo { get; } = 40;
        public byte Ammo { get; set; } = 40;
        public AmmoType AmmoType => Type == ItemType.GunShotgun ? AmmoType.Ammo12Gauge : Type == ItemType.GunRevolver ? AmmoType.Ammo44Cal
            : Type == ItemType.GunAK || Type == ItemType.GunLogicer ? AmmoType.Nato762 : Type == ItemType.GunE11SR ? AmmoType.Nato556 : AmmoType.Nato9;
        public Firearm(ItemType type) : base(type) { }
    }

    public class Pickup
    {
        public ItemType Type { get; }
        public NetworkIdentity Base { get; } = new NetworkIdentity { gameObject = new GameObject() };
        public Pickup(ItemType type) { Type = type; lock (Map.Pickups) Map.Pickups.Add(this); }
        public void Destroy() { lock (Map.Pickups) Map.Pickups.Remove(this); }
    }
}

namespace Exiled.API.Features
{
    public static class Log
    {
        private static void Write(string level, object message) => Console.WriteLine($"[{level}] {message}");
        public static void Info(object message) => Write("INFO", message);
        public static void Debug(object message, bool canBeSent = true) { if (canBeSent) Write("DEBUG", message); }
        public static void Warn(object message) => Write("WARN", message);
        public static void Error(object message) => Write("ERROR", message);
    }

    public abstract class Plugin<TConfig> where TConfig : IConfig, new()
    {
        private readonly List<ICommand> commands = new List<ICommand>();
        /// <summary>
        /// Here Config is a fresh default instance, while the EXILED loader fills it from the
        /// plugin's config file.
        /// </summary>
        public TConfig Config { get; } = new TConfig();
        public virtual string Name => GetType().Name;
        public virtual string Author => null;
        public virtual string Prefix => Name;
        public virtual Version Version => new Version(0, 0, 0);
        public virtual Version RequiredExiledVersion => new Version(5, 0, 0);

        public virtual void OnEnabled() => Log.Info($"{Name} v{Version} by {Author} has been enabled!");
        public virtual void OnDisabled() => Log.Info($"{Name} has been disabled!");
        public virtual void OnReloaded() { }

        // Registers the assembly's [CommandHandler(typeof(ClientCommandHandler))] classes, as the framework does.
        public virtual void OnRegisteringCommands()
        {
            // This stub registers only classes marked for ClientCommandHandler; EXILED also
            // registers those marked for the remote admin and game console handlers.
            foreach (Type type in GetType().Assembly.GetTypes())
                if (type.GetCustomAttributes<CommandHandlerAttribute>().Any(a => a.Handler == typeof(ClientCommandHandler)))
                {
                    var command = (ICommand)Activator.CreateInstance(type);
                    ClientCommandHandler.Singleton.RegisterCommand(command);
                    commands.Add(command);
                }
        }

        public virtual void OnUnregisteringCommands()
        {
            commands.ForEach(ClientCommandHandler.Singleton.UnregisterCommand);
            commands.Clear();
        }
    }

    public class Role
    {
        public RoleType Type { get; }
        public Team Team => Extensions.Extensions.GetTeam(Type);
        public Role(RoleType type) { Type = type; }
        public static implicit operator RoleType(Role role) => role.Type;
    }

    public struct Badge
    {
        public string Text, Color;
    }

    public class Door { }

    public class Room
    {
        public string Name { get; }
        public ZoneType Zone { get; }
        public bool LightsOn { get; set; } = true;
        public FlickerableLightController FlickerableLightController { get; } = new FlickerableLightController();
        public Color Color => FlickerableLightController.LightColor;
        public Room(string name, ZoneType zone) { Name = name; Zone = zone; }
        public void ResetColor() => FlickerableLightController.OverrideLightsColor(Color.white, 1f, 0f);
    }

    public class Player
    {
        private static readonly List<Player> players = new List<Player>();
        private static int ids = 1;

        public GameObject GameObject { get; } = new GameObject();
        public ReferenceHub ReferenceHub { get; } = new ReferenceHub();
        public NetworkConnection Connection { get; }
        public string UserId { get; }
        public string Nickname { get; }
        public int Id { get; }
        public string IPAddress { get; }
        public bool IsHost => false;
        public Role Role { get; private set; } = new Role(RoleType.Spectator);
        public bool IsScp => Role.Team == Team.SCP;
        public float Health { get; set; } = 100f;
        public bool IsUsingStamina { get; set; } = true;
        public List<Item> Items { get; } = new List<Item>();
        public Item CurrentItem { get; set; }
        public Dictionary<string, object> SessionVariables { get; } = new Dictionary<string, object>();
        public string RankName { get; set; } = string.Empty;
        public string RankColor { get; set; } = string.Empty;
        public Badge? GlobalBadge { get; set; }
        public string DisplayNickname { get; set; }
        public Room CurrentRoom { get; set; } = Map.Rooms[0];
        public List<string> Broadcasts { get; } = new List<string>();
        public List<string> Hints { get; } = new List<string>();

        public Vector3 Position
        {
            get => GameObject.transform.position;
            set => GameObject.transform.position = value;
        }

        private Player(string nickname, string userId)
        {
            Id = ++ids;
            Nickname = nickname;
            UserId = userId ?? nickname + "@steam";
            IPAddress = "127.0.0." + Id;
            Connection = new NetworkConnection(IPAddress);
            GameObject.AddComponent(new NetworkIdentity { gameObject = GameObject, connectionToClient = Connection });
            ReferenceHub.playerMovementSync = new PlayerMovementSync(GameObject);
        }

        public static IEnumerable<Player> List { get { lock (players) return players.ToList(); } }

        public static Player Get(GameObject gameObject) => List.FirstOrDefault(p => p.GameObject == gameObject);
        public static Player Get(ICommandSender sender) => Get((sender as CommandSender)?.SenderId);
        public static Player Get(string id) =>
            List.FirstOrDefault(p => p.UserId == id) ?? List.FirstOrDefault(p => p.Id.ToString() == id) ?? List.FirstOrDefault(p => p.Nickname == id);

        // A player connects: their GameObject joins PlayerManager.players, then Joined and, if still connected, Verified are raised.
        public static Player Join(string nickname, string userId = null)
        {
            var player = new Player(nickname, userId);
            lock (players) players.Add(player);
            lock (PlayerManager.players) PlayerManager.players.Add(player.GameObject);
            Handlers.Player.OnJoined(new Events.EventArgs.JoinedEventArgs(player));
            if (List.Contains(player)) Handlers.Player.OnVerified(new Events.EventArgs.VerifiedEventArgs(player));
            return player;
        }

        public void Leave()
        {
            Handlers.Player.OnDestroying(new Events.EventArgs.DestroyingEventArgs(this));
            lock (players) players.Remove(this);
            lock (PlayerManager.players) PlayerManager.players.Remove(GameObject);
        }

        public void SetRole(RoleType newRole, SpawnReason reason = SpawnReason.ForceClass, bool lite = false)
        {
            Role = new Role(newRole);
            Health = 100f;
            if (!lite) Position = newRole.GetRandomSpawnProperties().Item1;
            Handlers.Player.OnSpawning(new Events.EventArgs.SpawningEventArgs(this, newRole));
        }

        public void Kill(string reason)
        {
            var dying = new Events.EventArgs.DyingEventArgs(null, this);
            Handlers.Player.OnDying(dying);
            if (!dying.IsAllowed) return;
            Role = new Role(RoleType.Spectator);
            Health = 0f;
            Items.Clear();
            Handlers.Player.OnDied(new Events.EventArgs.DiedEventArgs(null, this, new CustomDamageHandler(DamageType.Unknown, reason)));
        }

        public Item AddItem(ItemType type)
        {
            Item item = Item.Create(type);
            Items.Add(item);
            return item;
        }

        public bool RemoveItem(Item item) => Items.Remove(item);

        public void DropItems()
        {
            // Pickups here have no position, while the game drops items where the player stands.
            foreach (Item item in Items) new Pickup(item.Type);
            Items.Clear();
        }

        public void ShowHint(string message, float duration = 3f)
        {
            lock (Hints) Hints.Add(message);
            Console.WriteLine($"[hint → {Nickname}, {duration}s] {message}");
        }

        /// <summary>
        /// Duration and flags are only printed here: the message stays in Broadcasts until cleared,
        /// while the game removes a broadcast after its duration.
        /// </summary>
        public void Broadcast(ushort duration, string message, Broadcast.BroadcastFlags type = global::Broadcast.BroadcastFlags.Normal, bool shouldClearPrevious = false)
        {
            if (shouldClearPrevious) ClearBroadcasts();
            lock (Broadcasts) Broadcasts.Add(message);
            Console.WriteLine($"[broadcast → {Nickname}, {duration}s] {message}");
        }

        public void ClearBroadcasts() { lock (Broadcasts) Broadcasts.Clear(); }
    }

    public static class Map
    {
        public static readonly List<Room> Rooms = new List<Room>
        {
            new Room("LczClassDSpawn", ZoneType.LightContainment), new Room("HczArmory", ZoneType.HeavyContainment),
            new Room("EzOfficeLarge", ZoneType.Entrance), new Room("Outside", ZoneType.Surface)
        };
        public static readonly List<Pickup> Pickups = new List<Pickup>();

        public static void Broadcast(ushort duration, string message, Broadcast.BroadcastFlags type = global::Broadcast.BroadcastFlags.Normal, bool shouldClearPrevious = false)
        {
            foreach (Player player in Player.List) player.Broadcast(duration, message, type, shouldClearPrevious);
        }

        public static void ShowHint(string message, float duration = 3f)
        {
            foreach (Player player in Player.List) player.ShowHint(message, duration);
        }

        public static void ClearBroadcasts()
        {
            foreach (Player player in Player.List) player.ClearBroadcasts();
        }

        public static void TurnOffAllLights(float duration, ZoneType zoneTypes = ZoneType.Unspecified)
        {
            List<Room> rooms = Rooms.Where(r => zoneTypes == ZoneType.Unspecified || r.Zone == zoneTypes).ToList();
            rooms.ForEach(r => r.LightsOn = false);
            Log.Info($"lights off for {duration}s in {zoneTypes}");
            MEC.Timing.CallDelayed(duration, () => rooms.ForEach(r => r.LightsOn = true));
        }
    }

    public static class Round
    {
        private static DateTime started;
        public static bool IsStarted { get; private set; }
        public static bool IsLocked { get; set; }
        public static bool IsLobbyLocked { get; set; }
        public static TimeSpan ElapsedTime => IsStarted ? DateTime.Now - started : TimeSpan.Zero;

        public static void Start()
        {
            started = DateTime.Now;
            IsStarted = true;
            Warhead.Reset();
            Handlers.Server.OnRoundStarted();
        }

        public static void EndRound()
        {
            IsStarted = false;
            Handlers.Server.OnRoundEnded(new Events.EventArgs.RoundEndedEventArgs());
        }
    }

    public static class Server
    {
        /// <summary>
        /// Address, port and name are fixed in this stub; in EXILED they come from the running
        /// server.
        /// </summary>
        public static string IpAddress => "127.0.0.1";
        public static ushort Port => 7777;
        public static string Name => "IXLABEX stand-in server";
        public static bool FriendlyFire { get; set; }
    }

    public static class Cassie
    {
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// isHeld, isNoisy and isSubtitles are ignored in this stub, while the game's announcement
        /// uses them.
        /// </summary>
        public static void Message(string message, bool isHeld = false, bool isNoisy = true, bool isSubtitles = false)
        {
            lock (Messages) Messages.Add(message);
            Console.WriteLine("[cassie] " + message);
        }

        public static void DelayedMessage(string message, float delay, bool isHeld = false, bool isNoisy = true, bool isSubtitles = false) =>
            MEC.Timing.CallDelayed(delay, () => Message(message, isHeld, isNoisy, isSubtitles));
    }

    public static class Warhead
    {
        public static bool IsInProgress { get; private set; }
        public static bool IsDetonated { get; private set; }
        public static float DetonationTimer { get; private set; } = 90f;

        /// <summary>
        /// Starting only sets the flag here. No countdown runs and DetonationTimer is unchanged, so
        /// the stub never detonates on its own as the game does; only Detonate sets IsDetonated.
        /// </summary>
        public static void Start() => IsInProgress = true;

        internal static void Reset()
        {
            IsInProgress = IsDetonated = false;
            DetonationTimer = 90f;
        }

        public static void Detonate()
        {
            IsInProgress = false;
            IsDetonated = true;
            DetonationTimer = 0f;
            Handlers.Warhead.OnDetonated();
        }
    }
}
