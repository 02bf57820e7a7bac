using UnityEngine;

// This only copies the orthographic size
// We need it to be able to replace the camera at any time
// Without changing the size for the gun
[RequireComponent(typeof(Camera))]
public class CameraSizeCopier : MonoBehaviour
{
    [SerializeField] Camera _cameraToCopy = null;
    new Camera camera;
    private void Awake()
    {
        camera = GetComponent<Camera>();
    }

    private void Update()
    {
        // Checked every frame, so a size change on the source camera is picked up. _cameraToCopy
        // must be assigned.
        if (camera.orthographicSize != _cameraToCopy.orthographicSize)
        {
            camera.orthographicSize = _cameraToCopy.orthographicSize;
        }
    }
}
