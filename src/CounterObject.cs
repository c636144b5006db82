using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// The island's counter display, an object of the scene.
    /// </summary>
    public class CounterObject : MonoBehaviour
    {
    }
}
