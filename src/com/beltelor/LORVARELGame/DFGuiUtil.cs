/*
 * Enables or disables GUI managers in bulk.
 */
using System.Collections.Generic;
using System.Linq;

namespace com.beltelor.LORVARELGame {
  public static class DFGuiUtil {
    /// <summary>
    /// Each read copies the currently active managers into a new list.
    /// </summary>
    public static List<dfGUIManager> managers { get { return dfGUIManager.ActiveManagers.ToList(); } }

    public static void setEnabled(IList<dfGUIManager> managers, bool enabled) {
      for (var i = 0; i < managers.Count; i++) managers[i].enabled = enabled;
    }

    public static void enable(IList<dfGUIManager> managers) { setEnabled(managers, true); }
    public static void disable(IList<dfGUIManager> managers) { setEnabled(managers, false); }
    /// <summary>
    /// Returns the list it disabled so the caller can re-enable exactly those managers later.
    /// </summary>
    public static List<dfGUIManager> disable() {
      var managers = DFGuiUtil.managers;
      setEnabled(managers, false);
      return managers;
    }
  }
}
