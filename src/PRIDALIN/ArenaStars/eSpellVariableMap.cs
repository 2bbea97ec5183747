/*
 * Variable slots: This is 0, Value1–5 are 1–5, and IntValue1–5 are 6–10.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars
{	
	public enum eSpellVariableMap
	{
		This,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5,
		IntValue1,
		IntValue2,
		IntValue3,
		IntValue4,
		IntValue5,
	}
}
