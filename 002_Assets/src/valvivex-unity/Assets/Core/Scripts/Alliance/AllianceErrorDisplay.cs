/*
 * Shows alliance error dialogs through BasicDialog, queued by AppendSequence, each with one OK
 * button that closes it, and checks connectivity before alliance actions.
 */
using UnityEngine;

namespace pelvotro.pangolin.ui.alliance
{
	public static class AllianceErrorDisplay
	{
		public static void ShowErrorDialog( int errorCode, string errorString )
		{
			// A code such as 404 becomes the key alliance-error-404; invariant culture keeps the
			// digits the same in every locale.
			string key = string.Format("alliance-error-{0}", errorCode.ToString(System.Globalization.CultureInfo.InvariantCulture));
			// Codes without their own translation fall back to the generic key, which still gets
			// the code put in place of [ErrorCode].
			if (!Lang.HasTran(key))
			{
				key = "alliance-error-generic";
			}

			BasicDialog.AppendSequence(
				new BasicDialog.Parameters(
					Lang.Tran(key, "ErrorCode", errorCode.ToString(System.Globalization.CultureInfo.InvariantCulture), "An error ocurred ([ErrorCode]), please try again later"), true,
					new BasicDialog.Button[] { new BasicDialog.Button() { Text = Lang.Tran( "button-ok", null ), IsClose = true }, }
				)
			);
		}

		public static void ShowErrorDialog( string errorId )
		{
			BasicDialog.AppendSequence(
				new BasicDialog.Parameters(
					Lang.Tran( errorId, "There was a problem with your action" ), true,
					new BasicDialog.Button[] { new BasicDialog.Button() { Text = Lang.Tran( "button-ok", null ), IsClose = true }, }
				)
			);
		}

		public static bool IsOffline()
		{
			// Either the network manager or the device reporting no reachability counts as
			// offline; the dialog is shown here, so callers only need to stop when this returns
			// true.
			if( App.Instance.Network.State == NetworkManager.NetworkState.Disconnected
				|| Application.internetReachability == NetworkReachability.NotReachable )
			{
				ShowErrorDialog( "alliance-offline-message" );
				return true;
			}

			return false;
		}
	}
}
