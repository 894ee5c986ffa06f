/*
 * Wave format tags: Pcm=1 and Float=3 are the WAVE_FORMAT_PCM and IEEE float codes.
 */
namespace LandaTix.Controls.SoundCapture.MMedia
{
    public enum WaveFormats
    {
        Pcm =1,
        Float =3
    }
}
