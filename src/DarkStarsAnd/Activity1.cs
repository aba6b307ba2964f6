using AdNetwork;

namespace DarkStarsAnd
{
    // The game's activity: on the phone Android creates it; it creates Game1 with itself and runs it.
    class Activity1
    {
        private BannerAd bannerAd;

        public void OnCreate()
        {
            Game1 game = new Game1(this);
            game.Run();
        }

        public void CreateBannerAd()
        {
            bannerAd = new BannerAd();
            bannerAd.LoadAd();
        }
    }
}
