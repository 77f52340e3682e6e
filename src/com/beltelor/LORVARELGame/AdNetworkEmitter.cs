/*
 * Turns config into a carousel of ad networks with per-network counts and a start rule. apply
 * reads start-index and the networks list, maps each configured name to an AdNetwork through
 * AdNetworkNames, and picks a random or fixed starting position; the base CarouselEmitter holds
 * the counts, and the start rule asks it for an enumerator. The *Enabled properties let provider
 * setup ask whether a network appears in the list at all.
 */
namespace com.beltelor.LORVARELGame {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using com.beltelor.LORVARELGame.AdNetworks;
    using com.beltelor.LORVARELLib.Collection;
    using com.beltelor.LORVARELLib.Configuration;
    using com.beltelor.LORVARELLib.Extensions;
    using com.beltelor.LORVARELLib.Functional;

    /* An emitter for AdNetworks in the order they are showed.
     * Random network order can have the same network shown several times in a row, which we
     * need to prevent. We have separate networks for video interstitials and normal interstitials
     * though, so we need a general class. */
    public class AdNetworkEmitter : CarouselEmitter<AdNetwork> {
        /// <summary>
        /// Strategy for where iteration over the carousel begins; it receives the emitter and
        /// returns the enumerator to use.
        /// </summary>
        public interface StartIndex {
            IEnumerator<AdNetwork> GetEnumerator(CarouselEmitter<AdNetwork> ce);
        }

        public class StaticStartIndex : StartIndex {
            public readonly int index;

            public StaticStartIndex(int index) { this.index = index; }

            public IEnumerator<AdNetwork> GetEnumerator(CarouselEmitter<AdNetwork> ce) 
                => ce.GetEnumerator(index);

            public override string ToString() { return $"StaticStartIndex({index})"; }
        }
        
        public class RandomStartIndex : StartIndex {
            public IEnumerator<AdNetwork> GetEnumerator(CarouselEmitter<AdNetwork> ce) 
                => ce.GetRandomSkipEnumerator();
        }

        public readonly StartIndex startIndex;

        public AdNetworkEmitter(StartIndex startIndex, IEnumerable<Tpl<AdNetwork, int>> counts) : base(counts) {
            this.startIndex = startIndex;
        }

        /// <summary>
        /// Example: start-index 2 gives StaticStartIndex(2), which calls ce.GetEnumerator(2); any
        /// negative value, such as -1, gives RandomStartIndex and GetRandomSkipEnumerator instead.
        /// </summary>
        public static AdNetworkEmitter apply(IConfig config) {
            var staticStartIndex = config.getInt("start-index"); 
            var counts = config.getSubConfigList("networks")
                .Select(c => F.t(AdNetworkNames.map[c.getString("name")], c.getInt("count")));
            StartIndex si = 
                staticStartIndex < 0 ? (StartIndex) new RandomStartIndex() : 
                new StaticStartIndex(staticStartIndex);
            return new AdNetworkEmitter(si, counts);
        }

        public override string ToString() 
            => $"AdNetworkEmmiter[{startIndex}, counts: {itemsWithCounts.asString(true, false)}]";

        public bool admobEnabled => networkEnabled(AdNetwork.AdMob);
        public bool adbuddizEnabled => networkEnabled(AdNetwork.AdBuddiz);
        public bool chartboostEnabled => networkEnabled(AdNetwork.Chartboost);
        public bool revmobEnabled => networkEnabled(AdNetwork.RevMob);
        public bool applifierEnabled => networkEnabled(AdNetwork.Applifier);
        public bool vungleEnabled => networkEnabled(AdNetwork.Vungle);
        public bool adcolonyEnabled => networkEnabled(AdNetwork.AdColony);
        public bool iAdEnabled => networkEnabled(AdNetwork.iAd);
        public bool inMobiEnabled => networkEnabled(AdNetwork.InMobi);
        public bool appLovinEnabled => networkEnabled(AdNetwork.AppLovin);

        /// <summary>
        /// True when the network has any entry in itemsWithCounts; the count is not checked, so an
        /// entry with count 0 still reports enabled.
        /// </summary>
        bool networkEnabled(AdNetwork network) => 
            itemsWithCounts.Any(a => a._1 == network);
    }
}
