/*
 * Sorts exceptions into JSON parse, invalid cast or unknown, numbered 0 to 2.
 */
namespace fortress
{
    public enum ExceptionType
    {
        JsonParse,
        InvalidCast,
        UnKnown,
    }
}
