namespace DarkStarsAnd
{
    // A level's clock: the ms since the level started, counted on from the time offset.
    class MyStopwatch
    {
        private float elapsedMilliseconds;

        public MyStopwatch(int timeOffset)
        {
            elapsedMilliseconds = timeOffset;
        }

        public void UpdateElapsedMilliseconds(float milliseconds)
        {
            elapsedMilliseconds += milliseconds;
        }

        public float GetElapsedMilliseconds()
        {
            return elapsedMilliseconds;
        }
    }
}
