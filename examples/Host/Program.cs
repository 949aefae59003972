// The example host: loads IXLABEX as the EXILED framework would and does the host's part, read from standard input.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using CommandSystem;
using Exiled.API.Features;
using IXLABEX;
using RemoteAdmin;

var plugin = new Plugins();
// The optional first argument is a config file of name: value lines; lines without a colon, or
// starting with #, are skipped.
if (args.Length > 0)
    foreach (string line in File.ReadAllLines(args[0]).Where(l => l.Contains(':') && !l.TrimStart().StartsWith("#")))
    {
        // Splits at the first colon, so "key: a:b" gives the name key and the value a:b.
        string name = line.Substring(0, line.IndexOf(':')).Trim(), value = line.Substring(line.IndexOf(':') + 1).Trim();
        var property = typeof(ELVALIN_Config).GetProperty(name);
        // Names that are not public properties of ELVALIN_Config are ignored; values are converted
        // by the property type's converter with invariant culture, such as true or 10.
        property?.SetValue(plugin.Config, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
    }
// A failure in either step is logged, and the input loop still runs.
try { plugin.OnEnabled(); plugin.OnRegisteringCommands(); }
catch (Exception e) { Log.Error($"{plugin.Name} failed to enable: {e.Message}"); }

string input;
while ((input = Console.ReadLine()) != null && input != "quit")
{
    string[] words = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length < 2) continue;
    // The player is looked up by the first word, then the second, so both "role bob Scientist" and
    // "bob .cmd" find bob.
    Player player = Player.Get(words[0]) ?? Player.Get(words[1]);
    switch (words[0])
    {
        case "join":
            Player joined = Player.Join(words[1]);
            if (words.Length > 2) joined.SetRole(Enum.Parse<RoleType>(words[2]));
            break;
        case "role" when words.Length > 2: player?.SetRole(Enum.Parse<RoleType>(words[2])); break;
        case "leave": player?.Leave(); break;
        case "round" when words[1] == "start": Round.Start(); break;
        case "round" when words[1] == "end": Round.EndRound(); break;
        default:
            // Other lines are player commands: a player, then a dot-prefixed command name and its
            // arguments.
            if (player == null || !words[1].StartsWith(".")) { Console.WriteLine("?"); break; }
            string[] command = words.Skip(1).ToArray();
            command[0] = command[0].Substring(1);
            if (!ClientCommandHandler.Singleton.TryGetCommand(command[0], out ICommand handler)) { Console.WriteLine("no such command"); break; }
            // The words after the command name are the arguments, and the sender carries the
            // player's UserId.
            bool ok = handler.Execute(new ArraySegment<string>(command, 1, command.Length - 1), new PlayerCommandSender(player.UserId), out string response);
            Console.WriteLine($"{(ok ? "OK" : "FAILED")}: {response}");
            break;
    }
}
plugin.OnDisabled();
