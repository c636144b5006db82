/*
 * Holds a serializable camera viewpoint: a position, a look-at target and projection settings. The
 * viewpoint can be captured from a Unity camera, applied to one, cloned, or copied from another
 * viewpoint.
 */
#pragma warning disable 169
#pragma warning disable 649
#pragma warning disable 108
#pragma warning disable 114

using UnityEngine;

namespace Drarelin
{
[System.Serializable]
public class CameraPOV
{
    public CameraPOV()
    {
    }

    public Vector3 position = Vector3.zero;
    public Vector3 target = Vector3.zero;
    public float fieldOfView;
    public bool orthographic;
    public float orthographicSize = 10;




    /// <summary>
    /// Captures position and projection only. target and the camera's rotation are not read, so
    /// target keeps its previous value. A null camera is returned unchanged.
    /// </summary>
    public Camera FromCamera(Camera cam)
    {
        if (cam == null)
        {
            return cam;
        }

        position = cam.transform.position;
        fieldOfView = cam.fieldOfView;
        orthographic = cam.orthographic;
        orthographicSize = cam.orthographicSize;
        return cam;
    }


    public Camera ToCamera(Camera cam)
    {
        if (cam == null)
        {
            return cam;
        }
        cam.transform.position = position;
        // Rotation is rebuilt from target with world up. Example: position (0,10,-10) and target
        // zero give a view facing +z, pitched 45 degrees down.
        cam.transform.rotation = Quaternion.LookRotation(target - position, Vector3.up);
        cam.orthographic = orthographic;
        cam.orthographicSize = orthographicSize;
        cam.fieldOfView = fieldOfView;
        return cam;
    }

    public CameraPOV Clone()
    {
        return new CameraPOV()
        {
            target = this.target,
            position = this.position,
            fieldOfView = this.fieldOfView,
            orthographic = this.orthographic,
            orthographicSize = this.orthographicSize
        };
    }

    /// <summary>
    /// Overwrites every field and returns this, so calls can be chained.
    /// </summary>
    public CameraPOV CopyFrom(CameraPOV cameraPOV)
    {
        this.target = cameraPOV.target;
        this.position = cameraPOV.position;
        this.fieldOfView = cameraPOV.fieldOfView;
        this.orthographic = cameraPOV.orthographic;
        this.orthographicSize = cameraPOV.orthographicSize;
        return this;
    }
}
}
