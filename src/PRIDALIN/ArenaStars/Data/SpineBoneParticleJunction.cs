using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Particle systems tied to bones of a unit's skeleton, each placed at its bone with an offset;
    /// the match keeps the junctions of the units on the field.
    /// </summary>
    public class SpineBoneParticleJunction
    {
        public readonly SkeletonAnimation skeleton;
        public readonly List<Bone> bones;
        public readonly List<ParticleSystem> particleSystems;
        public readonly Vector3 offset;

        public SpineBoneParticleJunction(SkeletonAnimation skeleton, List<Bone> bones, List<ParticleSystem> particleSystems, Vector3 offset)
        {
            this.skeleton = skeleton;
            this.bones = bones;
            this.particleSystems = particleSystems;
            this.offset = offset;
            for (int i = 0; i < particleSystems.Count && i < bones.Count; i++)
            {
                if (particleSystems[i] != null && bones[i] != null)
                {
                    particleSystems[i].transform.position = bones[i].GetWorldPosition(skeleton.transform) + offset;
                }
            }
        }
    }
}
