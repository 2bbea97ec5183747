/*
 * Evaluation outcomes in ascending value, with NotEvaluated at 0 as the default.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eUnitEvalResults
	{
		NotEvaluated,
		DoesNotMeetHardParams,
		MeetsHardParams,
		MeetsAllParams,
	}
}
