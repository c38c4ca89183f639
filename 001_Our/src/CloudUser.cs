namespace Our
{
	/// <summary>
	/// The user the cloud has signed in.
	/// </summary>
	public class CloudUser
	{
		private const string TAG = "CloudUser: ";

		private string _UserID;

		public CloudUser(string userID)
		{
			_UserID = userID;
		}

		//! The cloud's own id of the user (not the social platform's), as decimal text.
		public string UserID
		{
			get { return _UserID; }
		}
	}
}
