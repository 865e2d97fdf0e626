/*
 * How a cheat code takes its value: not at all, as a number typed into the grid, or as a text
 * chosen from a list.
 */
namespace DSSaveEditor
{
    public enum CodeType
    {
        None,
        Text,
        List
    }
}
