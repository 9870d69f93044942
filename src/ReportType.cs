/*
 * The kinds of report, lower-cased on the wire.
 */
public enum ReportType
{
    SysInfo,
    Phase,
    Error,
    Crash,
    State,
}
