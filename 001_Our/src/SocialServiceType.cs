namespace Our
{
	/// <summary>
	/// The social services a player can sign in with. The value is stored as an int under the last
	/// login type, so the order must not change.
	/// </summary>
	public enum SocialServiceType
	{
		None = 0,
		GPGS,
		Facebook,
		GameCenter,
		Debug,
		AndroidEmailAuth,
	}
}
