namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A status effect shown on a unit. The unit runs the effect's create and destroy spine
	/// effects; this keeps the latest instance from the unit's updates and how long the effect
	/// has been shown.
	/// </summary>
	public class StatusEffectVisual
	{
		public MatchUpdate.StatusEffectInst inst;
		public float timeActive;

		private UnitAvatar _owner;

		public StatusEffectVisual(UnitAvatar owner, MatchUpdate.StatusEffectInst inst)
		{
			_owner = owner;
			this.inst = inst;
			timeActive = 0f;
		}

		public void Tick(float dt)
		{
			timeActive += dt;

			// Takes the instance from the unit's latest frame, so values such as the remaining
			// time stay current between creation and removal.
			if (_owner != null && _owner.lastFrame != null && _owner.lastFrame.statusEffects != null)
			{
				var effects = _owner.lastFrame.statusEffects;
				for (int i = 0; i < effects.Count; i++)
				{
					if (effects[i].def != null && inst.def != null && effects[i].def.id == inst.def.id)
					{
						inst = effects[i];
						break;
					}
				}
			}
		}

		public void Cleanup()
		{
			_owner = null;
			timeActive = 0f;
		}
	}
}
