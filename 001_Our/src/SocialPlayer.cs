/*
 * Pairs a user's own SocialProfile with their friends list and serializes the pair to JSON with
 * Newtonsoft. The keys are "main_user" and "friends", written from private fields. The public
 * properties are marked ignored so they are not written twice. The internal methods fill the pair
 * from a Unity ILocalUser.
 */
using Newtonsoft.Json;
using UnityEngine.SocialPlatforms;


namespace Our
{
    public class SocialPlayer
    {
        private const string TAG = "SocialPlayer: ";

        #region Editor fields

        [JsonProperty("main_user")]
        private SocialProfile _UserProfile;

        [JsonProperty("friends")]
        private SocialFriendsList _FriendsList;

        #endregion

        /// <summary>
        /// Starts with an empty friends list so friends can be added at once. UserProfile stays
        /// null until it is populated or deserialized.
        /// </summary>
        public SocialPlayer()
        {
            _FriendsList = new SocialFriendsList();
        }

        [JsonIgnore]
        public SocialProfile UserProfile
        {
            get
            {
                return _UserProfile;
            }
            set
            {
                _UserProfile = value;
            }
        }

        [JsonIgnore]
        public SocialFriendsList FriendsList
        {
            get
            {
                return _FriendsList;
            }
            set
            {
                _FriendsList = value;
            }
        }

        public override string ToString()
        {
            return string.Format("user {0} \nfriends {1}", UserProfile.ToString(), FriendsList.ToString());
        }


        /// <summary>
        /// Replaces the user profile but appends friends to the existing list, so calling it twice
        /// lists each friend twice.
        /// </summary>
        internal void PopulateProfileAndFriendsListFromSocialAPI(ILocalUser mainUser, SocialServiceType service)
        {
            UserProfile = new SocialProfile(mainUser, service);

            foreach (IUserProfile friend in mainUser.friends)
            {
                SocialProfile profile = new SocialProfile(friend, service);
                _FriendsList.AddFriend(profile);
            }
        }

        internal void PopulateProfileFromSocialAPI(ILocalUser mainUser, SocialServiceType service)
        {
            UserProfile = new SocialProfile(mainUser, service);
        }

        /// <summary>
        /// Appends only and leaves UserProfile unchanged.
        /// </summary>
        internal void PopulateFriendsListFromSocialAPI(ILocalUser mainUser, SocialServiceType service)
        {
            foreach (IUserProfile friend in mainUser.friends)
            {
                SocialProfile profile = new SocialProfile(friend, service);
                _FriendsList.AddFriend(profile);
            }
        }


        public static string SerializeToJSON(SocialPlayer player)
        {
            return JsonConvert.SerializeObject(player);
        }

        /// <summary>
        /// Newtonsoft uses the public parameterless constructor, so a missing "friends" key leaves
        /// the empty list from the constructor.
        /// </summary>
        public static SocialPlayer DeserializeFromJSON(string jsonText)
        {
            return JsonConvert.DeserializeObject<SocialPlayer>(jsonText);
        }
    }
}
