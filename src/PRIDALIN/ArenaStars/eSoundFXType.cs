/*
 * Assigns each sound an integer ID, grouping the IDs in blocks that start at explicit values: 1000
 * for engine and unit sounds, 2000 for interface and reward sounds, 3000 for princess abilities,
 * 10000 upward for Arena Master voice lines, and 100000 for its alerts. Within a block each member
 * is one more than the member before it. Inserting or removing a member therefore renumbers
 * everything after it, up to the next explicit value. The explicit starts keep every other block
 * fixed.
 */
using PRIDALIN;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Both SoundFX and SoundBGM require EIDs so these were combined.  Don't get confused!
	/// </summary>
    public enum eSoundFXType
    {
		/// <summary>
		/// None takes 0, which is the default for an unset field, and the explicit 1 that follows
		/// leaves no automatic member between them.
		/// </summary>
		None,

		#region Common SFX

		REUSE_THIS_1 = 1, // Do not delete this enum! One sound already uses the current max integer (original request)

		/// <summary>
		/// Numbering counts up from here, so EngineTakeDamage is 1001 and HeroPreUltimate, the last
		/// member of this block, is 1093. The blank lines between groups add no values.
		/// </summary>
		EngineFiring = 1000,
		EngineTakeDamage,
		KnightPrincessTakeDamage,
		KnightPrincessAttack,
		KnightPrincessDeath,
		TankTakeDamage,
		TankAttack,
		TankDeath,
		AssassinTakeDamage,
		AssassinAttack,
		AssassinDeath,
		WarriorTakeDamage,
		WarriorAttack,
		WarriorDeath,
		ManakinTakeDamage,
		ManakinAttack,
		ManakinDeath,
		RockerPrincessAuto,
		AutofloaterAttack,
		AutofloaterDeath,
		BouncerAttack,
		BouncerDeath,
		ConvictAttack,
		ConvictDeath,
		ExominerAttack,
		ExominerDeath,
		FairyDeath,
		FairyEyeExplode,
		FairyWingFlap,


		RangerAttack,
		HypnotricksAttack,
		HypnotricksDeath,

		ManabeamerAttack,
		ManabeamerDeath,

		ManahornAttack,
		ManahornDeath,

		ManamageDeath,
		ManamageFireballHit,
		ManamageFireball,

		ManticoreAttack,
		ManticoreDeath,

		PigasisAttack,
		PigasisDeath,

		PogoAttackJump,
		PogoAttackLand,
		PogoDeath,

		FlintlockAttack,
		RoyalFencerAttack,

		RoyalsniperAttack,
		RoyalsniperDeath,

		SquireAttack,

		WyrmAttack,
		WyrmBurrow,
		WyrmDeath,

		BladespinnerDeath,
		BladespinnerAttack,
		CannoncommanderAttack,
		CannoncommanderDeath,
		AutomatonDeath,
		AutomatonAttack,
		BlunderblusterAttack_1,

		BlunderblusterAttack_2,

		AutogrinderDeath,
		AutogrinderAttack,

		HumpbackAttack,
		HumpbackDeath,

		/// <summary>
		/// The generic take-damage sounds sit in the middle of the block at 1066 to 1069, so moving
		/// them would shift every combat ID declared after them.
		/// </summary>
		TakedamageArmour, // Generic
		TakedamageCloth, // Generic
		TakedamageFlesh, // Generic
		TakedamageRockMetal, // Generic

		EngineFireImpact,

		AutomatonMiniExplode,

		BlunderblusterDeath,
		EngineDoorOpen,
		EngineDoorClose,
		TakeDamageKnightingaleGuard,
		FlintlockDeath,
		RangerDeath,
		RoyalfencerDeath,

		EngineSupernova,

		WizakinAttack,

		TuffakinAttack,

		DummyDeath,
		TakeDamageDummy,

		ManahornCharge,
		ManahornMelee,
		ManabeamCharge,

		BouncerCharge,
		WyrmBurrowLoop,
		WyrmBurrowEnd,

		HypnotricksMelee,

		EngineBurningLoop,

		ConvictAttackCrumble,

		/// <summary>
		/// The highest value in this block is 1093, which leaves room below 2000. If the count ran
		/// past 2000, automatic numbering would duplicate values in the next block, since C#
		/// accepts duplicate enum values without error.
		/// </summary>
		HeroPreUltimate,
		#endregion


		#region Common UI, units, etc.
		/// <summary>
		/// Runs from 2000 to ChestItemSlide8 at 2095 as one consecutive range that mixes UI_
		/// prefixed and unprefixed names; ChestCollect, for example, is 2034.
		/// </summary>
		UI_PrincessSpawn = 2000,
		UI_PrincessKO,
		UI_Play_Button,
		UI_Options_Button,
		UI_Team_Fighter_Button,
		UI_Ability_Button,
		UI_Click,
		UI_Click_Positive,
		UI_Click_Negative,
		UI_Tap,
		UI_MenuTroopSelect,
		UI_SwipeHorizontal,
		UI_SwipeQuick,
		UI_SwipeVertical,
		UI_Sheath,
		UI_SheathOnly,
		UI_PlayButtonFanfare,
		UI_StoreSelect,
		UI_ButtonCoins,
		UI_ButtonShards,
		UI_ButtonClose,
		UI_ButtonSpendGold,
		UI_ButtonSpendShards,
		UI_ButtonSheathChain,
		UI_ButtonSheathWind,
		UI_ButtonSheathWhoosh,
		UI_ButtonSheathRing,
		UI_ButtonBackWind,
		UI_ButtonPositive,
		UI_ButtonNegative,
		UI_ButtonSheathSnare,
		UI_ButtonHome,
		UI_ButtonStoreItem,
		UI_MenuNochest,
		ChestCollect,
		UI_Fight,
		UI_Ready,
		UI_FinalCountDown,
		UI_LevelupFanfare,
		VsScreen,
		VsScreenPlayer_1,
		VsScreenPlayer_2,
		StatIncreaseTicker, 
		StatContainerScrape,
		LevelupBurst, 
		StatFinalTicker, 
		ChestCardBurst,
		CardCommon,
		CardRare,
		CardEpic,
		CardLegendary,
		HeroFirstSpawn,
		EngineSettle,
		ChestOpenLoop,
		PlayerLevelupFanfare,
		PlayerLevelupExplosion,
		ArenaUnlockSound,
		ArenaUnlockFanfare,
		ChestLegendaryOpen,
		ChestMagicOpen,
		ChestHeroOpen,
		ChestGoddessOpen,
		MatchCrown,
		NegativeTrophies,
		RewardChest,
		ChestUnlockFanfare,
		FingerTap,
		TextTypeSound,
		ArenaMasterEmote,
		UIUnitLocked,
		TimesUp,
		/// <summary>
		/// The eight card ticks are consecutive, 2071 to 2078, so CardTick_n equals 2070 + n.
		/// </summary>
		CardTick_1,
		CardTick_2,
		CardTick_3,
		CardTick_4,
		CardTick_5,
		CardTick_6,
		CardTick_7,
		CardTick_8,
		CardLevelupAvailable,
		ExtraManaBell,
		CardCollectLoop,
		DeckChangeFlutter,
		GoldShardCollectShimmer,
		StarCollect,
		EmoteBubble,
		PlayerLevelTick,
		CardProgressFill,
		/// <summary>
		/// The slides are consecutive too, 2088 to 2095, so ChestItemSlide_n equals 2087 + n.
		/// </summary>
		ChestItemSlide1,
		ChestItemSlide2,
		ChestItemSlide3,
		ChestItemSlide4,
		ChestItemSlide5,
		ChestItemSlide6,
		ChestItemSlide7,
		ChestItemSlide8,
		#endregion


		#region Some unique/unrelated
		
		// Knights
		KnightPrincessJoust = 3000,
		/// <summary>
		/// This follows KnightPrincessJoust at 3000, so it is 3001. The character comments in this
		/// block are only labels and do not restart the numbering.
		/// </summary>
		KnightPrincessTaunt,
		KnightPrincessGuard,
		KnightPrincessHelmet,

		// Rockerettes
		RockerPrincessAoe,
		RockerPrincessDamageBuffStart,
		RockerPrincessStun,
		RockerPrincessDamageBuffEnd,

		// TeaParty
		TeaPrincessSpeedBuff,
		TeaPrincessDamageBuff,
		TeaPrincessKettleTransform,
		TeaPrincessKettleAttack,

		// Mechan
		MechanAbilityDefensedroneDeath, //object death is different than unit death... all uses?
		MechanAbilityDefensedroneFire,
		MechanAbilityDefensedroneLand,
		MechanAbilityMinelayerFire,
		MechanAbilityMinelayerLand,
		MechanAutoAttack, 

		// Nightmare
		NightmarePrincessAbilityGoboom,
		NightmarePrincessAbiltyGoboomSplat,
		NightmarePrincessAutoAttack,
		NightmarePrincessAbilityEvileye,
		/// <summary>
		/// Values follow declaration order, not the group comments. This Mechan entry is 3022 and
		/// sits among the Nightmare values, and the block ends at RockerAbility2Burst with 3035.
		/// </summary>
		MechanAbilityDefensedroneAttack, 
		MechanAbilityBarrageLoad, 
		MechanAbilityBarrageFire, 
		MechanAbilityBarrageExplode, 
		NightmarePrincessAbilityMonsterTransform, 
		NightmarePrincessAbilityMonsterAttack, 
		MechanAbilityMinelayerExplode, 
		TeaPrincessAutoAttack, 

		NightmareAbilityTransformBack,
		TeaPrincessAbility2Loop,

		TeaSugarcubeAttack_1,
		TeaSugarCubeAttack_2,
		SugarcubeDeath,
		RockerAbility2Burst,
		#endregion


		#region Arena Master - all voice

		/// <summary>
		/// Each voice event gets its own hundred starting at 10000, and its variants _0 to _4 count
		/// up within it, so OnKO_3 is 10003 and OnSpawn_2 is 10202.
		/// </summary>
		OnKO_0 = 10000,
		OnKO_1,
		OnKO_2,
		OnKO_3,
		OnKO_4,

		OnFinalKO_0 = 10100,
		OnFinalKO_1,
		OnFinalKO_2,
		OnFinalKO_3,
		OnFinalKO_4,

		OnSpawn_0 = 10200,
		OnSpawn_1,
		OnSpawn_2,
		OnSpawn_3,
		OnSpawn_4,

		OnMove_0 = 10300,
		OnMove_1,
		OnMove_2,
		OnMove_3,
		OnMove_4,

		OnAbility_1_0 = 10400,
		OnAbility_1_1,
		OnAbility_1_2,
		OnAbility_1_3,
		OnAbility_1_4,

		OnAbility_2_0 = 10500,
		OnAbility_2_1,
		OnAbility_2_2,
		OnAbility_2_3,
		OnAbility_2_4,

		OnAbility_3_0 = 10600,
		OnAbility_3_1,
		OnAbility_3_2,
		OnAbility_3_3,
		OnAbility_3_4,

		OnAttack_0 = 10700,
		OnAttack_1,
		OnAttack_2,
		OnAttack_3,
		OnAttack_4,

		OnTapAttack_0 = 10800,
		OnTapAttack_1,
		OnTapAttack_2,
		OnTapAttack_3,
		OnTapAttack_4,

		OnTakeDamage_0 = 10900,
		OnTakeDamage_1,
		OnTakeDamage_2,
		OnTakeDamage_3,
		OnTakeDamage_4,

		OnVictory_0 = 11000,
		OnVictory_1,
		OnVictory_2,
		OnVictory_3,
		OnVictory_4,

		OnEquip_0 = 11100,
		OnEquip_1,
		OnEquip_2,
		OnEquip_3,
		OnEquip_4,

		/// <summary>
		/// OnMatchFound takes the last hundred, 11200 to 11204, which ends the voice range.
		/// </summary>
		OnMatchFound_0 = 11200,
		OnMatchFound_1,
		OnMatchFound_2,
		OnMatchFound_3,
		OnMatchFound_4,
        #endregion


        #region Arena Master Alerts
		/// <summary>
		/// StellarVictory is 100000, the nine dialog lines take 100001 to 100009, and the four
		/// chest-open lines take 100010 to 100013.
		/// </summary>
		ArenaMaster_StellarVictory = 100000,
		ArenaMaster_Dialog_1,
		ArenaMaster_Dialog_2,
		ArenaMaster_Dialog_3,
		ArenaMaster_Dialog_4,
		ArenaMaster_Dialog_5,
		ArenaMaster_Dialog_6,
		ArenaMaster_Dialog_7,
		ArenaMaster_Dialog_8,
		ArenaMaster_Dialog_9,
		ArenaMaster_ChestOpen_1,
		ArenaMaster_ChestOpen_2,
		ArenaMaster_ChestOpen_3,
		ArenaMaster_ChestOpen_4,
		#endregion
		
	}
}
