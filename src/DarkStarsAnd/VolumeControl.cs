namespace DarkStarsAnd
{
    // The sound setting; with the sound off music and effects play at volume 0.
    static class VolumeControl
    {
        /// <summary>
        /// Sound starts on. When on, music plays at 0.7 and effects play at full volume.
        /// </summary>
        private static bool soundOn = true;

        public static bool SoundOn
        {
            get { return soundOn; }
            set { soundOn = value; }
        }

        public static float MusicVolume
        {
            get { return soundOn ? 0.7f : 0f; }
        }

        public static float EffectVolume
        {
            get { return soundOn ? 1f : 0f; }
        }
    }
}
