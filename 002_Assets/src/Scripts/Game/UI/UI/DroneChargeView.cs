using UnityEngine;

public class DroneChargeView : MonoBehaviour
{
    void Start ()
    {
		
    }
	
    // Update is called once per frame
    void Update ()
    {
		
    }
}
