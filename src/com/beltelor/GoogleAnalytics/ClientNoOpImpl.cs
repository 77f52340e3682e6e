/*
 * Implements Client with every method body empty, so session, event, screen-view and item calls
 * are accepted and discarded; callers can use it in place of a reporting client without changing
 * their calls.
 */
namespace com.beltelor.GoogleAnalytics
{
    using System.Collections.Generic;

    /**
    * GoogleAnalytics for C#
    **/
    public class ClientNoOpImpl : Client {
        public void SessionStart() {}

        public void SessionEnd() {}

        public void Event(
            string category = null, string action = null, string label = null,
            int? value = null,
            IDictionary<IMetric, uint> metricValues = null, IDictionary<IDimension, string> dimensionValues = null
        ) {}

        public void AppView(string screenName) {}

        public void Item(
            string name, float? price = null, int? quantity = null,
            string code = null, string category = null, string currencyCode = null
        ) {}
    }
}
