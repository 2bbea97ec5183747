using UnityEngine;
using Xunit;

namespace ArenaStars.Tests.SceneComponents {
    [Collection("PlayerLoop")]
    public class ScrollTextureTests {
        // The offset is game time times the scroll rates, on the renderer's own copy of its material.
        [Fact]
        public void ScrollsItsOwnMaterialByGameTime() {
            PlayerLoop.Reset();
            var shared = new Material((Shader)null);
            var go = new GameObject("water");
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = shared;
            var scroll = go.AddComponent<ScrollTexture>();
            scroll.ScrollY = 0.25f;
            PlayerLoop.Run(2f);
            Assert.Equal(1f, renderer.material.mainTextureOffset.x, 3);
            Assert.Equal(0.5f, renderer.material.mainTextureOffset.y, 3);
            Assert.Equal(Vector2.zero, shared.mainTextureOffset);
        }
    }
}
