using System.Windows.Forms;
using Microsoft.Xna.Framework.Net;
using Prilerel.Network;
using Xunit;

namespace SpaceMiner.Tests
{
    public class NetworkSelectorTests
    {
        static void Check(NetworkSelector selector, string radio)
        {
            ((RadioButton)selector.Controls.Find(radio, true)[0]).Checked = true;
        }

        [Fact]
        public void DialogOpensOnXnaPlayerMatchAndNotTrial()
        {
            using (NetworkSelector selector = new NetworkSelector())
            {
                Assert.Equal(NetworkSelector.NetworkType.XNA, selector.Network);
                Assert.Equal(NetworkSessionType.PlayerMatch, selector.Session);
                Assert.False(selector.IsTrialMode);
            }
        }

        [Fact]
        public void CheckingLidgrenAndSystemLinkChangesNetworkAndSession()
        {
            using (NetworkSelector selector = new NetworkSelector())
            {
                Check(selector, "_nhLidgren");
                Check(selector, "_stSimLink");

                Assert.Equal(NetworkSelector.NetworkType.Lidgren, selector.Network);
                Assert.Equal(NetworkSessionType.SystemLink, selector.Session);
            }
        }
    }
}
