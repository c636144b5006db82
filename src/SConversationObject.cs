using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// A story conversation asset, set on a story element at runtime.
    /// </summary>
    public class SConversationObject : ScriptableObject
    {
    }
}
