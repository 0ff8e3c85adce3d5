using System;
using UnityEngine;

namespace pelvotro.unityui
{
    /// <summary>
    /// How the UI fits one screen: the safe region's offsets from the screen edges, the orientations it is
    /// for, and the canvas scaler's width/height match.
    /// </summary>
    [Serializable]
    public class SAUIScreenConfig
    {
        public RectOffset Offset = new RectOffset();
        public ScreenOrientation[] ScreenOrientations = new ScreenOrientation[0];
        public float ScalerMatchWidthOrHeight;
    }
}
