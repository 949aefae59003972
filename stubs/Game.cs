// Stand-in for the game's own server types (Assembly-CSharp: PlayerManager, RoleType, Team, ItemType,
// Broadcast, BanHandler, lights, movement, respawning, firearm messages, CommandSystem, RemoteAdmin):
// only what IXLABEX calls. Enum orders follow the game where the code compares or counts on them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum RoleType
{
    None = -1, Scp173, ClassD, Spectator, Scp106, NtfSpecialist, Scp049, Scientist, Scp079, ChaosConscript, Scp096,
    Scp0492, NtfSergeant, NtfCaptain, NtfPrivate, Tutorial, FacilityGuard, Scp93953, Scp93989, ChaosRifleman,
    ChaosRepressor, ChaosMarauder
}

public enum Team { SCP, MTF, CHI, RSC, CDP, RIP, TUT }

public enum ItemType
{
    None = -1, KeycardJanitor, KeycardScientist, KeycardResearchCoordinator, KeycardZoneManager, KeycardGuard,
    KeycardNTFOfficer, KeycardContainmentEngineer, KeycardNTFLieutenant, KeycardNTFCommander, KeycardFacilityManager,
    KeycardChaosInsurgency, KeycardO5, Radio, GunCOM15, Medkit, Flashlight, MicroHID, SCP500, SCP207, Ammo12gauge,
    GunE11SR, GunCrossvec, Ammo556x45, GunFSP9, GunLogicer, GrenadeHE, GrenadeFlash, Ammo44cal, Ammo762x39,
    Ammo9x19, GunCOM18, SCP018, SCP268, Adrenaline, Painkillers, Coin, ArmorLight, ArmorCombat, ArmorHeavy,
    GunRevolver, GunAK, GunShotgun, SCP330, SCP2176, SCP244a
}

public static class PlayerManager
{
    public static PlayerList players = new PlayerList();

    // Walked from a copy: the plug-in's own threads walk it while players come and go (Player.Join/Leave lock it).
    public class PlayerList : List<GameObject>
    {
        public new IEnumerator<GameObject> GetEnumerator() { lock (this) return this.ToList().GetEnumerator(); }
    }
}

public class Broadcast
{
    public enum BroadcastFlags { Normal, Truncated, AdminChat }
}

public static class BanHandler
{
    public enum BanType { UserId, IP }
    // A ban by IP disconnects the players at that IP.
    public static void ProcessBanItem(string id, BanType type)
    {
        if (type == BanType.IP)
            foreach (Exiled.API.Features.Player player in Exiled.API.Features.Player.List.Where(p => p.IPAddress == id)) player.Leave();
    }
}

public class FlickerableLightController
{
    public bool enabled;
    public Color LightColor = Color.white;
    public float LightIntensity = 1f;

    public void OverrideLightsColor(Color color, float intensity, float fadeTime)
    {
        LightColor = color;
        LightIntensity = intensity;
    }
}

public class PlayerMovementSync
{
    public struct PlayerRotation { }
    private readonly GameObject gameObject;
    public PlayerMovementSync(GameObject gameObject) { this.gameObject = gameObject; }
    public void OverridePosition(Vector3 pos, PlayerRotation? rot = null, bool forceGround = false) => gameObject.transform.position = pos;
}

public class ReferenceHub
{
    public PlayerMovementSync playerMovementSync;
}

namespace Respawning
{
    public enum SpawnableTeamType { None, NineTailedFox, ChaosInsurgency }
}

namespace InventorySystem.Items.Firearms.BasicMessages
{
    public enum RequestType { Reload, Unload, Inspect }

    public struct RequestMessage
    {
        public ushort Serial;
        public RequestType Request;
        public RequestMessage(ushort serial, RequestType request) { Serial = serial; Request = request; }
    }
}

namespace CommandSystem
{
    public interface ICommandSender { }

    public interface ICommand
    {
        string Command { get; }
        string[] Aliases { get; }
        string Description { get; }
        bool Execute(ArraySegment<string> arguments, ICommandSender sender, out string response);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CommandHandlerAttribute : Attribute
    {
        public Type Handler { get; }
        public CommandHandlerAttribute(Type handler) { Handler = handler; }
    }

    // The client console's commands (typed as .name in the game), found by name or alias as typed ("Color" and "color" are two).
    public class ClientCommandHandler
    {
        public static readonly ClientCommandHandler Singleton = new ClientCommandHandler();
        private readonly List<ICommand> commands = new List<ICommand>();

        public void RegisterCommand(ICommand command) => commands.Add(command);
        public void UnregisterCommand(ICommand command) => commands.Remove(command);

        public bool TryGetCommand(string query, out ICommand command)
        {
            command = commands.FirstOrDefault(c => c.Command == query || (c.Aliases ?? new string[0]).Contains(query));
            return command != null;
        }
    }
}

public abstract class CommandSender : CommandSystem.ICommandSender
{
    public abstract string SenderId { get; }
}

namespace RemoteAdmin
{
    // What a player's typed command comes from.
    public class PlayerCommandSender : CommandSender
    {
        public override string SenderId { get; }
        public PlayerCommandSender(string userId) { SenderId = userId; }
    }
}
