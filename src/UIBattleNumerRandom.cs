/*
 * Holds an animation curve, a random position and timing values, and has no methods.
 */
using UnityEngine;

public class UIBattleNumerRandom : MonoBehaviour 
{
	public AnimationCurve m_kCurve;

	Vector3 rand_pos;

	float enable_time;

	float ani_time = 1.5f;
}
