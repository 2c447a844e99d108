/*
 * Enumerations for a JSON container's kind and for compact or indented text output.
 */
namespace SimpleJSON
{
    public enum JSONContainerType
    {
        Array,
        Object
    }

    public enum JSONTextMode
    {
        Compact,
        Indent
    }
}
