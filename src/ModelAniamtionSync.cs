/*
 * Makes this object's Animation follow another Animation by clip name. Only clips that exist in
 * both are followed. Each frame, a clip that is stopped or near either end in the source is jumped
 * to its last frame and stopped here. A clip that is playing in the source is started here from
 * time zero.
 */
using UnityEngine;

public class ModelAniamtionSync : MonoBehaviour
{
	public Animation mAnim;
	Animation mSelfAnim;

	void Start ()
	{
		mSelfAnim = GetComponent<Animation> ();
	}
	
	void Update ()
	{
		if (mSelfAnim == null || mAnim == null)
			return;

		foreach (AnimationState state in mAnim)
		{
			if (mSelfAnim.GetClip (state.name) == null)
				continue;

			if (!mAnim.IsPlaying (state.name))
			{
				if (mSelfAnim.IsPlaying (state.name))
				{
					AnimationState selfState = mSelfAnim [state.name];
					selfState.time = selfState.length;
					// Sample applies the final pose before Stop, so the model does not snap back
					// to its bind pose.
					mSelfAnim.Sample ();
					mSelfAnim.Stop (state.name);
				}
			} else
			{
				// Example: length 1.0, time 0.98, frame 0.033 at speed 1 gives 1.013 > 1.0, so the
				// clip is about to end. A time under 0.033 means it has just wrapped. In both
				// cases the copy stops, and it restarts the next frame. A looping clip's time keeps
				// growing, so the time within the current cycle is compared (a clip of no length
				// has no cycle).
				float time = state.length > 0 ? Mathf.Repeat (state.time, state.length) : state.time;
				if (time + (Time.deltaTime * state.speed) > state.length || time < Time.deltaTime * state.speed)
				{
					if (mSelfAnim.IsPlaying (state.name))
					{
						AnimationState selfState = mSelfAnim [state.name];
						selfState.time = selfState.length;
						mSelfAnim.Sample ();
						mSelfAnim.Stop (state.name);
					}
				} else
				{
					if (!mSelfAnim.IsPlaying (state.name))
					{
						mSelfAnim.Play (state.name);
						AnimationState selfState = mSelfAnim [state.name];
						selfState.time = 0;
						mSelfAnim.Sample ();
					}
				}
			}
		}
	}
}
