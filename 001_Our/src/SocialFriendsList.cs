/*
 * Holds a player's friends as a list of SocialProfile. The list is read from and written to JSON
 * under the key "data" and can be appended to one friend at a time or from another list.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace Our {
    public class SocialFriendsList
    {
        private const string TAG = "SocialFriendList: ";

        #region Editor fields

        /// <summary>
        /// Newtonsoft fills this private field from the "data" key. An explicit null in the JSON
        /// leaves it null.
        /// </summary>
        [JsonProperty("data")]
        private List<SocialProfile> _Friends = new List<SocialProfile>();

        #endregion

        [JsonIgnore]
        public List<SocialProfile> Friends
        {
            get { return _Friends; }
        }

        public void AddFriend(SocialProfile friend)
        {
            _Friends.Add(friend);
        }

        /// <summary>
        /// Recreates the list if deserialization left it null, then appends every profile without
        /// removing duplicates.
        /// </summary>
        public void JoinAnotherFriendsList(SocialFriendsList newFriends)
        {
            if (_Friends == null)
            {
                _Friends = new List<SocialProfile>();
            }

            _Friends.AddRange(newFriends.Friends);
        }

        /// <summary>
        /// Puts each friend on its own line. An empty list returns a fixed message instead.
        /// </summary>
        public override string ToString()
        {
            if (Friends.Count == 0) return "empty friends list";

            StringBuilder builder = new StringBuilder();
            foreach (SocialProfile friend in Friends)
            {
                builder.AppendFormat("friend {0}", friend.ToString());
                builder.AppendLine();
            }

            return builder.ToString();
        }
    }
}
