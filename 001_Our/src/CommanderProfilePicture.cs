/*
 * Resolves, stores and lists commander profile pictures, each named by a dot-separated string
 * holding a type tag, a soldier or premium ID, and a frame level. The encode methods build these
 * strings from soldier handlers or premium entries and the configured frames. DecodeDataFromString
 * reverses them by looking the ID up in GameData and mapping the level to a frame.
 * SetProfilePicture checks a string through that decode before writing it to the game save and
 * firing the change delegate, and GetCurrentProfilePicture reads the saved string back through the
 * same decode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    [Serializable]
    public class CommanderProfilePicture
    {
        /// <summary>
        /// Read-only snapshot handed to callers. The constructor replaces the field initializers
        /// with whatever is passed in. PrerequisitesMet is computed once at creation, so it does
        /// not follow later level or unlock changes.
        /// </summary>
        public class ProfilePictureData
        {
            private string               _Hash;
            private int                  _AvailableAtLevel;
            private bool                 _PrerequisitesMet;
            private SpriteReference      _Icon              = new SpriteReference();
            private SpriteReference      _Frame             = new SpriteReference();

            public SpriteReference Icon          { get { return _Icon; } }
            public SpriteReference Frame         { get { return _Frame; } }
            public string          Hash          { get { return _Hash; } }
            public int             AvailableAtLevel     { get { return _AvailableAtLevel; } }
            public bool            PrerequisitesMet  { get { return _PrerequisitesMet; } }

            public ProfilePictureData(SpriteReference icon, SpriteReference frame, string hash, int levelRestriction, bool prerequisitesMet)
            {
                _Icon = icon;
                _Frame = frame;
                _Hash = hash;
                _AvailableAtLevel = levelRestriction;
                _PrerequisitesMet = prerequisitesMet;
            }
        }

        /// <summary>
        /// One selectable frame: its sprite and the minimum soldier building level, which also
        /// becomes the third part of every hash built for this frame.
        /// </summary>
        [Serializable]
        protected class ProfilePictureFrameIconData
        {
            public SpriteReference   _Icon;
            public int               _AvailableFromLevel = 1;
        }

        /// <summary>
        /// Inspector entry for a premium avatar. It is used only when IsValid, meaning its _ID is
        /// non-empty, and that _ID is the middle part of its PR hashes.
        /// </summary>
        [Serializable]
        protected struct PremiumAvatarIconData
        {
            /// <summary>
            /// Default value with no ID, which FindPremiumAvatarIconData returns when nothing
            /// matches, so callers test IsValid.
            /// </summary>
            public static readonly PremiumAvatarIconData _Invalid   = default(PremiumAvatarIconData);

            public SpriteReference   _IconRef;
            public string            _ID;

            public bool IsValid
            {
                get { return !_ID.IsEmptyOrNull(); }
            }
        }

        private const string TAG = "CommanderProfilePicture: ";

        public const string _ProfilePictureSaveKey  = "PlayerProfilePictureHash";

        // HASH
        // SH.[Soldier Name].[Picture Frame Level]
        // -- where SH = soldier hash
        // example: SH.Rifleman.2
        private const string _SoldierIconTypeTag    = "SH";
        // PR.[Premium Picture Name].[Picture Frame Level]
        // -- where PR = premium hash
        // example: PR.Colonel.1
        private const string _PremiumIconTypeTag    = "PR";
        /// <summary>
        /// Used when the save holds no hash yet. Its level part, 0, goes through
        /// GetFrameIndexForLevel like any other level.
        /// </summary>
        private const string _DefaultProfilePictureHash = "SH.Rifleman.0";

        public delegate void    OnProfilePictureChangedDelegate(ProfilePictureData picture);
        /// <summary>
        /// Invoked only by SetProfilePicture, after the new hash has been saved, with the decoded
        /// picture.
        /// </summary>
        public OnProfilePictureChangedDelegate _OnProfilePictureChanged;

        [SerializeField]
        protected List<ProfilePictureFrameIconData> _ProfilePictureFramesList;

        [SerializeField]
        protected List<PremiumAvatarIconData>   _PremiumAvatarIcons = new List<PremiumAvatarIconData>();

        public ProfilePictureData GetCurrentProfilePicture()
        {
            string hash = GetCurrentProfilePictureHash();
            return DecodeDataFromString(hash);
        }

        /// <summary>
        /// Returns the raw saved string, falling back to the default soldier hash; nothing is
        /// validated here.
        /// </summary>
        public string GetCurrentProfilePictureHash()
        {
            return GameSaveController.Get().GetString(_ProfilePictureSaveKey, _DefaultProfilePictureHash);
        }

        /// <summary>
        /// A hash is accepted when it decodes and both icon and frame have non-empty paths;
        /// PrerequisitesMet is not consulted. When the check fails, nothing is saved and no event
        /// fires.
        /// </summary>
        public bool SetProfilePicture(string hash)
        {
            ProfilePictureData validPicture;
            if (IsHashValid(hash, out validPicture))
            {
                GameSaveController.Get().SetString(_ProfilePictureSaveKey, hash);
                if (_OnProfilePictureChanged != null)
                {
                    _OnProfilePictureChanged(validPicture);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Yields one entry per soldier handler per frame, then optionally one per valid premium
        /// avatar per frame. For example, 3 soldiers, 2 valid premium avatars and 4 frames give 12
        /// + 8 = 20 entries. Soldier order follows the enumeration of AllDataHandlers.Values.
        /// </summary>
        public List<ProfilePictureData> GetAllProfilePictures(bool includePremium)
        {
            List<ProfilePictureData> pictures = new List<ProfilePictureData>();
            foreach (GameDataHandlerBase value in GameData.Get().AllDataHandlers.Values)
            {
                SoldierDataHandlerBase soldier = value as SoldierDataHandlerBase;
                if (soldier != null)
                {
                    for (int i = 0; i < _ProfilePictureFramesList.Count; i++)
                    {
                        // A soldier frame is unlocked once that soldier's building level reaches
                        // the frame threshold. For example, building level 3 meets thresholds 1
                        // and 3 but not 5.
                        bool meetsLevelCondition = soldier.CurrentSoldierBuildingLevel >= _ProfilePictureFramesList[i]._AvailableFromLevel;
                        string hash              = EncodePictureDataToString(soldier, _ProfilePictureFramesList[i]._AvailableFromLevel);
                        ProfilePictureData picture = new ProfilePictureData(soldier.StandardIcon, _ProfilePictureFramesList[i]._Icon, hash, _ProfilePictureFramesList[i]._AvailableFromLevel, meetsLevelCondition);
                        pictures.Add(picture);
                    }
                }
            }

            if (includePremium)
            {
                for (int i = 0; i < _PremiumAvatarIcons.Count; ++i)
                {
                    PremiumAvatarIconData premiumAvatar = _PremiumAvatarIcons[i];
                    if (premiumAvatar.IsValid)
                    {
                        for (int j = 0; j < _ProfilePictureFramesList.Count; j++)
                        {
                            ProfilePictureFrameIconData frame = _ProfilePictureFramesList[j];

                            // Premium lock state is one player-wide flag, so every frame of every
                            // premium avatar gets the same value.
                            bool meetsLevelCondition = GameData.Get().PlayerDataHandler.IsPremiumProfilePictureUnlocked;
                            string hash              = EncodePictureDataToString(premiumAvatar, frame._AvailableFromLevel);
                            pictures.Add(new ProfilePictureData(premiumAvatar._IconRef,
                                                                frame._Icon,
                                                                hash,
                                                                frame._AvailableFromLevel,
                                                                meetsLevelCondition));
                        }
                    }
                }
            }

            return pictures;
        }

        /// <summary>
        /// For each frame whose threshold is at or below level, closestIndex moves to it when its
        /// gap to level is no larger than the gap of the current closestIndex frame, so ties go to
        /// the later index. With thresholds 1, 3, 5 and level 4: i=0 sets 0; i=1 compares 4-1=3
        /// with 4-3=1 and moves to 1; i=2 fails 5&lt;=4. The result is 1.
        /// </summary>
        private int GetFrameIndexForLevel(int level)
        {
            bool found = false;
            // Just to remove wordly warnings, in this case 0 index shoudl always exist
            int closestIndex = 0;
            for (int i = 0; i < _ProfilePictureFramesList.Count; i++)
            {
                if ((_ProfilePictureFramesList[i]._AvailableFromLevel <= level) &&
                    ((level - _ProfilePictureFramesList[closestIndex]._AvailableFromLevel) >= (level - _ProfilePictureFramesList[i]._AvailableFromLevel)))
                {
                    closestIndex = i;
                    found = true;
                }
            }

            // If the loop selected nothing, the error is logged and index 0 is still returned, so
            // decoding carries on with the first frame.
            if (!found)
            {
                // NOTE: This should never happen in regular builds
                Debug.LogError("CommanderProfilePicture: Uset profile picture frames data is not set up correctly. ");
            }
            return closestIndex;
        }

        protected bool IsHashValid(string hash)
        {
            ProfilePictureData picture;
            return IsHashValid(hash, out picture);
        }

        /// <summary>
        /// The decoded data is also returned through picture, so SetProfilePicture does not decode
        /// twice; picture is null whenever false is returned.
        /// </summary>
        protected bool IsHashValid(string hash, out ProfilePictureData picture)
        {
            ProfilePictureData decodedData = DecodeDataFromString(hash);

            if (decodedData != null
                && !decodedData.Icon.PathIsEmpty
                && !decodedData.Frame.PathIsEmpty)
            {
                picture = decodedData;
                return true;
            }

            picture = null;
            return false;
        }

        private int FindPremiumAvatarIconDataIndex(string id)
        {
            int idx = -1;
            for (int i = 0; !idx.IsValidIndex() && i < _PremiumAvatarIcons.Count; ++i)
            {
                if (_PremiumAvatarIcons[i]._ID == id)
                    idx = i;
            }

            return idx;
        }

        private PremiumAvatarIconData FindPremiumAvatarIconData(string id)
        {
            int idx = FindPremiumAvatarIconDataIndex(id);
            return idx.IsValidIndex() == false ? PremiumAvatarIconData._Invalid : _PremiumAvatarIcons[idx];
        }

        /// <summary>
        /// Returns null for empty input or for a hash that does not split into exactly three parts,
        /// and int.Parse throws on a non-numeric level part. An unknown tag or ID only logs an
        /// error and still returns data with the freshly constructed SpriteReference as its icon;
        /// IsHashValid's PathIsEmpty check then judges that result.
        /// </summary>
        public ProfilePictureData DecodeDataFromString(string hash)
        {
            if (hash.IsEmptyOrNull())
                return null;

            SpriteReference icon = new SpriteReference(); ;

            string[] parts = hash.Split('.');
            if (parts.Length != 3)
            {
                Debug.LogError("CommanderProfilePicture: Profile picture hash is wrong!");
                return null;
            }
            int level = int.Parse(parts[2]);
            // A level between thresholds, such as 4 with frames at 3 and 5, resolves to the frame
            // at 3. The result then reports that frame's threshold rather than the number in the
            // hash.
            ProfilePictureFrameIconData picFrameData = _ProfilePictureFramesList[GetFrameIndexForLevel(level)];
            

            // Soldier check
            bool prerequisitesMet = false;
            if (parts[0] == _SoldierIconTypeTag)
            {
                // The middle part must be an AllDataHandlers key, and encoding writes
                // GameDataTypeID there, so round trips rely on the two matching. A key whose
                // handler is not a soldier leaves the icon unset and logs nothing.
                if (GameData.Get().AllDataHandlers.ContainsKey(parts[1]))
                {
                    SoldierDataHandlerBase handlerBase = GameData.Get().AllDataHandlers[parts[1]] as SoldierDataHandlerBase;
                    if (handlerBase != null)
                    {
                        icon = handlerBase.StandardIcon;
                        prerequisitesMet = handlerBase.CurrentSoldierBuildingLevel >= picFrameData._AvailableFromLevel;
                    }
                }
                else
                {
                    // Not valid hash!
                    Debug.LogError("CommanderProfilePicture: Profile picture hash is wrong!");
                }
            }
            else if (parts[0] == _PremiumIconTypeTag)
            {
                string name = parts[1];
                PremiumAvatarIconData premiumIconData = FindPremiumAvatarIconData(name);
                if (premiumIconData.IsValid)
                {
                    icon = premiumIconData._IconRef;
                    prerequisitesMet = GameData.Get().PlayerDataHandler.IsPremiumProfilePictureUnlocked;
                }
                else
                {
                    Debug.LogError(TAG + "Profile picture hash \"{0}\" is wrong!".Format_(hash));
                }
            }
            else
            {
                Debug.LogError(TAG + "Profile picture hash \"{0}\" is wrong!".Format_(hash));
            }
            ProfilePictureData result = new ProfilePictureData(icon : icon,
                                                               frame : picFrameData._Icon,
                                                               hash : hash,
                                                               levelRestriction : picFrameData._AvailableFromLevel,
                                                               prerequisitesMet : prerequisitesMet);

            return result;
        }
        /// <summary>
        /// Produces tag.id.level. An ID containing a dot would split into more than three parts,
        /// and DecodeDataFromString would reject it.
        /// </summary>
        private string EncodePictureDataToString(SoldierDataHandlerBase soldier, int frameLevel)
        {
            return _SoldierIconTypeTag + "." + soldier.GameDataTypeID + "." + frameLevel;
        }

        private string EncodePictureDataToString(PremiumAvatarIconData premiumIconData, int frameLevel)
        {
            return _PremiumIconTypeTag + "." + premiumIconData._ID + "." + frameLevel;
        }
    }
}
