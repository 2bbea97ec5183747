using System;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace ArenaStars.Tests.SceneComponents {
    [Collection("PlayerLoop")]
    public class SpineSceneComponentTests {
        static Material Mat(string name) => new Material((Shader)null) { name = name };

        // A skeleton object as a scene holds one: a renderer, and an asset whose atlas has these materials.
        static SkeletonAnimation Skeleton(params Material[] atlasMaterials) {
            var go = new GameObject("skeleton");
            go.AddComponent<MeshRenderer>();
            var atlas = new AtlasAsset { materials = atlasMaterials };
            var skeleton = go.AddComponent<SkeletonAnimation>();
            skeleton.skeletonDataAsset.atlasAssets = new[] { atlas };
            return skeleton;
        }

        // SwapMaterial draws one of its seven replacements wherever the original would be drawn; other materials stay.
        [Fact]
        public void SwapMaterialDrawsOneReplacementForTheOriginal() {
            PlayerLoop.Reset();
            Material original = Mat("original"), other = Mat("other");
            var skeleton = Skeleton(original, other);
            var swap = skeleton.gameObject.AddComponent<SwapMaterial>();
            var replacements = "ABCDEFG".Select(c => Mat(c.ToString())).ToArray();
            swap.originalMaterial = original;
            (swap.replacementMaterialA, swap.replacementMaterialB, swap.replacementMaterialC, swap.replacementMaterialD) = (replacements[0], replacements[1], replacements[2], replacements[3]);
            (swap.replacementMaterialE, swap.replacementMaterialF, swap.replacementMaterialG) = (replacements[4], replacements[5], replacements[6]);
            PlayerLoop.Frame();
            Material[] drawn = skeleton.GetComponent<MeshRenderer>().sharedMaterials;
            Assert.Contains(drawn[0], replacements);
            Assert.Same(other, drawn[1]);
        }

        // SwapMaterialToRed maps each of its two originals to its own replacement.
        [Fact]
        public void SwapMaterialToRedSwapsBothOriginals() {
            PlayerLoop.Reset();
            Material a = Mat("a"), b = Mat("b"), redA = Mat("redA"), redB = Mat("redB");
            var skeleton = Skeleton(b, a);
            var swap = skeleton.gameObject.AddComponent<SwapMaterialToRed>();
            (swap.originalMaterialA, swap.originalMaterialB, swap.replacementMaterialA, swap.replacementMaterialB) = (a, b, redA, redB);
            PlayerLoop.Frame();
            Assert.Equal(new[] { redB, redA }, skeleton.GetComponent<MeshRenderer>().sharedMaterials);
        }

        // SpineAnimationRandomize plays one of the first three names on track 0, looping as set, at its speed; the fourth is never picked.
        [Fact]
        public void SpineAnimationRandomizePlaysOneOfTheFirstThreeAtItsSpeed() {
            PlayerLoop.Reset();
            var names = new[] { "Idle", "Sway", "Blink", "Never" };
            var skeletons = Enumerable.Range(0, 30).Select(_ => {
                var skeleton = Skeleton();
                var randomize = skeleton.gameObject.AddComponent<SpineAnimationRandomize>();
                (randomize.animationName, randomize.speed, randomize.loop) = (names, 2f, true);
                return skeleton;
            }).ToList();
            PlayerLoop.Frame();
            foreach (var skeleton in skeletons) {
                var entry = skeleton.state.GetCurrent(0);
                Assert.Contains(entry.Animation.Name, names.Take(3));
                Assert.True(entry.Loop);
                Assert.Equal(2f * PlayerLoop.fixedStep, entry.TrackTime, 4);
            }
        }

        // SpineObjectRandomize mirrors about half of the copies, plays each at 0.8 to 1.2 speed and starts it a whole 0 to 59 seconds in.
        [Fact]
        public void SpineObjectRandomizePutsCopiesOutOfStep() {
            PlayerLoop.Reset();
            var skeletons = Enumerable.Range(0, 40).Select(_ => {
                var skeleton = Skeleton();
                skeleton.AnimationName = "Idle";
                skeleton.gameObject.AddComponent<SpineObjectRandomize>();
                return skeleton;
            }).ToList();
            PlayerLoop.Frame();
            foreach (var skeleton in skeletons) {
                float speed = skeleton.state.TimeScale;
                Assert.InRange(speed, 0.8f, 1.2f);
                float start = skeleton.state.GetCurrent(0).TrackTime - PlayerLoop.fixedStep * speed;
                double whole = Math.Round(start);
                Assert.InRange(whole, 0, 59);
                Assert.Equal(whole, start, 3);
            }
            Assert.InRange(skeletons.Count(s => s.skeleton.FlipX), 1, 39);
        }

        // SpineBillboard turns its object to face the way its camera faces, so all billboards stay parallel.
        [Fact]
        public void SpineBillboardFacesTheCameraDirection() {
            PlayerLoop.Reset();
            var camera = new GameObject("camera").AddComponent<Camera>();
            camera.transform.rotation = Quaternion.Euler(30f, 45f, 0f);
            var billboard = new GameObject("billboard").AddComponent<SpineBillboard>();
            billboard.transform.position = new Vector3(3f, 1f, -2f);
            billboard.focus = camera;
            PlayerLoop.Frame();
            Vector3 facing = billboard.transform.forward, wanted = camera.transform.forward;
            Assert.Equal(wanted.x, facing.x, 3);
            Assert.Equal(wanted.y, facing.y, 3);
            Assert.Equal(wanted.z, facing.z, 3);
        }
    }
}
