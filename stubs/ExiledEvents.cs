// Stand-in for EXILED 5's Exiled.Events (event arguments, handlers, and the OnXxx raisers the host calls):
// only the events IXLABEX subscribes to. As the framework does, each subscriber runs on its own: one that throws is logged.
using System;
using System.Collections.Generic;
using Exiled.API.Enums;
using Exiled.API.Features.DamageHandlers;
using Exiled.API.Features.Items;
using Exiled.Events.EventArgs;
using Respawning;
using Player = Exiled.API.Features.Player;

namespace Exiled.Events
{
    public static class Events
    {
        public delegate void CustomEventHandler<TEventArgs>(TEventArgs ev) where TEventArgs : System.EventArgs;
        public delegate void CustomEventHandler();

        internal static void InvokeSafely(this Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (Delegate handler in handlers.GetInvocationList())
            {
                try { handler.DynamicInvoke(args); }
                catch (Exception e) { API.Features.Log.Error($"{handler.Method.DeclaringType?.Name}.{handler.Method.Name}: {e.InnerException ?? e}"); }
            }
        }
    }
}

namespace Exiled.Events.EventArgs
{
    public abstract class PlayerArgs : System.EventArgs
    {
        public Player Player { get; }
        /// <summary>
        /// The raisers below never read IsAllowed, so setting it to false cancels nothing in this
        /// stub, unlike EXILED, where it blocks the game's action; the same holds for the IsAllowed
        /// on the other argument classes.
        /// </summary>
        public bool IsAllowed { get; set; } = true;
        protected PlayerArgs(Player player) { Player = player; }
    }

    public class JoinedEventArgs : PlayerArgs { public JoinedEventArgs(Player player) : base(player) { } }
    public class VerifiedEventArgs : PlayerArgs { public VerifiedEventArgs(Player player) : base(player) { } }
    public class DestroyingEventArgs : PlayerArgs { public DestroyingEventArgs(Player player) : base(player) { } }
    public class EscapingEventArgs : PlayerArgs { public EscapingEventArgs(Player player) : base(player) { } }
    public class StoppingEventArgs : PlayerArgs { public StoppingEventArgs(Player player) : base(player) { } }

    public class SpawningEventArgs : PlayerArgs
    {
        public RoleType RoleType { get; }
        public SpawningEventArgs(Player player, RoleType roleType) : base(player) { RoleType = roleType; }
    }

    public class UsingItemEventArgs : PlayerArgs
    {
        public Item Item { get; }
        public UsingItemEventArgs(Player player, Item item) : base(player) { Item = item; }
    }

    public class ChangingItemEventArgs : PlayerArgs
    {
        public Item NewItem { get; }
        public ChangingItemEventArgs(Player player, Item newItem) : base(player) { NewItem = newItem; }
    }

    public class ProcessingHotkeyEventArgs : PlayerArgs
    {
        public HotkeyButton Hotkey { get; }
        public ProcessingHotkeyEventArgs(Player player, HotkeyButton hotkey) : base(player) { Hotkey = hotkey; }
    }

    public abstract class FirearmArgs : PlayerArgs
    {
        public Firearm Firearm { get; }
        protected FirearmArgs(Player player, Firearm firearm) : base(player) { Firearm = firearm; }
    }

    public class ReloadingWeaponEventArgs : FirearmArgs { public ReloadingWeaponEventArgs(Player player, Firearm firearm) : base(player, firearm) { } }
    public class DryfiringWeaponEventArgs : FirearmArgs { public DryfiringWeaponEventArgs(Player player, Firearm firearm) : base(player, firearm) { } }

    public class PickingUpItemEventArgs : PlayerArgs
    {
        public Pickup Pickup { get; }
        public PickingUpItemEventArgs(Player player, Pickup pickup) : base(player) { Pickup = pickup; }
    }

    public class HurtingEventArgs : System.EventArgs
    {
        public Player Attacker { get; }
        public Player Target { get; }
        /// <summary>
        /// Nothing here reads Amount back, so a handler that changes it alters no damage in this
        /// stub, unlike EXILED, where the new amount is the damage dealt.
        /// </summary>
        public float Amount { get; set; }
        public CustomDamageHandler Handler { get; }
        public bool IsAllowed { get; set; } = true;

        public HurtingEventArgs(Player attacker, Player target, float amount, DamageType type = DamageType.Firearm, string serverLogsText = null)
        {
            Attacker = attacker;
            Target = target;
            Amount = amount;
            Handler = new CustomDamageHandler(type, serverLogsText);
        }
    }

    public class DyingEventArgs : System.EventArgs
    {
        public Player Killer { get; }
        public Player Target { get; }
        public bool IsAllowed { get; set; } = true;
        public DyingEventArgs(Player killer, Player target) { Killer = killer; Target = target; }
    }

    public class DiedEventArgs : System.EventArgs
    {
        public Player Killer { get; }
        public Player Target { get; }
        public CustomDamageHandler Handler { get; }
        public DiedEventArgs(Player killer, Player target, CustomDamageHandler handler) { Killer = killer; Target = target; Handler = handler; }
    }

    public class RespawningTeamEventArgs : System.EventArgs
    {
        public List<Player> Players { get; }
        public SpawnableTeamType NextKnownTeam { get; }
        public bool IsAllowed { get; set; } = true;
        public RespawningTeamEventArgs(List<Player> players, SpawnableTeamType nextKnownTeam) { Players = players; NextKnownTeam = nextKnownTeam; }
    }

    /// <summary>
    /// Carries no data in this stub, unlike EXILED, whose round-ended arguments report the leading
    /// team and the time until the round restarts.
    /// </summary>
    public class RoundEndedEventArgs : System.EventArgs { }
}

namespace Exiled.Events.Handlers
{
    using static Exiled.Events.Events;

    public static class Player
    {
        public static event CustomEventHandler<JoinedEventArgs> Joined;
        public static event CustomEventHandler<VerifiedEventArgs> Verified;
        public static event CustomEventHandler<DestroyingEventArgs> Destroying;
        public static event CustomEventHandler<EscapingEventArgs> Escaping;
        public static event CustomEventHandler<SpawningEventArgs> Spawning;
        public static event CustomEventHandler<UsingItemEventArgs> UsingItem;
        public static event CustomEventHandler<ChangingItemEventArgs> ChangingItem;
        public static event CustomEventHandler<ProcessingHotkeyEventArgs> ProcessingHotkey;
        public static event CustomEventHandler<ReloadingWeaponEventArgs> ReloadingWeapon;
        public static event CustomEventHandler<DryfiringWeaponEventArgs> DryfiringWeapon;
        public static event CustomEventHandler<PickingUpItemEventArgs> PickingUpItem;
        public static event CustomEventHandler<HurtingEventArgs> Hurting;
        public static event CustomEventHandler<DyingEventArgs> Dying;
        public static event CustomEventHandler<DiedEventArgs> Died;

        public static void OnJoined(JoinedEventArgs ev) => Joined.InvokeSafely(ev);
        public static void OnVerified(VerifiedEventArgs ev) => Verified.InvokeSafely(ev);
        public static void OnDestroying(DestroyingEventArgs ev) => Destroying.InvokeSafely(ev);
        public static void OnEscaping(EscapingEventArgs ev) => Escaping.InvokeSafely(ev);
        public static void OnSpawning(SpawningEventArgs ev) => Spawning.InvokeSafely(ev);
        public static void OnUsingItem(UsingItemEventArgs ev) => UsingItem.InvokeSafely(ev);
        public static void OnChangingItem(ChangingItemEventArgs ev) => ChangingItem.InvokeSafely(ev);
        public static void OnProcessingHotkey(ProcessingHotkeyEventArgs ev) => ProcessingHotkey.InvokeSafely(ev);
        public static void OnReloadingWeapon(ReloadingWeaponEventArgs ev) => ReloadingWeapon.InvokeSafely(ev);
        public static void OnDryfiringWeapon(DryfiringWeaponEventArgs ev) => DryfiringWeapon.InvokeSafely(ev);
        public static void OnPickingUpItem(PickingUpItemEventArgs ev) => PickingUpItem.InvokeSafely(ev);
        public static void OnHurting(HurtingEventArgs ev) => Hurting.InvokeSafely(ev);
        public static void OnDying(DyingEventArgs ev) => Dying.InvokeSafely(ev);
        public static void OnDied(DiedEventArgs ev) => Died.InvokeSafely(ev);
    }

    public static class Server
    {
        public static event CustomEventHandler WaitingForPlayers;
        public static event CustomEventHandler RoundStarted;
        public static event CustomEventHandler<RoundEndedEventArgs> RoundEnded;
        public static event CustomEventHandler<RespawningTeamEventArgs> RespawningTeam;

        public static void OnWaitingForPlayers() => WaitingForPlayers.InvokeSafely();
        public static void OnRoundStarted() => RoundStarted.InvokeSafely();
        public static void OnRoundEnded(RoundEndedEventArgs ev) => RoundEnded.InvokeSafely(ev);
        public static void OnRespawningTeam(RespawningTeamEventArgs ev) => RespawningTeam.InvokeSafely(ev);
    }

    public static class Warhead
    {
        public static event CustomEventHandler Detonated;
        public static event CustomEventHandler<StoppingEventArgs> Stopping;

        public static void OnDetonated() => Detonated.InvokeSafely();
        public static void OnStopping(StoppingEventArgs ev) => Stopping.InvokeSafely(ev);
    }
}
