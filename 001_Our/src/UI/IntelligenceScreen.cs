using Gamajun.Web;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// The intelligence screen (reports on the player's multiplayer battles), opened from the base
	/// for a signed-in player: the messages the web messages controller holds (the war reports of
	/// the attacks on the player's base, which the sign-in brings), and the victory points
	/// leaderboard, asked of the server on every opening. The messages shown count as viewed.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class IntelligenceScreen : BaseUnityUIScreen
	{
		#region Constants -> Private

		private const string TAG = "IntelligenceScreen: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _CloseButtonComponentID = "close_button";

		[RequiredComponentID(typeof(RectTransform))]
		[SerializeField]
		private string _ReportsRootID = "reports_root";

		[RequiredComponentID(typeof(RectTransform))]
		[SerializeField]
		private string _LeaderboardRootID = "leaderboard_root";

		//! A row of either list.
		[SerializeField]
		private Text _RowPrefab;

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private static IntelligenceScreen _Instance;

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static IntelligenceScreen Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Protected

		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();

			Transform reportsRoot = ClearRows(_ReportsRootID);
			foreach (IWebMessage message in StandardWebMessagesController.Get().AllMessages) {
				AddRow(reportsRoot, ReportText(message));
				message.MarkAsViewed();
			}

			GameLeaderboards.Get().RefreshLeaderboard(GameLeaderboards.Board.GlobalVictoryPoints, OnLeaderboardRefreshed);
		}

		#endregion // Methods -> Protected

		#region Methods -> Private

		/// <summary>
		/// A war report tells who attacked, whether the defense held and what it lost; any other
		/// message shows its text.
		/// </summary>
		private static string ReportText(IWebMessage message)
		{
			WebMessageMPResult report = message as WebMessageMPResult;
			if (report == null) {
				return message.MainText;
			}

			return Localisation.Get().GetString(report._SuccessfullDefense ? "INTELLIGENCE_DEFENSE_HELD" : "INTELLIGENCE_DEFENSE_LOST",
				report._EnemyName, report._LostResources._Coins, report._LostResources._Resources);
		}

		/// <summary>
		/// The entries, best first; the player's own row is marked.
		/// </summary>
		private void OnLeaderboardRefreshed(bool success)
		{
			// The answer may come after the screen has gone with its scene.
			if (!success || this == null) {
				return;
			}

			Transform leaderboardRoot = ClearRows(_LeaderboardRootID);
			foreach (LeaderboardEntry entry in GameLeaderboards.Get().GetEntries(GameLeaderboards.Board.GlobalVictoryPoints)) {
				string name = string.IsNullOrEmpty(entry.UserName) ? entry.UserID : entry.UserName;
				AddRow(leaderboardRoot, Localisation.Get().GetString(entry.IsMe ? "INTELLIGENCE_LEADERBOARD_ME" : "INTELLIGENCE_LEADERBOARD_ROW",
					entry.Rank, name, entry.CommanderLevel, entry.Score));
			}
		}

		private Transform ClearRows(string rootID)
		{
			Transform root = _ComponentsWithID.GetRegisteredComponent<RectTransform>(rootID);
			foreach (Transform row in root) {
				Destroy(row.gameObject);
			}
			return root;
		}

		private void AddRow(Transform root, string text)
		{
			Text row = Instantiate(_RowPrefab, root);
			row.gameObject.SetActive(true);
			row.text = text;
		}

		#endregion // Methods -> Private

		#region Unity Methods

		protected override void Awake()
		{
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();

			_ComponentsWithID.GetRegisteredComponents<Button>(_CloseButtonComponentID).ForEach(b => b.onClick.AddListener(CloseScreen));
		}

		#endregion // Unity Methods
	}
}
