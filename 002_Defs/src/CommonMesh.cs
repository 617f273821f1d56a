/// <summary>
/// Meshes shared by the skill effects: an index into GameFactory.commonMeshs, set in the scene.
/// </summary>
public enum CommonMesh
{
	EffElcSt,
	EffHitLtDust1,
	EffHitLtDust2,
	EffSchwave02,
	P01NormalAttack,
	Plane001
}
