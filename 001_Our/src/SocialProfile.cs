/*
 * Describes one user of a social service: ID, names, picture and service type. It can be built
 * from a Unity IUserProfile, from an ID alone, or by Newtonsoft from JSON. The JSON keys come from
 * JsonProperty attributes on the private fields. Names and ID are read-only from outside, while
 * Picture and Service can be set.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Our
{
    public class SocialProfile
    {
        private const string TAG = "SocialProfile: ";

        #region Editor fields

        [JsonProperty("id")]
        private string _ID;

        [JsonProperty("name")]
        private string _Name;

        [JsonProperty("first_name")]
        private string _FirstName;

        [JsonProperty("last_name")]
        private string _LastName;

        [JsonProperty("middle_name")]
        private string _MiddleName;

        /// <summary>
        /// Has no JsonProperty, so Newtonsoft skips this private field. After a JSON round trip,
        /// Picture is null.
        /// </summary>
        private Texture _Picture;

        [JsonProperty("service_type")]
        private SocialServiceType _Service;

        #endregion

        /// <summary>
        /// Used by Newtonsoft when deserializing.
        /// </summary>
        public SocialProfile()
        {
        }

		public SocialProfile(IUserProfile userProfile, SocialServiceType serviceType)
        {
			PopulateFromSocialAPI(userProfile, serviceType);
            Service = serviceType;
        }

        /// <summary>
        /// Every name field stays null for a profile built this way.
        /// </summary>
        public SocialProfile(string id, SocialServiceType serviceType)
        {
            _ID = id;
            Service = serviceType;
        }

        #region Properties

        [JsonIgnore]
        public string ID
        {
            get
            {
                return _ID;
            }
        }

        [JsonIgnore]
        public string Name
        {
            get
            {
                return _Name;
            }
        }

        [JsonIgnore]
        public string FirstName
        {
            get
            {
                return _FirstName;
            }
        }

        [JsonIgnore]
        public string LastName
        {
            get
            {
                return _LastName;
            }
        }

        [JsonIgnore]
        public string MiddleName
        {
            get
            {
                return _MiddleName;
            }
        }

        [JsonIgnore]
        public Texture Picture
        {
            get
            {
                return _Picture;
            }
            set
            {
                _Picture = value;
            }
        }

        [JsonIgnore]
        public SocialServiceType Service
        {
            get
            {
                return _Service;
            }

            set
            {
                _Service = value;
            }
        }

		#endregion
        #region Methods

		/// <summary>
		/// Splits the display name at its first space. "Ana Maria Lopez" gives first name "Ana" and
		/// last name "Maria Lopez". A name with no space leaves both null. The middle name is never
		/// set on this path.
		/// </summary>
		private void PopulateFromSocialAPI(IUserProfile userProfile, SocialServiceType serviceType)
        {
			_Name = userProfile.userName;
			int spaceIndex = _Name.IndexOf (' ');
			if (spaceIndex != -1) {
                _FirstName = _Name.Substring(0, spaceIndex);
                _LastName = Name.Substring(spaceIndex + 1, _Name.Length - spaceIndex - 1);
			}

            _ID = userProfile.id;
			Picture = userProfile.image;

            Service = serviceType;
        }

        /// <summary>
        /// Reports whether a picture is present as True or False instead of printing the texture.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Name: {0} First Name: {1} Middle Name: {2} Last Name: {3} ID: {4} Has Picture: {5}",
                    Name, FirstName, MiddleName, LastName, ID, Picture != null);
        }

        #endregion
    }
}
