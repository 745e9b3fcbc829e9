/*
 * Plays a sound stream only when the AUDIO user setting is on; otherwise it does nothing.
 */
using AssistantSecurityValmeTec.Properties;
using System.IO;
using System.Media;

namespace AssistantSecurityValmeTec
{
    class ConfigSysTools
    {
        public static void PlayAudio(Stream stream)
        {
            // The setting is read on every call, so changing it affects the next sound.
            if(Settings.Default.AUDIO)
            {
                using (SoundPlayer player = new SoundPlayer(stream))
                {
                    player.Play();
                }
            }
        }
    }
}
