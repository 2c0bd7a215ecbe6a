/*
 * Moves this camera between its start position and a face close-up chosen by the avatar's race,
 * and swaps the avatar's animator controller to match. Start caches the start position, the
 * avatar's rotation and the x and z of both close-up markers; other scripts reach this component
 * through the static instance.
 */
using UMA.CharacterSystem;
using Unity.Netcode;
using UnityEngine;

public class MoveCam : MonoBehaviour
{
    [SerializeField] private DynamicCharacterAvatar avatar;
    private Vector3 defaultPos;
    private Quaternion avatarDefaultDir;

    [SerializeField] private Vector3 closeUpPos = new Vector3(101.129f, 1.92f, -0.526f);
    [SerializeField] GameObject mFaceCloseUp;
    [SerializeField] GameObject fFaceCloseUp;

    [SerializeField] RuntimeAnimatorController locomotion;
    [SerializeField] RuntimeAnimatorController tPose;

    private float maleX;
    private float maleZ;
    private float femaleX;
    private float femaleZ;

    public static MoveCam instance;

    void Start()
    {
        if(instance == null) { instance = this; }

        defaultPos = transform.position;

        avatarDefaultDir = avatar.transform.rotation;

        maleX = mFaceCloseUp.transform.position.x;
        maleZ = mFaceCloseUp.transform.position.z;
        femaleX = fFaceCloseUp.transform.position.x;
        femaleZ = fFaceCloseUp.transform.position.z;
    }

    /// <summary>
    /// Any race not named HumanMale uses the female marker. x and z come from Start, while y is
    /// read from the marker on every call. The avatar switches to the T-pose controller and returns
    /// to its Start rotation.
    /// </summary>
    public void CloseUp()
    {
        if(avatar.activeRace.name == "HumanMale")
        {
            transform.position = new Vector3(maleX, mFaceCloseUp.transform.position.y, maleZ);
        }
        else
        {
            transform.position = new Vector3(femaleX, fFaceCloseUp.transform.position.y, femaleZ);
        }
        avatar.GetComponent<Animator>().runtimeAnimatorController = tPose;
        avatar.transform.rotation = avatarDefaultDir;
    }

    /// <summary>
    /// Restores the Start camera position and the locomotion controller; the avatar's rotation
    /// stays as it is.
    /// </summary>
    public void DefaultCam()
    {
        transform.position = defaultPos;
        avatar.GetComponent<Animator>().runtimeAnimatorController = locomotion;
    }
}
