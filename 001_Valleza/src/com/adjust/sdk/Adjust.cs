/*
 * Declares log-level and environment enums with explicit integer values.
 */
using UnityEngine;

namespace com.adjust.sdk {
    public enum AdjustLogLevel {
        /// <summary>
        /// No member is 0, so default(AdjustLogLevel) is unnamed.
        /// </summary>
        Verbose = 1,
        Debug = 2,
        Info = 3,
        Warn = 4,
        Error = 5,
        Assert = 6
    }

    public enum AdjustEnvironment {
        Sandbox    = 0,
        Production = 1
    }
}
