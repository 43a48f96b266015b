#pragma warning disable 0419
namespace ProtoBuf.Meta
{
    /// <summary>
    /// Indicates the event signature for handling type-formatting, i.e. mapping a .NET type to
    /// the name used to represent it.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="TypeFormatEventArgs"/> instance containing the event data.</param>
    public delegate void TypeFormatEventHandler(object sender, TypeFormatEventArgs args);
}
