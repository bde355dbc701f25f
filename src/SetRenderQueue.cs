/*
 * Gives the renderers under this object their own copies of their materials and sets all of them
 * to one render queue: the base queue plus mRendererQueue. Start and ResetData both rebuild the
 * copies and then apply the queue. SetRenderQueueImpl on its own only reapplies the queue to
 * copies already collected.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetRenderQueue : RenderQueueSetter
{
	public int mRendererQueue; // 使用共享材质时,通过此值控制就可以
	private List<Material> mMtls = new List<Material>();

	// Use this for initialization
	void Start ()
	{
		_CollectMaterials();
		SetRenderQueueImpl();
	}

	void OnDestroy()
	{
		mMtls.Clear();
	}

	void _CollectMaterials()
	{
		mMtls.Clear();
		Renderer[] rends = this.GetComponentsInChildren<Renderer>(true);

		if( rends != null && rends.Length > 0 )
		{
			for (int i = 0, icnt = rends.Length; i < icnt; ++i)
			{
				Renderer rend = rends[i];
				if (rend == null || rend.sharedMaterials == null || rend.sharedMaterials.Length <= 0)
					continue;

				Material[] tmpMtls = rend.sharedMaterials;
				List<Material> matList = new List<Material>();
				for (int j = 0, jcnt = tmpMtls.Length; j < jcnt; ++j)
				{
					// Null slots are dropped, so a renderer's material array can come out shorter
					// than before.
					if (tmpMtls[j] != null)
						matList.Add(new Material(tmpMtls[j]));
				}
				// Assigning clones means the queue change below never touches the shared material
				// assets or other objects that use them.
				rend.materials = matList.ToArray();
				mMtls.AddRange(rend.materials);
			}
		}
	}

	// For reset Param
	public override void ResetData()
	{
		_CollectMaterials();
		SetRenderQueueImpl();
	}

	public override void SetRenderQueueImpl()
	{
		for ( int j = 0, jcnt = mMtls.Count; j < jcnt; ++j )
		{
			// For example, a base queue of 3000 and an mRendererQueue of 5 put every copy at 3005.
			mMtls[j].renderQueue = mBaseRenderQueue + mRendererQueue;
		}
	}
}
