using UnityEngine;

/// <summary>Added to the Game object once the start-up is done (Game._Initialize_New).</summary>
public class SceneEventListener : MonoBehaviour
{
}
