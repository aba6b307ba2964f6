// Stand-in for the ad network's banner view. There is no ad service on these machines, so a request
// only becomes visible as a line on the console; GameStateManager still draws the game's own ad strip.
using System;

namespace AdNetwork
{
    class BannerAd
    {
        public void LoadAd()
        {
            Console.WriteLine("BannerAd: ad requested (no ad network here)");
        }
    }
}
