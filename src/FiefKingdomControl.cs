/*
 * Swaps the texture on a shared material by kingdom index and puts that material on every listed
 * skinned mesh renderer.
 */
using System.Collections.Generic;
using UnityEngine;
public class FiefKingdomControl : MonoBehaviour {
    public Material material;
    public List<Texture> textureList;
    public List<SkinnedMeshRenderer> meshRendererList;
	// Use this for initialization
	void Start () {
		
	}
    public void SetKingdom(int index) {
        // The kingdom index is one-based: 1 selects textureList[0]. An index of 0, or one past the
        // count, changes nothing.
        if (index < 1 || index > textureList.Count)
        {
            return;
        }
        material.mainTexture = textureList[index - 1];
        for (int i = 0; i < meshRendererList.Count; i++)
        {
            meshRendererList[i].material = material;
        }
    }

    // As a map prop's kingdom controller (TiledPool): the kingdom, the fire effect and the damaged look.
    public GameObject damage;
    private GameObject m_kFire;

    public void OnKingdomUILoad(int index) {
        SetKingdom(index);
    }

    public void FireBuilding(bool bFire, string strFireRes) {
        if (m_kFire != null)
        {
            Destroy(m_kFire);
            m_kFire = null;
        }
        if (bFire && !string.IsNullOrEmpty(strFireRes))
        {
            m_kFire = ResourceMgr.SyncLoadResource(strFireRes, true, true);
        }
        if (m_kFire != null)
        {
            m_kFire.transform.parent = transform;
            m_kFire.transform.localPosition = Vector3.zero;
        }
    }

    public void SetDamage(bool isDamage) {
        if (damage != null)
        {
            damage.SetActive(isDamage);
        }
    }

}
