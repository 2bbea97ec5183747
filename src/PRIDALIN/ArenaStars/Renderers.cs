using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Collects every SpriteRenderer and ParticleSystem on this object and its children when Awake
    /// runs, and tints them as one group. Components added after Awake are not included.
    /// </summary>
    public class Renderers : MonoBehaviour
    {

        [System.NonSerialized]
        public SpriteRenderer[] renderers;

        [System.NonSerialized]
        public ParticleSystem[] particleSystems;

        [System.NonSerialized]
        public float currentAlpha = 1f;

        void Awake()
        {
            renderers = transform.GetComponentsInChildren<SpriteRenderer>();
            particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
            currentAlpha = 1;
        }

        /// <summary>
        /// Replaces the full color, alpha included, on sprites only. It does not change particle
        /// systems or currentAlpha.
        /// </summary>
        public void SetColor(Color color)
        {
            renderers.RunFuncOnAll((r) => r.color = color);
        }

        /// <summary>
        /// Keeps each sprite's RGB and changes only alpha. For particles, only the start color
        /// range changes, so particles that are already alive keep their old alpha.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            currentAlpha = alpha;
            renderers.RunFuncOnAll((r) => r.color = r.color.SetAlpha(alpha));
            particleSystems.RunFuncOnAll((sys) =>
            {
                var main = sys.main;
                var color = main.startColor;
                color.colorMin = color.colorMin.SetAlpha(alpha);
                color.colorMax = color.colorMax.SetAlpha(alpha);
                main.startColor = color;
            });
        }

    }

}
