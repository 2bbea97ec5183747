namespace PRIDALIN.ArenaStars
{
	//================================================================//
	public enum eUnitMode
	{
		/// <summary>
		/// Any is minus one so it lies outside the real modes, which keep explicit values starting
		/// at zero.
		/// </summary>
		Any = -1,
		Basic = 0,  
		Charge = 1,
		AlternateForm = 2, // The "other" variant that is not the basic form.  For Kwints this would be the other Kwint.  The number of forms is listed in the blueprints
	}
	//================================================================//
}
