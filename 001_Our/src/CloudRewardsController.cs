using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Our
{
	/// <summary>
	/// Singleton that grants pending rewards to the player before the server confirms them, and
	/// takes them back if the server rejects the claim.
	/// </summary>
	public class CloudRewardsController : MonoBehaviour
	{
		const string TAG = "CloudRewardsController: ";

		private static CloudRewardsController _Instance;

		public class UnclaimedReward
		{
			public string _UniqueId;
			public int _Coins;
			public int _Resources;
			public int _HardCurrency;
		}

		public enum RewardType
		{
			SonyFeature,
		}

		/// <summary>
		/// Links a reward type to the unique id the server uses. Lookup is by type, and the first
		/// match wins.
		/// </summary>
		private struct RewardMap
		{
			private string _UniqueId;
			private RewardType _Type;

			public RewardMap(string uniqueId, RewardType type)
			{
				_UniqueId = uniqueId;
				_Type = type;
			}

			public string Hash { get { return _UniqueId; } }
			public RewardType Type { get { return _Type; } }
		}

		// This needs to be kept in sync with the server version
		private RewardMap[] _RegisteredRewards =
		{
			new RewardMap("SONY_FEATURE",RewardType.SonyFeature),
		};

		/// <summary>
		/// Allows only one claim request at a time. A ClaimReward call made while this is set is
		/// dropped, not queued.
		/// </summary>
		private bool _InProgress;

		private List<UnclaimedReward> _UnclaimedRewards = new List<UnclaimedReward>();

		public static CloudRewardsController Get()
		{
			return _Instance;
		}

		/// <summary>
		/// The first instance survives scene loads. Any later copy destroys its whole GameObject at
		/// once, so only one instance ever handles claims.
		/// </summary>
		void Awake()
		{
			if (_Instance == null)
			{
				DontDestroyOnLoad(gameObject);
				_Instance = this;
			}
			else
			{
				DestroyImmediate(gameObject);
			}
		}

		public void RegisterReward(UnclaimedReward reward)
		{
			_UnclaimedRewards.AddWithoutDuplicate(reward);
		}

		/// <summary>
		/// Returns null when the type has no registered id, or when no pending reward carries that
		/// id.
		/// </summary>
		public UnclaimedReward FindUnclaimedReward(RewardType type)
		{
			string hash = FindRewardHash(type);
			return GetUnclaimedReward(hash);
		}

		private string FindRewardHash(RewardType type)
		{
			for (int i = 0; i < _RegisteredRewards.Length; ++i)
			{
				if (_RegisteredRewards[i].Type == type)
				{
					return _RegisteredRewards[i].Hash;
				}
			}
			return null;
		}

		public struct ClaimRewardResponse
		{
			public string _UniqueId;
		}

		/// <summary>
		/// Does nothing when the reward is null, the cloud is not initialised or authenticated,
		/// game data is not loaded, or a claim is already in flight.
		/// </summary>
		public void ClaimReward(UnclaimedReward reward)
		{
			if (reward == null)
			{
				return;
			}

			if (!Cloud.Get().IsInitalised())
			{
				Debug.LogError(TAG + "ClaimReward: Cloud is not initalised.");
				return;
			}

			if (!Cloud.Get().IsAuthenticated())
			{
				Debug.LogError(TAG + "ClaimReward: Not authenticated.");
				return;
			}

			if (GameData.Get().DataInitialized == false)
			{
				return;
			}

			if (_InProgress == true)
			{
				return;
			}

			// It is too late to back out once a request is sent, so update the game state now.
			_InProgress = true;
			PlayerDataHandler playerData = GameData.Get().PlayerDataHandler;
			playerData.AddCoins(reward._Coins);
			playerData.AddResources(reward._Resources);
			playerData.AddHardCurrency(reward._HardCurrency, false);

			JObject pack = new JObject(new JProperty("_UniqueId", reward._UniqueId));

			CloudGameMessage.GameMessageResponseDelegate callback = delegate (CloudGameMessage.Type type, DalviVex.GCRetCode code, object data)
			{
				// Cleared before the result is checked, so a failed claim still lets the next one
				// go ahead.
				_InProgress = false;
				// Client code cannot be trustworthy. Instead of only claiming the reward when we receive a success from the server
				// we must claim it when we send off the request, as if the user is offline we wouldn't receive the response.
				if (code == DalviVex.GCRetCode.OK)
				{
					ClaimRewardResponse result = JsonConvert.DeserializeObject<ClaimRewardResponse>((string)data);

					// Looks the reward up by the id the server sends back, not by the local reward
					// object.
					UnclaimedReward claimedReward = GetUnclaimedReward(result._UniqueId);

					// claimedReward might be null if we receive the response after we serialized unclaimed rewards (and removed the claime one from the list).
					if (claimedReward != null)
					{
						_UnclaimedRewards.Remove(reward);
					}
					else
					{
						Debug.LogError("Claimed reward was not found in the list of unclaimed rewards!!!");
					}

					// The save result is ignored because the grant already stands.
					GameSaveController.Get().SerializeToCloudStorage(delegate (DalviVex.GCRetCode saveResult) { });
				}
				else
				{
					// If we encounter an error we will not have awarded the user quite yet, but would still try to sync the save to the server.
					// If the cloud has a service error we won't be able to do that. So let's take the resources away.
					playerData.SpendCoins(reward._Coins);
					playerData.SpendResources(reward._Resources);
					playerData.SpendHardCurrency(reward._HardCurrency, false);
					GameSaveController.Get().SerializeToCloudStorage(delegate (DalviVex.GCRetCode result) { });
					// Passes the error code to the shared cloud handler.
					Cloud.Get().GlobalEventHandler(code, false);
				}
			};

			CloudGameMessage claimReward = new CloudGameMessage(CloudGameMessage.Type.ClaimReward, pack, callback);
			claimReward.Send();
		}

		/// <summary>
		/// A null or empty id returns null without scanning the list.
		/// </summary>
		private UnclaimedReward GetUnclaimedReward(string uniqueId)
		{
			if (string.IsNullOrEmpty(uniqueId))
			{
				return null;
			}

			for (int i = 0; i < _UnclaimedRewards.Count; ++i)
			{
				if (_UnclaimedRewards[i]._UniqueId == uniqueId)
				{
					return _UnclaimedRewards[i];
				}
			}
			return null;
		}
	}
}
