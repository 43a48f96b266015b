namespace fortress
{
    /// <summary>
    /// The newer half's name for the older half's TextureConfig; its static instance() is the
    /// same singleton.
    /// </summary>
    public class TextureConfig : global::TextureConfig
    {
    }
}
