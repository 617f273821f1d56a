/// <summary>
/// The AI of an area. GameAIController.Build indexes its builders by this value, so keep the
/// order.
/// </summary>
public enum AI_TYPE
{
	Leader,
	Combo,
	Normal,
	Easy,
	Large,
	Hard,
	VeryHard,
	OnlyMove,
	Player,
}
