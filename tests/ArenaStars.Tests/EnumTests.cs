using PRIDALIN.ArenaStars.fb;
using Xunit;

namespace ArenaStars.Tests {
    public class NetMessageTypeTests {
        // Both ends agree on the type byte of each message: the order of NetMessageType is the wire format.
        [Fact]
        public void GameUpdateKeepsItsWireByte() {
            Assert.Equal(0, (int)NetMessageType.NONE);
            Assert.Equal(28, (int)NetMessageType.GameUpdate);
        }
    }
}
