using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A stand-alone target for tutorial steps. Its bar (CmpHpBar.SetTutorialUnit) reads health
	/// and hpPercent and keeps its previous percent in lastHpPercent.
	/// </summary>
	public class TutorialUnit : MonoBehaviour
	{
		public float maxHealth = 100f;
		public float health = 100f;
		[System.NonSerialized]
		public float hpPercent = 1f;
		[System.NonSerialized]
		public float lastHpPercent = 1f;

		void Update()
		{
			health = Mathf.Clamp(health, 0f, maxHealth);
			hpPercent = maxHealth > 0f ? health / maxHealth : 0f;
		}
	}
}
