/*
 * Represents outside audio as a stereo input. Activate queues an aux-in message, IsPlaying always
 * reports true, there are no controls, and Deactivate stops third-party audio through
 * SAAppleMusic.
 */
using SAAppleMusic_Unity;

namespace SAStereoNS
{
    public class SAStereoInputDeviceThirdParty : SAStereoInputBase
    {
        public override string InputNameId()
        {
            return "sastereo-thirdparty";
        }
        public override void Prepare()
        {
            base.Prepare();
        }
        
        public override void Activate()
        {
            base.Activate();
            
            UpdateUIDisplays(new SAStereoDisplayUpdateEventTextMessage()
            {
                textId = "sastereo-aux-in"
            });
        }
        
        public override bool RemoveAfterChange()
        {
            // Returns true, unlike the base and the other inputs shown, which return false.
            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            
            SAAppleMusic.StopThirdPartyAudio();
        }

        public override bool IsPlaying()
        {
            return true;
        }

        public override bool SupportsControls() { return false; }
    }
}
