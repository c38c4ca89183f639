namespace Our
{
	/// <summary>
	/// How a combat ended for the player.
	/// </summary>
	public class EndGameResult
	{
		public enum EndGameState
		{
			None,
			PlayerWon,
			PlayerLost
		}

		public EndGameState EndState { get; set; }
	}
}
