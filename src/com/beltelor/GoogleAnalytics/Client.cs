/*
 * Declares the analytics calls: session start and end, events whose optional metric and dimension
 * values are keyed by the two marker interfaces, screen views and purchased items.
 */
namespace com.beltelor.GoogleAnalytics {
  using System.Collections.Generic;

  public interface IMetric {}
  public interface IDimension {}

  public interface Client {
    void SessionStart();
    void SessionEnd();
    void Event(
      string category = null, string action = null, string label = null, int? value = null,
      IDictionary<IMetric, uint> metricValues = null, IDictionary<IDimension, string> dimensionValues = null
    );
    void AppView(string screenName);
    void Item(
      string name, float? price = null, int? quantity = null,
      string code = null, string category = null, string currencyCode = null
    );
  }
}
