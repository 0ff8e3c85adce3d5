using UnityEngine;

namespace SAStereoNS {
    /// <summary>
    /// Base class for stereo display update events.
    /// Used to describe what information should be shown to the user regarding the current stereo state
    /// </summary>
    public abstract class SAStereoDisplayUpdateEventBase { }

    /// <summary>
    /// Describes an event that will update the UI to show the current song that is playing within the stereo
    /// </summary>
    public class SAStereoDisplayUpdateEventNowPlaying : SAStereoDisplayUpdateEventBase
    {
        /// <summary>
        /// Null by default, which leaves the station icon empty.
        /// </summary>
        public Sprite sprite;
        /// <summary>
        /// Raw text shown as-is. Defaults to empty so an unset field shows no text instead of null.
        /// </summary>
        public string trackName = string.Empty;
        public string artist = string.Empty;
    }

    /// <summary>
    /// Describes an event that will update the UI to show the current song that is playing within the stereo,
    /// as well as a button that does something when pressed by the player
    /// </summary>
    public class SAStereoDisplayUpdateEventNowPlayingWithButton : SAStereoDisplayUpdateEventBase
    {
        public string trackName = string.Empty;
        public string artist = string.Empty;
        /// <summary>
        /// A localisation key passed to Lang.SetTran, not display text.
        /// </summary>
        public string buttonTextId = string.Empty;
    }

    /// <summary>
    /// Describes an event that will trigger a simple text screen, showing a huge chunk of text in the central space
    /// of the stereo (e.g. 'connect your device, and turn music on!')
    /// </summary>
    public class SAStereoDisplayUpdateEventTextMessage : SAStereoDisplayUpdateEventBase
    {
        /// <summary>
        /// A localisation key passed to Lang.SetTran by SAStereoUI.
        /// </summary>
        public string textId = string.Empty;
    }

    /// <summary>
    /// Describes an event that will trigger a text-and-button screen, showing a huge chunk of text, and a button
    /// that does something when pressed by the player (e.g.  'Go to the music section, select a playlist, then
    /// come back and click here')
    /// </summary>
    public class SAStereoDisplayUpdateEventTextAndButton : SAStereoDisplayUpdateEventBase
    {
        /// <summary>
        /// Both fields are localisation keys. An unset button key passes an empty key.
        /// </summary>
        public string textId = string.Empty;
        public string buttonTextId = string.Empty;
    }
}
