/*
 * Names two session properties, numbered zero and one.
 */
namespace CymeVan
{
    public enum SessionProperty
    {
        CompiledDay,
        GameType,
    };
}
