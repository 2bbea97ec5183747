/*
 * Checks how ProcessedSpineEventData.FromEvent reads a Spine event. An event named Sound, in
 * either capitalization, takes its sound from the Int value or from the String name.
 */
using PRIDALIN.ArenaStars;
using Xunit;

namespace ArenaStars.Tests.Game {
    public class SpineEventTests {
        // A Sound event names its sound by number or by name; other events name none.
        [Fact]
        public void SoundEventsNameTheirSound() {
            var byNumber = new Spine.Event(0f, new Spine.EventData("Sound")) { Int = (int)eSoundFXType.UI_Ready };
            Assert.Equal(eSoundFXType.UI_Ready, ProcessedSpineEventData.FromEvent(byNumber).sound);

            var byName = new Spine.Event(0f, new Spine.EventData("sound")) { String = "UI_Ready" };
            Assert.Equal(eSoundFXType.UI_Ready, ProcessedSpineEventData.FromEvent(byName).sound);

            // For an Attack event, the Int value sets nothing as a sound.
            var attack = ProcessedSpineEventData.FromEvent(new Spine.Event(0f, new Spine.EventData("Attack")) { Int = 3 });
            Assert.Equal(eSpineAnimationEventType.Attack, attack.type);
            Assert.Equal(eSoundFXType.None, attack.sound);
        }
    }
}
