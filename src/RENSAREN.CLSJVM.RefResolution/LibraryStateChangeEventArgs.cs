using System;

namespace RENSAREN.CLSJVM.RefResolution;

/// <summary>
/// Provides data for the <see cref="RENSAREN.CLSJVM.RefResolution.CodeAssetsLibrary.LibraryStateChanged"/>
/// event, raised before and after each change.
/// </summary>
public class LibraryStateChangeEventArgs(
    LibraryStateChangeEventType eventType,
    StateChangePhase phase,
    string message,
    LibrarySession session) : EventArgs
{
    /// <summary>
    /// Gets the message associated with the state change event. E.g. the change being
    /// made to the state of the library.
    /// </summary>
    public string Message { get; } = message;


    /// <summary>
    /// Gets the phase of the state change (e.g. changing/changed).
    /// </summary>
    public StateChangePhase Phase { get; } = phase;


    /// <summary>
    /// Gets the type of event that resulted in the state change.
    /// </summary>
    public LibraryStateChangeEventType EventType { get; } = eventType;


    /// <summary>
    /// Gets the state change's associated <see cref="RENSAREN.CLSJVM.RefResolution.LibrarySession"/>.
    /// </summary>
    public LibrarySession Session { get; } = session;
}
