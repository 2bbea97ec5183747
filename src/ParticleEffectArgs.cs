/*
 * Serializable settings for spawning a particle prefab, with colour and rate-over-distance
 * overrides each gated by a bool; Clone makes a shallow memberwise copy that shares the prefab
 * reference.
 */
using System;
using TinyCore;
using UnityEngine;

[System.Serializable]
public class ParticleEffectArgs
{
	public ParticleEffectArgs Clone()
	{
		return this.MemberwiseClone() as ParticleEffectArgs;
	}

	public GameObject prefab;
	public Vector2 spawnOffset;
	public Vector2 rotation;
	public float lifeTime;
	public float sizeOffset;
	public float scale;

	public bool useOverrideColor;
	public Color overrideColor;

	public bool useOverrideRateOverDist;
	public float overrideRateOverDist;

	public bool useBillboard;
}
