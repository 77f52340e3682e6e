/*
 * Describes purchasable products and turns store query results into display records. ProductDef
 * holds the store ids, the in-game value and the cost in cents. requestProductData sends the iOS
 * and Android ids of a ProductDef array to IAP. In its callback it pairs each returned product
 * with the definition at the same index, then passes the FetchedProduct array to the handler.
 */
using System;
using com.beltelor.LORVARELLib.Extensions;

namespace Store {
  public static class Data {
    public class ProductDef {
      public readonly string iOsId;
      public readonly string androidId;

      /// <summary>
      /// Lookups by id use the Android id on any platform.
      /// </summary>
      public string id => androidId;

      /** Money to put into account after user purchases this product **/
      public readonly int value;
      /** Cost for this product in cents **/
      public readonly int cost;

      public ProductDef(
        string iOsId, string androidId, int value, int cost
      ) {
        this.iOsId = iOsId;
        this.androidId = androidId;
        this.value = value;
        this.cost = cost;
      }

      /// <summary>
      /// Uses one id for both stores.
      /// </summary>
      public ProductDef(string id, int value, int cost) : this(id, id, value, cost) {}
    }

    public class FetchedProduct {
      public readonly string title, id, price, description;
      /** Money to put into account after user purchases this product **/
      public readonly int value;
      /** Cost for this product in cents **/
      public readonly int cost;

      public FetchedProduct(IAPProduct iap, int value, int cost) {
        title = iap.title;
        id = iap.productId;
        price = iap.price;
        description = iap.description;
        this.value = value;
        this.cost = cost;
      }

      public FetchedProduct(
        string title, string id, string price, string description, int value, int cost
      ) {
        this.title = title;
        this.id = id;
        this.price = price;
        this.description = description;
        this.value = value;
        this.cost = cost;
      }

      public override string ToString() {
        // Cost is printed in dollars, so a cost of 99 shows as c:$0.99.
        return $"IAP[{id}|title:{title}|p:{price}|c:${cost/100.0}|v:{value}|{description}]";
      }
    }

    /// <summary>
    /// A single car product with the same id on both stores, a value of 4 and a cost of 99 cents.
    /// </summary>
    public static readonly ProductDef[] CARS = {
      new ProductDef(
        "com.beltelor.dragcoastracing.inapp.car_4", 4, 99
      )
    };
  }

  public static class DataExtensions {
    public static void requestProductData(
      this Data.ProductDef[] productsDef, Action<Data.FetchedProduct[]> handler
    ) {
      IAP.requestProductData(
        productsDef.map(p => p.iOsId), productsDef.map(p => p.androidId),
        list => {
          // The result length follows the returned list, and entry i is matched by
          // productsDef[i].id. Results therefore keep the definition order rather than the order
          // the store returns.
          var fetchedProducts = new Data.FetchedProduct[list.Count];
          for (var i = 0; i < list.Count; i++) {
            var productId = productsDef[i].id;
            var product = list.Find(p => p.productId == productId);
            fetchedProducts[i] = new Data.FetchedProduct(product, productsDef[i].value, productsDef[i].cost);
          }
          handler(fetchedProducts);
        }
      );
    }
  }
}
