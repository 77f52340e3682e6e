using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

public partial class LorvarelAdsImpl {
  /// <summary>Hides the banner on the network that last showed one, and forgets that network.</summary>
  public void hideBanner() {
    lastBannerNetwork.each(network => bannerFns.get(network).each(fns => fns.hide()));
    lastBannerNetwork = F.none<AdNetwork>();
  }
}
