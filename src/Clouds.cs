/*
 * Holds an inspector-assigned array of cloud sprite renderers; its Start and Update do nothing.
 */
using UnityEngine;

namespace Drarelin
{
public class Clouds : MonoBehaviour
{
    #region Parameters
    #endregion Parameters

    #region Variables
    public SpriteRenderer[] clouds;
    #endregion Variables

    #region Functions
    private void Start()
    {
    }

    private void Update()
    {
    }
    #endregion Functions
}
}
