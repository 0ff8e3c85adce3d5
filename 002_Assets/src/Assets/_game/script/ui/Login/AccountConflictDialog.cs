/*
 * Lets the player pick which of several conflicting accounts to keep. Setup stores the callback
 * and rebuilds one card per conflict. Choosing a card opens a confirmation dialog; only its
 * Confirm button passes the chosen conflict on, while Cancel just closes the dialog.
 */
using pelvotro.pangolin.network;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.Login
{
	public class AccountConflictDialog : BaseDialog
	{
		[SerializeField] private RawImage backgroundRawImage;
		[SerializeField] private AccountSelectCard cardPrefab;
		[SerializeField] private RectTransform cardsContainer;

		/// <summary>
		/// Setup assigns this, and only the Confirm button reads it, so Setup must run before any
		/// card can be chosen.
		/// </summary>
		private System.Action<PangolinLoginConflict> confirmSelected;

		public void Setup(PangolinLoginConflict[] conflicts, System.Action<PangolinLoginConflict> handleSelected)
		{
			confirmSelected = handleSelected;

			// Removes cards from an earlier Setup so that repeated calls don't stack them;
			// conflicts must not be null, and an empty array leaves the container empty.
			GameObjectUtils.DestroyChildren(cardsContainer, false);
			for (int i = 0; i < conflicts.Length; i++)
			{
				PangolinLoginConflict conflict = conflicts[i];
				AccountSelectCard card = Instantiate(cardPrefab, cardsContainer);
				card.Setup(conflict, OnHandleConflict);
			}
		}

		private void OnHandleConflict(PangolinLoginConflict conflict)
		{
			// The body text key ends with the lowercased login type, so each login method can have
			// its own wording; the background texture is passed along when one is set.
			BasicDialog.Show(App.Instance.CoroutineRunner,
				new BasicDialog.Parameters(Lang.Tran("accountconflict-confirm-header", "Last chance..."),
					Lang.Tran("accountconflict-confirm-body-" + conflict.loginBy.ToString().ToLower(),
						"Fastlane: Road to Revenge can only be played on one device at a time.\n\nBy choosing that you want to use this account on this device, the other account will be lost."),
					backgroundRawImage ? backgroundRawImage.texture : null,
					true,
					new BasicDialog.Button()
					{
						Text = Lang.Tran("accountconflict-button-confirm", "Confirm"),
						IsClose = true,
						Action = () => { confirmSelected(conflict); }
					},
					new BasicDialog.Button()
					{
						Text = Lang.Tran("accountconflict-button-cancel", "Cancel"),
						IsClose = true
					})
			);
		}

		public void SetBackgroundTexture(Texture2D blurTexture)
		{
			if (backgroundRawImage)
			{
				backgroundRawImage.texture = blurTexture;
				backgroundRawImage.gameObject.SetActive(true);
			}
		}
	}
}
