/*
 * Finds the cheapest paths from one vertex over an undirected graph with integer costs. Graph
 * stores each edge as two directed copies that share an id. Building a Dijkstra resets every
 * vertex's distance, then keeps removing the closest unsettled vertex and relaxing its outgoing
 * edges, writing the previous vertex id onto each vertex it improves. The results are stored on
 * the shared Vertex objects, so the next search overwrites them.
 */
using System.Collections.Generic;

namespace Dijkstra
{
    // 节点
    public class Vertex
    {
        // 这个节点到源点的最短距离
        public int distance;
        // 节点id
        public int index;
        // 初始化最短路径上一个节点
        public int prevVertIndex = -1;

        /// <summary>
        /// distance stays 0 until a search sets it on every vertex.
        /// </summary>
        public Vertex(int index)
        {
            this.index = index;
        }
    }

    // 连接边
    public class Edges
    {
        public int index;
        public Vertex node1;
        public Vertex node2;
        public int cost;

        public Edges(int index, Vertex node1, Vertex node2, int cost)
        {
            this.index = index;
            this.node1 = node1;
            this.node2 = node2;
            this.cost = cost;
        }
    }

    // 单元路径 
    public class Dijkstra
    {
        /// <summary>
        /// Holds the vertices not yet settled. Each pick scans this whole list, and each step scans
        /// every edge.
        /// </summary>
        public List<Vertex> queue = new List<Vertex>();

        public Dijkstra(Graph g, int startIndex)
        {
            var edgeCount = g.edges.Count;

            // 初始化最短路径距离, 只需要知道startIndex的相邻边就行
            Initial(startIndex, g);

            while (queue.Count > 0)
            {
                // 找出当前最近的需要检测的七点
                Vertex u = FindVertex();
                for (int i = 0; i < edgeCount; ++i)
                {
                    // Edges with a cost of 0 or less count as blocked. An unreachable vertex is
                    // skipped, so int.MaxValue + cost never overflows.
                    if (g.edges[i].cost <= 0 || u.distance == int.MaxValue)
                    {
                        continue;
                    }
                    // 首先只取得和u相关的边
                    if (g.edges[i].node1 == u)
                    {
                        // Example: with u at distance 5, an edge costing 3 lowers a neighbour at
                        // 10 down to 8, and the neighbour's prevVertIndex becomes u's id.
                        int newDist = g.edges[i].node1.distance + g.edges[i].cost;
                        if (newDist < g.edges[i].node2.distance)
                        {
                            // 更新顶点距离
                            g.edges[i].node2.distance = newDist;
                            // 重置最短路径顶点
                            g.edges[i].node2.prevVertIndex = u.index;
                        }
                    }
                }
            }
        }

        private void Initial(int startIndex, Graph g)
        {
            foreach (var item in g.vertex.Values)
            {
                // 如果是起始顶点
                if (item.index == startIndex)
                {
                    item.distance = 0;
                }
                else
                {
                    item.distance = int.MaxValue;
                }

                queue.Add(item);
            }
        }

        /// <summary>
        /// Because of &lt;=, the last of several tied vertices is taken. Some vertex is always
        /// picked, even when every distance is int.MaxValue, so the queue always shrinks.
        /// </summary>
        Vertex FindVertex()
        {
            int distance = int.MaxValue;
            Vertex v = null;
            foreach (var item in queue)
            {
                if (item.distance <= distance)
                {
                    distance = item.distance;
                    v = item;
                }
            }
            queue.Remove(v);

            return v;
        }
    }

    // 图
    public class Graph
    {
        public Dictionary<int, Vertex> vertex = new Dictionary<int, Vertex>();
        //  每一条边实际为两条边 
        public List<Edges> edges = new List<Edges>();

        public Vertex AddVertex(int index)
        {
            Vertex v = new Vertex(index);
            // An id that is already in the dictionary is replaced by a new vertex.
            vertex[index] = v;
            return v;
        }

        /// <summary>
        /// The two directed copies share one id, so the edge works in both directions.
        /// </summary>
        public void AddEdge(int edgeId, Vertex node1, Vertex node2, int cost)
        {
            Edges e1 = new Edges(edgeId, node1, node2, cost);
            Edges e2 = new Edges(edgeId, node2, node1, cost);
            edges.Add(e1);
            edges.Add(e2);
        }

        /// <summary>
        /// Sets the cost on both copies because they share the id. A cost of 0 blocks the edge in
        /// later searches.
        /// </summary>
        public void SetEdgeCost(int edgeId, int cost)
        {
            int edgeCount = edges.Count;
            for (int i = 0; i < edgeCount; ++i)
            {
                if (edges[i].index == edgeId)
                {
                    edges[i].cost = cost;
                }
            }
        }
    }
}
