/*
 * The fief scene's camera control, handed to Game (SetFiefCameraCtrl) so others can reach it
 * (GetFiefCameraCtrl). Nothing calls a member of its own.
 */
using UnityEngine;

public class FiefCameraControl : MonoBehaviour
{
}
