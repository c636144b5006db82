/*
 * Declares an enum whose two values, POPUP and CONVERSATION, name kinds of element.
 */
namespace Drarelin
{
    public enum TutoElementType
    {
        POPUP,
        CONVERSATION
    }
}
