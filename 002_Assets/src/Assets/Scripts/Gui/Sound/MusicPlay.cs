/*
 * Starts the serialized music event through App.Instance.Sound once, on Start.
 */
using UnityEngine;

public class MusicPlay : MonoBehaviour
{
    [SerializeField] private string MusicEvent;
    
    private void Start()
    {
        App.Instance.Sound.PlayMusic(MusicEvent);
    }
}
