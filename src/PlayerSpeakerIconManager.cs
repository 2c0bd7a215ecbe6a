/*
 * For the owning client, this turns the object every frame to face the horizontal direction of
 * whichever perspective camera is active.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerSpeakerIconManager : NetworkBehaviour
{

    [SerializeField]
    private PlayerPerspectiveController Perspective;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (IsOwner)
        {
            if (Perspective.IsFirstPerson)
            {
                RotateSelf(Perspective.FirstPersonCam);
            } else
            {
                RotateSelf(Perspective.ThirdPersonCam);
            }
        }
    }

    void RotateSelf(GameObject mainCamera)
    {
        Vector3 rotation = mainCamera.transform.forward;
        // Zeroing y drops the camera's pitch, so the icon turns only about the vertical axis.
        rotation.y = 0;
        transform.rotation = Quaternion.LookRotation(rotation);
    }
}
