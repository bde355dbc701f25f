/*
 * Reads route objects under the root named by strRootNode, where each child is named
 * "source|target" and holds node children. One Path is stored per direction, and the reverse one
 * has its nodes flipped. Lookups use a single int key built from both city ids. GetPosByProgress
 * returns the start of the first leg while progress is below 1, and otherwise a point near the end
 * of the last leg.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace CrossServerBattle
{
    public class PathManager : Singleton<PathManager>
    {
        public static Vector3 INVAILED_POINT = new Vector3(0, -1000, 0);
        private const string strRootNode = "xgz_path";

        private PathDict _pPathDict = new PathDict();

        public void BuildNavMesh()
        {
            GameObject pGo = GameObject.Find(strRootNode);
            if(pGo == null)
            {
                return;
            }

            // Rebuilding drops all earlier paths, but only once the root is found; with no root,
            // the old paths stay.
            Clear();

            foreach (Transform item in pGo.transform)
            {
                var strNames = item.name.Split('|');
                // int.Parse throws on a part that is not a number, and a name with no '|' throws
                // on the second index.
                int iSrcCityId = int.Parse(strNames[0]);
                int iTarCityId = int.Parse(strNames[1]);
                _pPathDict.Add(iSrcCityId, iTarCityId, item, true);
                // The same transform feeds both directions; a pair that is already present, such
                // as a second child naming the same two cities, is skipped by PathDict.Add.
                _pPathDict.Add(iTarCityId, iSrcCityId, item, false);
            }
        }

        public Path GetPath(int iSrcCityId, int iTarCityId)
        {
            return _pPathDict.GetValue(iSrcCityId, iTarCityId);
        }

        public Vector3 GetPosByProgress(float fProgress, List<int> arCity)
        {
            if(arCity == null || arCity.Count < 2)
            {
                return INVAILED_POINT;
            }

            var pPath = GetPath(arCity[0], arCity[1]);
            if(pPath == null)
            {
                return INVAILED_POINT;
            }

            if(fProgress < 1.0f)
            {
                return pPath.GetNode(0);
            }

            pPath = GetPath(arCity[arCity.Count - 2], arCity[arCity.Count - 1]);
            if(pPath == null || pPath.Nodes.Count < 2)
            {
                return INVAILED_POINT;
            }

            Vector3 leaderPos = pPath.GetNode(pPath.Nodes.Count - 1);
            float length = Vector3.Distance(pPath.Nodes[pPath.Nodes.Count - 1], pPath.Nodes[pPath.Nodes.Count - 2]);
            Vector3 dir = (pPath.Nodes[pPath.Nodes.Count - 1] - pPath.Nodes[pPath.Nodes.Count - 2]).normalized;
            // The result lies 90% of the way along the final segment: with the last two nodes at
            // (0,0,0) and (10,0,0), it is (9,0,0). The value read from GetNode above is replaced.
            leaderPos = pPath.Nodes[pPath.Nodes.Count - 2] + dir * length * 0.9f;

            return leaderPos;
        }

        public void Clear()
        {
            _pPathDict.Clear();
        }
    }

    /// <summary>
    /// Nodes are taken from the child transforms in hierarchy order, as world positions captured
    /// once at construction.
    /// </summary>
    public class Path
    {
        public static Vector3 InvalidPos = new Vector3(0, -10000.0f, 0);
        public int SrcCityId;
        public int TarCityId;
        public List<Vector3> Nodes = new List<Vector3>();

        public Path(int iSrcCityId, int iTarCityId, Transform pGo, bool bPosivite)
        {
            SrcCityId = iSrcCityId;
            TarCityId = iTarCityId;
            foreach(Transform node in pGo.transform)
            {
                Nodes.Add(node.position);
            }

            if (!bPosivite)
            {
                Nodes.Reverse();
            }
        }

        public Vector3 GetNode(int iIndex)
        {
            // Only the upper bound is checked, so a negative index still throws.
            if (iIndex >= Nodes.Count)
            {
                return InvalidPos;
            }

            return Nodes[iIndex];
        }

        public float GetLength()
        {
            int index = 0;
            float total = 0.0f;
            while (index < Nodes.Count -1)
            {
                var nodeA = Nodes[index];
                var nodeB = Nodes[index + 1];
                total += Vector3.Distance(nodeB, nodeA);

                index = index + 1;
            }
            return total;
        }

        public Vector3 GetPosByDistance(float fDistance)
        {
            float total = 0.0f;
            int index = 0;
            float segment = 0.0f;
            while (index < Nodes.Count - 1)
            {
                var nodeA = Nodes[index];
                var nodeB = Nodes[index + 1];
                segment = Vector3.Distance(nodeB, nodeA);
                total += segment;

                // For example, with nodes at (0,0,0), (2,0,0) and (5,0,0) and a distance of 3: the
                // first segment brings total to 2 and the second to 5, which passes 3. Total then
                // steps back to 2 and the lerp factor is 1/3, giving (3,0,0).
                if (total >= fDistance)
                {
                    total -= segment;
                    fDistance = fDistance - total;
                    return Vector3.Lerp(nodeA, nodeB, fDistance / segment);
                }
               
                index = index + 1;
            }
            // A distance beyond the path's length, or a path with fewer than two nodes, returns
            // Vector3.zero rather than InvalidPos.
            return Vector3.zero;
        }
    }

    public class PathDict : Dictionary<int, Path>
    {
        public void Add(int iSrcCityId, int iTarCityId, Transform pGo, bool bPosivite)
        {
            if (ContainsKey(iSrcCityId, iTarCityId))
            {
                return;
            }

            Add(_GetKey(iSrcCityId, iTarCityId), new Path(iSrcCityId, iTarCityId, pGo, bPosivite));
        }

        public bool ContainsKey(int iSrcCityId, int iTarCityId)
        {
            return ContainsKey(_GetKey(iSrcCityId, iTarCityId));
        }

        public bool TryGetValue(int iSrcCityId, int iTarCityId,out Path pPath)
        {
            return TryGetValue(_GetKey(iSrcCityId, iTarCityId),out pPath);
        }

        public bool Remove(int iSrcCityId, int iTarCityId)
        {
            return Remove(_GetKey(iSrcCityId, iTarCityId));
        }

        public Path GetValue(int iSrcCityId, int iTarCityId)
        {
            bool bExist = ContainsKey(iSrcCityId, iTarCityId);
            if (!bExist)
            {
                // An unknown pair is logged and yields null, which GetPosByProgress turns into
                // INVAILED_POINT.
                Debug.LogError("Path Not Found SrcCity:" + iSrcCityId + " TarCity:" + iTarCityId);
                return null;
            }
            return this[_GetKey(iSrcCityId, iTarCityId)];
        }

        private int _GetKey(int iSrcCityId, int iTarCityId)
        {
            // City 3 to city 12 gives key 30012, and 12 to 3 gives 120003, so each direction has
            // its own entry.
            return iSrcCityId * 10000 + iTarCityId;
        }
    }
}
