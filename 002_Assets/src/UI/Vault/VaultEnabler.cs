/*
 * Shows the target only while a profile exists and its vault has a template, and sets up the
 * display in Normal mode whenever it is shown. The check reruns on enable and on each vault change
 * or reset event.
 */
using pelvotro.pangolin.events;
using UnityEngine;

namespace UI.Vault
{
	public class VaultEnabler : MonoBehaviour
	{
		[SerializeField] private GameObject target;
		[SerializeField] private VaultDisplay display;

		private void Start()
		{
			App.Instance.Bus.AddListener<VaultChange>(HandleVaultChange, gameObject);
			App.Instance.Bus.AddListener<VaultResetEvent>(HandleVaultReset, gameObject);
		}

		private void OnEnable()
		{
			UpdateTargetState();
		}

		private void HandleVaultReset(VaultResetEvent obj)
		{
			UpdateTargetState();
		}

		private void HandleVaultChange(VaultChange change)
		{
			UpdateTargetState();
		}

		private void UpdateTargetState()
		{
			if (target)
			{
				PlayerProfile profile = App.Instance.Profile;
				bool enabled = profile != null && profile.Vault.GetVaultTemplate() != null;
				target.SetActive(enabled);
				if (enabled)
				{
					display.Setup(profile.Vault, VaultDisplayMode.Normal);
				}
			}
		}
	}
}
