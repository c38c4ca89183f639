namespace Our
{
	/// <summary>
	/// The languages the game can switch to; each has its language file under Resources/Localisation/,
	/// named as the value.
	/// </summary>
	public enum CustomLanguage
	{
		English = 0,
	}
}
