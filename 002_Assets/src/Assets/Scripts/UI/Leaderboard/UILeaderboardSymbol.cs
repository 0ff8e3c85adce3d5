/*
 * Exposes three LeaderboardWidget settings as UI symbol properties by forwarding each get and set.
 * With no widget assigned, the setters do nothing and the getters return 0, 0 and true.
 */
using UnityEngine;
using pelvotro.unityui;

public class UILeaderboardSymbol : MonoBehaviour, UISymbolic
{
	[SerializeField]
	protected LeaderboardWidget LeaderboardObject;

	[UISymbolProperty]
	public int ShowNumAbove
	{
		get { return LeaderboardObject != null ? LeaderboardObject.ShowNumAbove : 0; }
		set { if (LeaderboardObject != null) { LeaderboardObject.ShowNumAbove = value; } }
	}

	[UISymbolProperty]
	public int ShowNumBelow
	{
		get { return LeaderboardObject != null ? LeaderboardObject.ShowNumBelow : 0; }
		set { if (LeaderboardObject != null) { LeaderboardObject.ShowNumBelow = value; } }
	}

	[UISymbolProperty]
	public bool AllowScrolling
	{
		get { return LeaderboardObject == null || LeaderboardObject.AllowScrolling; }
		set { if (LeaderboardObject != null) { LeaderboardObject.AllowScrolling = value; } }
	}
}
