/*
 * Declares a two-value enum: getData and getLastChangedTimestamp.
 */
namespace Drarelin
{
    public enum WWWAPIData
    {
        getData,
        getLastChangedTimestamp
    }
}
