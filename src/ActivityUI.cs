using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// Root of an activity's own UI, loaded from its prefab when the activity starts.
    /// </summary>
    public class ActivityUI : MonoBehaviour
    {
    }
}
