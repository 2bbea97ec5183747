using UnityEngine;
using Xunit;

namespace ArenaStars.Tests.SceneComponents {
    [Collection("PlayerLoop")]
    public class AspectRatioFixerTests {
        // 20 degrees at 16:9 or wider; a narrower screen widens the view in proportion, every frame.
        [Fact]
        public void WidensTheViewOnNarrowScreensOnly() {
            PlayerLoop.Reset();
            var cam = new GameObject("camera").AddComponent<AspectRatioFixer>().GetComponent<Camera>();
            Screen.SetResolution(1600, 1200, true);
            PlayerLoop.Frame();
            Assert.Equal(20f * (16f / 9f) / (4f / 3f), cam.fieldOfView, 3);
            Screen.SetResolution(2560, 1080, true);
            PlayerLoop.Frame();
            Assert.Equal(20f, cam.fieldOfView);
        }
    }
}
