/*
 * Shows a summoner's current health in a sprite-number display and updates it through the
 * summoner's health callback. When localSummoner is true it picks the summoner whose clientID
 * matches the local player's netId; otherwise it takes one whose clientID differs. If the player
 * or the summoner doesn't exist yet, it subscribes to spawn and new-summoner events, and it
 * removes those subscriptions on destroy.
 */
using UnityEngine;

namespace SummonersLeague
{
	public class SummonerHealth : MonoBehaviour
	{
		#region variables
		[SerializeField] protected SpriteNumbers spriteNumbers;
		public bool localSummoner = true;
		private PlayerNetwork.LocalPlayerSpawned onLocalPlayerSpawned;
		private UnitManager.NewUnit onNewSummoner;
		#endregion

		#region MonoBehavior Callbacks

		private void Start()
		{
			if (spriteNumbers == null)
			{
				return;
			}

			//find our team number
			if (ProfileManager.Instance.playerNet != null)
			{
				// The local player's netId is used as the team id and compared against each
				// summoner's clientID.
				FindSummoner(ProfileManager.Instance.playerNet.netId.Value);
			}
			else
			{
				PlayerNetwork.localPlayerSpawned += onLocalPlayerSpawned = delegate (PlayerNetwork playerNetwork) { FindSummoner(playerNetwork.netId.Value); };
			}
		}

		private void OnDestroy()
		{
			PlayerNetwork.localPlayerSpawned -= onLocalPlayerSpawned;
			UnitManager.NewSummonerCallback -= onNewSummoner;
		}

		private void FindSummoner(uint localTeamID)
		{
			//now that we know our team, find the correct summoner
			var allSum = UnitManager.GetAllSummoners();
			bool foundSummoner = false;
			foreach (Spell spell in allSum)
			{
				// When localSummoner is false it takes the first summoner with a different
				// clientID, so with several opponents the choice depends on the order
				// GetAllSummoners returns.
				if ((localSummoner && spell.clientID == localTeamID) || (!localSummoner && spell.clientID != localTeamID))
				{
					HookUpSummonerHealth(spell);
					foundSummoner = true;
					break;
				}
			}

			if (!foundSummoner)
			{
				// This handler stays until the display is destroyed, so every later matching
				// summoner rebinds the display.
				UnitManager.NewSummonerCallback += onNewSummoner = delegate (Spell summoner)
				{
					if ((localSummoner && summoner.clientID == localTeamID) || (!localSummoner && summoner.clientID != localTeamID))
					{
						HookUpSummonerHealth(summoner);
					}
				};
			}

		}

		private void HookUpSummonerHealth(Spell summoner)
		{
			//Setup number
			spriteNumbers.SetNumber((uint)Mathf.RoundToInt(summoner.Health.CurHealth));
			// The display follows every later health change of this summoner.
			summoner.Health.CurHealthCallback += delegate(int newHealth)
				{
					spriteNumbers.SetNumber((uint)newHealth);
				};
		}
		#endregion
	}
}
