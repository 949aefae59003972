/*
 * Checks that a failed OnEnabled still leaves its plug-in on UserRecord.ELVALINPlugin, and that a
 * later join creates no user record.
 */
using System;
using Exiled.API.Features;
using Xunit;

namespace IXLABEX.Tests
{
    public class StartTests
    {
        [Fact]
        public void EnableRefusesWithoutLicenceServerAndRegistersNothing()
        {
            TestHost.Reset();
            var plugin = new Plugins();
            Assert.ThrowsAny<Exception>(() => { plugin.OnEnabled(); plugin.OnRegisteringCommands(); });
            // Reset installed a different instance, so this identity check proves the failed
            // enable call itself stored this plug-in.
            Assert.Same(plugin, UserRecord.ELVALINPlugin);
            Player player = TestHost.Join();
            Assert.Null(UserRecord.UserRecordList.Find(r => r.UserID == player.UserId));
            plugin.OnDisabled();
        }
    }
}
