/*
 * Unity component that receives AppLovin callbacks and ignores every event.
 */
namespace Assets.Vendor.LORVARELGame.AdNetworks {
    using UnityEngine;

    internal class AppLovinCallbacks : MonoBehaviour {
        void onAppLovinEventReceived(string evt) {
        }
    }
}
