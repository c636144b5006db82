/*
 * Unity component whose Start and Update callbacks currently perform no work.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartupUI : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
