namespace fortress {
    /// <summary>
    /// The newer half's name for the global General (the knights of the cities and their posts).
    /// </summary>
    public class General : global::General {
        /// <summary>
        /// A knight's seed "knightStatus": Active is at home, free to march, take a post or change
        /// gear.
        /// </summary>
        public enum GeneralStatus {
            Active = 1,
        }
    }
}
