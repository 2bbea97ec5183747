using UnityEngine;
using Xunit;

namespace ArenaStars.Tests.SceneComponents {
    [Collection("PlayerLoop")]
    public class RotateOverTimeTests {
        // smoothTime 1 about y turns 200 degrees a second: half a second of frames gives 100.
        [Fact]
        public void TurnsByItsRateOverFrames() {
            PlayerLoop.Reset();
            var spinner = new GameObject("spinner").AddComponent<RotateOverTime>();
            spinner.rotationDirection = Vector3.up;
            spinner.smoothTime = 1f;
            PlayerLoop.Run(0.5f);
            Assert.Equal(100f, spinner.transform.localEulerAngles.y, 2);
            Assert.Equal(0f, spinner.transform.localEulerAngles.x, 2);
        }
    }
}
