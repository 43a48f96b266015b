// Stand-in for the JsonFx JSON library under its second namespace, Obsanex.JsonFx: the game's files
// only import the namespace, so one reader type derived from JsonFx.Json's (JsonFx.cs) holds it.
namespace Obsanex.JsonFx {
    public class JsonReader : global::JsonFx.Json.JsonReader { }
}
