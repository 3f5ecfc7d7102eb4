using System;

namespace RENSAREN.CLSJVM.RefResolution;

/// <summary>
/// Provides data for the <see cref="RENSAREN.CLSJVM.RefResolution.CodeAssetsLibrary.CodeLibraryMessage"/> event.
/// </summary>
public class CodeAssetsLibraryMessageEventArgs : EventArgs
{
    /// <summary>
    /// Defaults to an empty message of Verbose type.
    /// </summary>
    public CodeAssetsLibraryMessageEventArgs()
    {
        this.Message = string.Empty;
        this.Type = CodeAssetLibraryMessageType.Verbose; // Default type, can be changed later.
    }


    public CodeAssetsLibraryMessageEventArgs(string message, CodeAssetLibraryMessageType type)
    {
        this.Message = message;
        this.Type = type;
    }

    /// <summary>
    /// Gets the message emitted by the <see cref="RENSAREN.CLSJVM.RefResolution.CodeAssetsLibrary"/>.
    /// </summary>
    public string Message { get; set; }


    /// <summary>
    /// Gets the type of message emitted by the <see cref="RENSAREN.CLSJVM.RefResolution.CodeAssetsLibrary"/>.
    /// </summary>
    public CodeAssetLibraryMessageType Type { get; set; }

    public override string ToString()
    {
        // For example, this gives "[Verbose] text".
        return $"[{this.Type}] {this.Message}";
    }
}
