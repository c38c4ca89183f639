namespace Our
{
	/// <summary>
	/// Checks text that the player writes (such as the commander's name) for words that are not allowed.
	/// </summary>
	public interface IProfanityCheck
	{
		bool IsStringValid(string text);
	}
}
