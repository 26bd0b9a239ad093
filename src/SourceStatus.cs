/// <summary>
/// Declares a two-state enum with the values Store and InCore.
/// </summary>
public enum SourceStatus
{
    Store,
    InCore
}
