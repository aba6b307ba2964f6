namespace DarkStarsAnd
{
    // The desktop's part of the Android host: it creates the activity and starts it.
    static class Program
    {
        static void Main()
        {
            // Nothing follows OnCreate, so the program ends when it returns.
            new Activity1().OnCreate();
        }
    }
}
