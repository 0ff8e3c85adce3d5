/*
 * Home-scene component with a Setup entry point taking a PlayerBuffTemplate.
 */
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

public class PermanentBoost : MonoBehaviour
{
    public void Setup(PlayerBuffTemplate template)
    {

    }
}
