using System;
using CommandSystem;
using Exiled.API.Features;
using RemoteAdmin;
using Xunit;

namespace IXLABEX.Tests
{
    public class StartTests
    {
        [Fact]
        public void EnableRefusesWithoutLicenceServerAndCommandsAnswerFromConfig()
        {
            TestHost.Reset();
            var plugin = new Plugins();
            plugin.Config.积分 = false;
            Assert.ThrowsAny<Exception>(() => plugin.OnEnabled());
            Assert.Same(plugin, UserRecord.ELVALINPlugin);
            plugin.OnRegisteringCommands();

            Player player = TestHost.Join();
            Assert.Null(UserRecord.UserRecordList.Find(r => r.UserID == player.UserId));
            string[] words = { "积分" };
            Assert.True(ClientCommandHandler.Singleton.TryGetCommand(words[0], out ICommand command));
            Assert.False(command.Execute(new ArraySegment<string>(words, 1, 0), new PlayerCommandSender(player.UserId), out string response));
            Assert.Contains("[ 积分 ]改为<true>开启", response);
            plugin.OnUnregisteringCommands();
            plugin.OnDisabled();
        }
    }
}
