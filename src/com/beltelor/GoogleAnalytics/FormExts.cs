/*
 * Adds optional string fields to a Unity WWWForm under their Google-side names, skipping nulls and
 * rejecting values over a length limit.
 */
namespace com.beltelor.GoogleAnalytics
{
    using UnityEngine;

    /**
    * GoogleAnalytics for C#
    **/
    internal static class FormExts {
        internal static void add(this WWWForm form, string argName, string value, string googleName, int maxLength = 0) {
            if (value == null) return;
            value.checkLength(argName, maxLength);
            form.AddField(googleName, value);
        }

        /// <summary>
        /// A maxLength of 0 means no limit; with 5, a 6-character value throws ArgumentException
        /// naming argName.
        /// </summary>
        internal static void checkLength(this string value, string argName, int maxLength) {
            if (maxLength != 0 && value.Length > maxLength) 
                throw new System.ArgumentException(
                    string.Format("length cannot exceed {0} bytes!", maxLength), argName
                );
        }
    }
}
