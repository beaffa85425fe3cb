/*
 * Severity levels for log messages, from most detailed to errors only.
 */
namespace BELLEZA {
    #region LogLevel
    public enum LogLevel {
        Debug,
        Overview,
        Error
    }
    #endregion LogLevel

}
