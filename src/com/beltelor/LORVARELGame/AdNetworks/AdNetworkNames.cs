/*
 * Two-way table between AdNetwork values and their lower-case config names; AdNetworkEmitter.apply
 * looks up configured names to get networks, and name() goes the other way. Adding a network needs
 * an entry here before config can refer to it.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
    using com.beltelor.LORVARELLib.Collection;

    public static class AdNetworkNames {
        // @formatter:off
        public static readonly BiMap<AdNetwork, string> map = new BiMap<AdNetwork, string> {
            { AdNetwork.AdBuddiz, "adbuddiz" },
            { AdNetwork.AdColony, "adcolony" },
            { AdNetwork.AdMob, "admob" },
            { AdNetwork.Applifier, "applifier" },
            { AdNetwork.AppLovin, "applovin" },
            { AdNetwork.Chartboost, "chartboost" },
            { AdNetwork.iAd, "iad" },
            { AdNetwork.InMobi, "inmobi" },
            { AdNetwork.RevMob, "revmob" },
            { AdNetwork.Vungle, "vungle" }
        };

        public static string name(this AdNetwork network) => map[network];
        // @formatter:on
    }
}
