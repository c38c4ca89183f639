namespace Our
{
	/// <summary>
	/// Tells the combat scene that the mission is over, with its result; given to the objective
	/// manager's ActionCentral, where the scene controller listens.
	/// </summary>
	public class MissionEndAction : AnimBehaviourBase.Action
	{
		private const string TAG = "MissionEndAction: ";

		private readonly EndGameResult _Result;

		public EndGameResult Result { get { return _Result; } }

		private MissionEndAction(EndGameResult result)
			: base(null)
		{
			_AutoActivate = true;
			_Result = result;
		}

		public static MissionEndAction Create(EndGameResult result)
		{
			return new MissionEndAction(result);
		}

		public override void OnReceived(ActionCentral receiver)
		{
			base.OnReceived(receiver);
			Finish(this);
		}
	}
}
