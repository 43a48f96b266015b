namespace fortress {
    /// <summary>
    /// The newer half's name for the global General (the knights of the cities and their posts).
    /// </summary>
    public class General : global::General {
    }
}
