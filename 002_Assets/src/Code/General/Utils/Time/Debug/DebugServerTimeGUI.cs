/*
 * Debug overlay that shows which ServerTime implementation is active and its current time. Show
 * creates a persistent GameObject carrying this component when none exists, and Hide destroys it.
 * GetInstance caches a FindObjectOfType lookup, and Unity's destroyed-object null check forces
 * that lookup to run again after Hide.
 */
using UnityEngine;

namespace pelvotro.pangolin.time
{
	public class DebugServerTimeGUI : MonoBehaviour
	{
	    private static DebugServerTimeGUI instance;

	    private static DebugServerTimeGUI GetInstance()
	    {
	        if(!instance)
	        {
	            instance = FindObjectOfType<DebugServerTimeGUI>();
	        }
	        return instance;
	    }

        public static void Show()
	    {
	        DebugServerTimeGUI gui = GetInstance();
            if(!gui)
	        {
                GameObject obj = new GameObject("Debug Server Time GUI", typeof(DebugServerTimeGUI));
	            gui = obj.GetComponent<DebugServerTimeGUI>();
	            DontDestroyOnLoad(gui.gameObject);
	        }
	    }

        public static void Hide()
        {
            DebugServerTimeGUI gui = GetInstance();
            if(gui)
            {
                Destroy(gui.gameObject);
            }
        }

        private void OnGUI()
        {
            // A box over the right half of the screen, from 5/8 to 6/8 of the height. With integer
            // division, a screen 1920 high gives 1200 to 1440.
            GUILayout.BeginArea(Rect.MinMaxRect(Screen.width/2, Screen.height*5/8, Screen.width, Screen.height*6/8), GUIContent.none, "box");
            GUILayout.Label($"{ServerTime.Instance.GetType().Name}: {ServerTime.Instance.GetCurrentTime()}");
            GUILayout.EndArea();
        }
	}
}
