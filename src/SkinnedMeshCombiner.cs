/*
 * Merges several skinned meshes into one SkinnedMeshRenderer on a new GameObject, drawn with one
 * material. Each source's bones are appended to one shared list, and its bone weights are shifted
 * by the bones already added so they still point at the same bones. Sources are baked into world
 * space and their renderers disabled. The caller supplies the culling bounds.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SkinnedMeshCombiner
{
	/// <summary>
	/// Only renderers whose sharedMaterial is mat are merged and disabled; the others are left
	/// untouched. Empty input returns a GameObject with no renderer.
	/// </summary>
	public static GameObject Combine(SkinnedMeshRenderer[] skinnedMeshRenderers, Bounds localBounds, Material mat)
	{
		GameObject combinedMesh = new GameObject("CombinedSkinnedMesh");
		if (skinnedMeshRenderers.Length == 0)
		{
			return combinedMesh;
		}

		List<BoneWeight> boneWeights = new List<BoneWeight>();
		List<Transform> transforms = new List<Transform>();
		List<CombineInstance> combines = new List<CombineInstance>();
		// Counts the bones already appended; e.g. after a first mesh with 20 bones, bone index 3
		// of the second mesh becomes 23.
		int boneOffset = 0;
		// 合并
		for (int i = 0; i < skinnedMeshRenderers.Length; ++i)
		{
			SkinnedMeshRenderer smr = skinnedMeshRenderers[i];
			if(smr.sharedMaterial != mat)
				continue;
			// 权重
			BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;
			Transform[] meshBones = smr.bones;
			for (int j = 0; j < meshBoneweight.Length; ++j)
			{
				BoneWeight boneWeight = meshBoneweight[j];
				boneWeight.boneIndex0 += boneOffset;
				boneWeight.boneIndex1 += boneOffset;
				boneWeight.boneIndex2 += boneOffset;
				boneWeight.boneIndex3 += boneOffset;
				// Weights are appended in the same renderer order as the CombineInstances, which
				// matches the vertex order CombineMeshes builds.
				boneWeights.Add(boneWeight);
			}
			// 骨骼
			boneOffset += meshBones.Length;
			for (int j = 0; j < meshBones.Length; ++j)
			{
				transforms.Add(meshBones[j]);
			}
			// mesh
			CombineInstance combine = new CombineInstance();
			combine.mesh = smr.sharedMesh;
			// Baking localToWorldMatrix puts every vertex in world space.
			combine.transform = smr.transform.localToWorldMatrix;
			combines.Add(combine);
			smr.enabled = false;
		}
		// 重新绑定bindposes
		List<Matrix4x4> bindposes = new List<Matrix4x4>();
		for (int i=0; i<transforms.Count; ++i)
		{
			Transform tran = transforms[i];
			// The new GameObject has not been moved, so its matrix is identity here and each
			// bindpose equals the bone's world-to-local matrix.
			bindposes.Add(tran.worldToLocalMatrix * combinedMesh.transform.worldToLocalMatrix);
		}
		// 渲染
		SkinnedMeshRenderer newSMR = combinedMesh.AddComponent<SkinnedMeshRenderer>();
		// With offscreen updates off, the renderer culls with the fixed localBounds set next.
		newSMR.updateWhenOffscreen = false;
		newSMR.localBounds = localBounds; // 合并后的Bounds需要自己指定
		Mesh mesh = new Mesh();
		// Merges everything into one submesh and applies each CombineInstance's matrix.
		mesh.CombineMeshes(combines.ToArray(), true, true);
        newSMR.sharedMesh = mesh;
        newSMR.sharedMaterial = mat;
		newSMR.bones = transforms.ToArray();
		// Weights and bindposes are set only once the combined mesh exists, because they index its
		// vertex and bone lists.
		newSMR.sharedMesh.boneWeights = boneWeights.ToArray();
		newSMR.sharedMesh.bindposes = bindposes.ToArray();
		newSMR.sharedMesh.RecalculateBounds(); // 重算下boundingbox
		
		return combinedMesh;
	}
	
	public static GameObject Combine(List<SkinnedMeshRenderer> skinnedMeshRenderers, Bounds localBounds)
	{
		GameObject combinedMesh = new GameObject("CombinedSkinnedMesh");
		if (skinnedMeshRenderers.Count == 0)
		{
			return combinedMesh;
		}
		
		List<BoneWeight> boneWeights = new List<BoneWeight>();
		List<Transform> transforms = new List<Transform>();
		List<CombineInstance> combines = new List<CombineInstance>();
		// Every renderer is merged and drawn with the first renderer's material, whatever its own
		// material is.
		Material sharedMat = skinnedMeshRenderers[0].sharedMaterial;

		int boneOffset = 0;
		// 合并
		for (int i = 0; i < skinnedMeshRenderers.Count; ++i)
		{
			SkinnedMeshRenderer smr = skinnedMeshRenderers[i];		
			// 权重
			BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;
			Transform[] meshBones = smr.bones;
			for (int j = 0; j < meshBoneweight.Length; ++j)
			{
				BoneWeight boneWeight = meshBoneweight[j];
				boneWeight.boneIndex0 += boneOffset;
				boneWeight.boneIndex1 += boneOffset;
				boneWeight.boneIndex2 += boneOffset;
				boneWeight.boneIndex3 += boneOffset;
				boneWeights.Add(boneWeight);
			}
			// 骨骼
			boneOffset += meshBones.Length;
			for (int j = 0; j < meshBones.Length; ++j)
			{
				transforms.Add(meshBones[j]);
			}
			// mesh
			CombineInstance combine = new CombineInstance();
			combine.mesh = smr.sharedMesh;
			combine.transform = smr.transform.localToWorldMatrix;
			combines.Add(combine);
			smr.enabled = false;
		}
		// 重新绑定bindposes
		List<Matrix4x4> bindposes = new List<Matrix4x4>();
		for (int i=0; i<transforms.Count; ++i)
		{
			Transform tran = transforms[i];
			bindposes.Add(tran.worldToLocalMatrix * combinedMesh.transform.worldToLocalMatrix);
		}
		// 渲染
		SkinnedMeshRenderer newSMR = combinedMesh.AddComponent<SkinnedMeshRenderer>();
		newSMR.updateWhenOffscreen = false;
		newSMR.localBounds = localBounds; // 合并后的Bounds需要自己指定
		Mesh mesh = new Mesh();
		mesh.CombineMeshes(combines.ToArray(), true, true);
		newSMR.sharedMesh = mesh;
		newSMR.sharedMaterial = sharedMat;
		newSMR.bones = transforms.ToArray();
		newSMR.sharedMesh.boneWeights = boneWeights.ToArray();
		newSMR.sharedMesh.bindposes = bindposes.ToArray();
		newSMR.sharedMesh.RecalculateBounds(); // 重算下boundingbox
		
		return combinedMesh;
	}
}
