// Stand-in for the Google Play billing plug-in (IAP, IAPProduct, GoogleIABManager,
// GooglePurchase): billing is supported and products are listed, but nothing is ever paid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IAPProduct {
  public string productId, title, price, description;
}

public class GooglePurchase {
  public enum GooglePurchaseState { Purchased, Canceled, Refunded }
  public string productId;
  public GooglePurchaseState purchaseState;
}

public static class GoogleIABManager {
  public static event Action billingSupportedEvent;
  internal static void billingSupported() => billingSupportedEvent?.Invoke();
}

public static class IAP {
  /// <summary>Test only: when set, the next purchase succeeds (and then this is cleared).</summary>
  public static bool TestOnly_nextPurchaseSucceeds;

  /// <summary>Test only: what the account owns; empty unless a test adds to it or a purchase succeeds.</summary>
  public static readonly List<GooglePurchase> TestOnly_owned = new List<GooglePurchase>();

  public static List<GooglePurchase> androidPurchasedItems => TestOnly_owned.ToList();

  /// <summary>No key is checked: billing is reported supported.</summary>
  public static void init(string androidPublicKey) {
    Debug.Log("Billing: init, billing supported");
    GoogleIABManager.billingSupported();
  }

  public static void requestProductData(
    string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completion
  ) {
    Debug.Log($"Billing: product data for {string.Join(", ", androidSkus)}");
    completion(androidSkus.Select(product).ToList());
  }

  public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completion) {
    Debug.Log($"Billing: purchase {productId}");
    if (!TestOnly_nextPurchaseSucceeds) {
      Debug.Log("Billing: not paid");
      completion(false, $"Purchase of {productId} was not paid");
      return;
    }
    TestOnly_nextPurchaseSucceeds = false;
    TestOnly_owned.Add(new GooglePurchase { productId = productId, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
    Debug.Log("Billing: paid");
    completion(true, null);
  }

  /// <summary>A product described from its id alone, e.g. "x.inapp.car_4": "car_4".</summary>
  static IAPProduct product(string id) {
    var name = id.Split('.').Last();
    return new IAPProduct {
      productId = id, title = name, price = $"price of {name}", description = $"The product {id}"
    };
  }
}
