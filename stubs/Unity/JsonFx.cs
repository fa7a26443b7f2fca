// Stand-in for the JsonFx JSON library's reader and writer types (JsonFx.Json); the game only names them.
namespace JsonFx.Json
{
    public class JsonReader
    {
    }

    public class JsonWriter
    {
    }
}
