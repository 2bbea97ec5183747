using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The arena scenery a match or the main screen stands on. Taps are kept inside its walkable
	/// ellipse around the arena's centre.
	/// </summary>
	public class Arena : MonoBehaviour
	{
		/// <summary>
		/// Half widths of the walkable ellipse along x and z, in world units.
		/// </summary>
		public Vector2 walkableRadius = new Vector2(9f, 4.5f);

		[System.NonSerialized]
		public ArenaDefinition arenaDef;

		public void SetContent(ArenaDefinition def)
		{
			arenaDef = def;
			name = "Arena-" + def.id;
		}

		/// <summary>
		/// Seen from the other side, the scenery is turned half way round so it looks the same to
		/// both players.
		/// </summary>
		public void SetFlip(bool flip)
		{
			transform.localRotation = Quaternion.Euler(0f, flip ? 180f : 0f, 0f);
		}

		/// <summary>
		/// Pulls a point outside the walkable ellipse back onto its edge, towards the centre; a
		/// point inside is returned as is. The height is kept.
		/// </summary>
		public Vector3 KeepRadiallyBound(Vector3 point)
		{
			Vector3 centre = transform.position;
			float dx = point.x - centre.x;
			float dz = point.z - centre.z;
			if (walkableRadius.x <= 0f || walkableRadius.y <= 0f)
			{
				return point;
			}
			float nx = dx / walkableRadius.x;
			float nz = dz / walkableRadius.y;
			float d = Mathf.Sqrt(nx * nx + nz * nz);
			if (d <= 1f)
			{
				return point;
			}
			return new Vector3(centre.x + dx / d, point.y, centre.z + dz / d);
		}

		public void Cleanup()
		{
			arenaDef = null;
			Destroy(gameObject);
		}
	}
}
