namespace fortress
{
    /// <summary>
    /// The loaded language strings. free drops them, so the next use loads them again (CheckGds
    /// frees them before it reloads the tables).
    /// </summary>
    public class Strings
    {
        private static Strings singleton;

        public static void free()
        {
            singleton = null;
        }
    }
}
