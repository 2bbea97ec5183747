using UnityEngine;
using Xunit;

namespace ArenaStars.Tests.SceneComponents {
    [Collection("PlayerLoop")]
    public class BankCameraTests {
        // Each frame the horizontal axis rolls the camera against its sign and the vertical axis pitches it.
        [Fact]
        public void RollsAndPitchesByTheAxesEachFrame() {
            PlayerLoop.Reset();
            var cam = new GameObject("camera").AddComponent<BankCamera>();
            Device.SetAxis("Horizontal", 10f);
            for (int i = 0; i < 3; i++) PlayerLoop.Frame();
            Assert.Equal(330f, cam.transform.localEulerAngles.z, 2);
            Device.SetAxis("Horizontal", 0f);
            Device.SetAxis("Vertical", 5f);
            cam.transform.localRotation = Quaternion.identity;
            for (int i = 0; i < 2; i++) PlayerLoop.Frame();
            Assert.Equal(10f, cam.transform.localEulerAngles.x, 2);
        }
    }
}
