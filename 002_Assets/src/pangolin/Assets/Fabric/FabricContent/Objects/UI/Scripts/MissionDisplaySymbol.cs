/*
 * Exposes three flags of a linked MissionDisplayWidget as properties marked UISymbolProperty and
 * forwards Init to it with the app profile; with no widget linked, getters return false and
 * setters do nothing.
 */
using UnityEngine;

public class MissionDisplaySymbol : MonoBehaviour
{
    public MissionDisplayWidget MissionObject;

	public void Init()
	{
		if (MissionObject != null)
		{
			// The widget's Init ignores repeat calls, so calling this again has no further effect.
			MissionObject.Init(App.Instance.Profile);
		}
	}

	[pelvotro.unityui.UISymbolProperty]
	public bool AutoInit
	{
		get
		{
			return MissionObject != null ? MissionObject.AutoInit : false;
		}
		set
		{
			if (MissionObject != null) 
			{
				MissionObject.AutoInit = value;
			}
		}
	}

	[pelvotro.unityui.UISymbolProperty]
	public bool ShowEmptyJobs
	{
		get
		{
			return MissionObject != null ? MissionObject.ShowEmptyJobs : false;
		}
		set
		{
			if (MissionObject != null) 
			{
				MissionObject.ShowEmptyJobs = value;
			}
		}
	}

	[pelvotro.unityui.UISymbolProperty]
	public bool ShowStandardJobs
	{
		get
		{
			return MissionObject != null ? MissionObject.ShowStandardJobs : false;
		}
		set
		{
			if (MissionObject != null) 
			{
				MissionObject.ShowStandardJobs = value;
			}
		}
	}
}
