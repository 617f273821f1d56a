/// <summary>
/// Materials shared by the skill effects: an index into GameFactory.commonMaterials, set in the
/// scene; an index past its end gives no material.
/// </summary>
public enum CommonMaterial
{
	CO015EffFire02,
	Co006Mahojin_Add1,
	Co013hEff02,
	Co013hEffFog01,
	Co015D02,
	EffAttackUp01,
	EffBdm01,
	EffBossAura01,
	EffCrystal02,
	EffDarkSkillMt02,
	EffFingerLight,
	EffFireSkillMt03,
	EffHit1Fire1,
	EffHit1Fire2,
	EffHit1Fire2Add,
	EffHitMt01,
	EffHitParam4,
	EffKyouka3Material,
	EffLightIm01,
	EffLightIm02,
	EffLightline,
	EffMagicSquare03,
	EffNmlBase01,
	EffNmlBase02,
	EffPawnTwinkle01,
	EffSHit0201,
	EffShcwMt5,
	EffSkillHit01Mat07,
	EffSkillHit04Mat02,
	EffSkillHit04Mat03,
	EffSkillReady01,
	EffSkillReady02,
	EffSkillReady03
}
