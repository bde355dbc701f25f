/*
 * Draws many flying arrows as one shared dynamic mesh. Each arrow owns a fixed block of eight
 * vertices, eight UVs and twenty-four triangle indices in the manager's arrays. The static AddUV
 * and SetArrowTex register per-id texture rects, shapes and the material before InitPool builds
 * the mesh. AddArrowAvatar then launches an arrow by taking a slot from pop_free_arrow and giving
 * it a ballistic velocity. Each LateUpdate moves arrows in flight, parks landed ones for their
 * stay time, hands spent ones to a per-id free queue and uploads the arrays. Slots are never
 * released, only reused by arrows of the same id, so their UVs still fit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Geometries
{
    public class ArrowManager:MonoBehaviour
    {
        /// <summary>
        /// Per-id template filled by AddUV: the four corners of a texture rect, the arrow's length
        /// and width in shape.x and shape.y, the height at which it counts as landed, and how long
        /// it lingers after landing.
        /// </summary>
        class ArrowInfo
        {
            public int id;
            public Vector2[] uvs;
            public Vector2 shape;
            public float ground;
            public float stay_time;
        }
        ///////////////////////////////ArrowInfo/////////////////////////////////////
        static Dictionary<int, ArrowInfo> ms_arrow_infos = new Dictionary<int, ArrowInfo>();
        static string ms_arrow_path = string.Empty;
        static string ms_shader = string.Empty;
        static int ms_render_queue = 3010;
        /// <summary>
        /// Highest registered id. pop_free_arrow maps larger ids to 0 and sizes its free-queue
        /// array from this value.
        /// </summary>
        static int ms_max_id = 0;
        ////////////////////////////////Arrow//////////////////////////////////////////
        class Arrow
        {
            public int id;
            /// <summary>
            /// Slot number; this arrow's vertices start at index * 8 in m_ArrowVertices, and its
            /// triangle indices start at index * 24.
            /// </summary>
            public int index;
            public Vector3 vel;
            public Vector3 position;
            public float length;
            public float width;
            /// <summary>
            /// Set to stay_time on landing and counted down each frame; once it drops below zero
            /// the arrow is recycled.
            /// </summary>
            public float expired_time;
            public float g;
            public float ground;
            public float stay_time;
            /// <summary>
            /// arrive_time is the flight time worked out at launch. alive_time counts up from
            /// launch, and gravity triples once it passes arrive_time.
            /// </summary>
            public float arrive_time;
            public float alive_time;
            public Vector3[] vertices = new Vector3[VERTICES_COUNT_PER_ARROW];
            public Arrow(int id, int index)
            {
                this.id = id;
                this.index = index;
                for (int i = 0; i < VERTICES_COUNT_PER_ARROW; ++i)
                {
                    vertices[i] = Vector3.zero;
                }
            }
             
            public override string ToString()
            {
                return index.ToString() + " " + vel.ToString() + " " + position.ToString();
            }
        }
        
        
        

        //箭头每箭数量
        const int VERTICES_COUNT_PER_ARROW = 8;
        const int UV_COUNT_PER_ARROW = 8; 
        const int TRIANGLES_COUNT_PER_ARROW = 8;
        const int VERTICE_PER_TRIANGLE = 3;
        Vector3 INIT_VELOCITY = Vector3.zero; 
        Vector3 GROUND_NORMAL_VECTOR = new Vector3(0, 1, 0);
        

        MeshFilter m_kMeshFilter;
        Mesh m_mesh;
 
        /// <summary>
        /// m_using_queue holds arrows in flight in launch order. m_expired_queue holds landed
        /// arrows in landing order.
        /// </summary>
        SimpleQueue<Arrow> m_using_queue = new SimpleQueue<Arrow>();
        SimpleQueue<Arrow> m_expired_queue = new SimpleQueue<Arrow>();
        //========================================================
        //Mesh 顶点，UV，三角形。
        Vector3[] m_ArrowVertices;
        Vector2[] m_ArrowUV;
        int[] m_ArrowTriangles;
        //========================================================
        const int m_step_capacity = 100;   
        /// <summary>
        /// m_cur_capacity is how many slots the arrays have room for, and m_free_index is the next
        /// slot never yet used. The first growth goes to m_init_capacity, and each later one adds
        /// m_step_capacity.
        /// </summary>
        int m_cur_capacity = 0;
        int m_free_index = 0;
        int m_init_capacity = 200;

        /// <summary>
        /// One free queue per id, indexed by id, so a recycled slot is reused only by an arrow that
        /// needs the same UVs.
        /// </summary>
        SimpleQueue<Arrow>[] m_free_queue;
        private Vector3 m_rand_position = Vector3.zero;
         

        /// <summary>
        /// Only the first registration of an id counts; later calls with the same id are ignored.
        /// The corners are stored as pos, pos plus height, pos plus size, and pos plus width.
        /// </summary>
        public static void AddUV(int id, Vector2 pos, Vector2 size, Vector2 shape, float ground, float stay_time)
        {
            if (!ms_arrow_infos.ContainsKey(id))
            {
                ArrowInfo ai = new ArrowInfo();
                ai.id = id;
                ai.uvs = new Vector2[4] { Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero };
                ai.uvs[0] = pos;
                ai.uvs[1] = pos + new Vector2(0, size.y);
                ai.uvs[2] = pos + size;
                ai.uvs[3] = pos + new Vector2(size.x, 0);
                ai.shape = shape;
                ai.ground = ground;
                ai.stay_time = stay_time; 
                ms_arrow_infos.Add(id, ai);
                if (id > ms_max_id)
                {
                    ms_max_id = id;
                }
            }
        }

        /// <summary>
        /// Only InitPool reads these values, so this must be called before it.
        /// </summary>
        public static void SetArrowTex(string path, string shader, int render_queue)
        {
            ms_arrow_path = path;
            ms_shader = shader;
            ms_render_queue = render_queue; 
        }








        /// <summary>
        /// Fills slot index's 24 entries with vertex numbers from its own 8-vertex block. Each
        /// triangle is written twice with opposite windings so both faces render. Vertices 0 to 3
        /// form one quad and 4 to 7 another. For index 2, entries 48 to 71 point at vertices 16 to
        /// 23.
        /// </summary>
        void init_triangle(int index)
        {
                


                int st = TRIANGLES_COUNT_PER_ARROW * VERTICE_PER_TRIANGLE; 
                m_ArrowTriangles[index * st + 0] = index * VERTICES_COUNT_PER_ARROW + 0;
                m_ArrowTriangles[index * st + 1] = index * VERTICES_COUNT_PER_ARROW + 1;
                m_ArrowTriangles[index * st + 2] = index * VERTICES_COUNT_PER_ARROW + 2;
                m_ArrowTriangles[index * st + 3] = index * VERTICES_COUNT_PER_ARROW + 0;
                m_ArrowTriangles[index * st + 4] = index * VERTICES_COUNT_PER_ARROW + 2;
                m_ArrowTriangles[index * st + 5] = index * VERTICES_COUNT_PER_ARROW + 1;
                //2
                m_ArrowTriangles[index * st + 6] = index * VERTICES_COUNT_PER_ARROW + 1;
                m_ArrowTriangles[index * st + 7] = index * VERTICES_COUNT_PER_ARROW + 3;
                m_ArrowTriangles[index * st + 8] = index * VERTICES_COUNT_PER_ARROW + 2;
                m_ArrowTriangles[index * st + 9] = index * VERTICES_COUNT_PER_ARROW + 1;
                m_ArrowTriangles[index * st + 10] = index * VERTICES_COUNT_PER_ARROW + 2;
                m_ArrowTriangles[index * st + 11] = index * VERTICES_COUNT_PER_ARROW + 3;
                ////3
                m_ArrowTriangles[index * st + 12] = index * VERTICES_COUNT_PER_ARROW + 5;
                m_ArrowTriangles[index * st + 13] = index * VERTICES_COUNT_PER_ARROW + 4;
                m_ArrowTriangles[index * st + 14] = index * VERTICES_COUNT_PER_ARROW + 7;
                m_ArrowTriangles[index * st + 15] = index * VERTICES_COUNT_PER_ARROW + 5;
                m_ArrowTriangles[index * st + 16] = index * VERTICES_COUNT_PER_ARROW + 7;
                m_ArrowTriangles[index * st + 17] = index * VERTICES_COUNT_PER_ARROW + 4;

                ////4
                m_ArrowTriangles[index * st + 18] = index * VERTICES_COUNT_PER_ARROW + 4;
                m_ArrowTriangles[index * st + 19] = index * VERTICES_COUNT_PER_ARROW + 6;
                m_ArrowTriangles[index * st + 20] = index * VERTICES_COUNT_PER_ARROW + 7;
                m_ArrowTriangles[index * st + 21] = index * VERTICES_COUNT_PER_ARROW + 4;
                m_ArrowTriangles[index * st + 22] = index * VERTICES_COUNT_PER_ARROW + 7;
                m_ArrowTriangles[index * st + 23] = index * VERTICES_COUNT_PER_ARROW + 6; 
        }

        /// <summary>
        /// Reuses a parked node from the id's free queue when there is one. Otherwise it hands out
        /// the next new slot, growing all three arrays first if they are full. With the default of
        /// 200, the first growth makes 1600 vertices, 1600 UVs and 4800 indices, and the next
        /// reaches 300 slots. A new slot gets its id's UVs once, here. Either way the node is
        /// appended to the in-flight queue.
        /// </summary>
        SimpleQueueNode<Arrow> pop_free_arrow(int id)
        {
            if (id > ms_max_id)
            {
                id = 0;
            }
            if (m_free_queue == null)
            {
                // Sized once, from ms_max_id at the time of the first call.
                m_free_queue = new SimpleQueue<Arrow>[ms_max_id + 1];
            }
            SimpleQueueNode<Arrow> node = null;
            SimpleQueue<Arrow> free_queue = m_free_queue[id];
            if (free_queue == null)
            {
                free_queue = new SimpleQueue<Arrow>();
                m_free_queue[id] = free_queue;
            }
            
            if (free_queue.Count > 0)
            {
                node = free_queue.dequeue(); 
            }
            else
            {
                if (m_free_index >= m_cur_capacity)
                {
                    //要扩容..
                    int new_capacity = m_cur_capacity == 0 ? m_init_capacity : m_cur_capacity + m_step_capacity;
                    //覆制顶点数组
                    Vector3[] new_vertices = new Vector3[VERTICES_COUNT_PER_ARROW * new_capacity];
                    // m_ArrowVertices starts as SingleCalcBound's one-slot array, so the first
                    // growth keeps slot 0's contents. Because m_cur_capacity is still 0 at that
                    // point, slot 0's triangle indices are refilled too.
                    m_ArrowVertices.CopyTo(new_vertices, 0);
                    m_ArrowVertices = new_vertices;
                    //覆制UV数组
                    Vector2[] new_uv = new Vector2[UV_COUNT_PER_ARROW * new_capacity];
                    m_ArrowUV.CopyTo(new_uv, 0);
                    m_ArrowUV = new_uv;
                    //覆制三角形排列数组
                    int[] new_triangles = new int[TRIANGLES_COUNT_PER_ARROW * VERTICE_PER_TRIANGLE * new_capacity];
                    m_ArrowTriangles.CopyTo(new_triangles, 0);
                    m_ArrowTriangles = new_triangles;
                    //初始化新创建的部分的那三个索引值
                    for (int i = m_cur_capacity; i < new_capacity; ++i)
                    {
                        init_triangle(i);
                    }
                    //更新 最大值
                    m_cur_capacity = new_capacity;
                }
                // m_free_index starts at 0, so the first new arrow takes slot 0, the block
                // SingleCalcBound set up.
                Arrow new_arrow = new Arrow(id, m_free_index++);
                _setUV(new_arrow.index, id);

                node = new SimpleQueueNode<Arrow>();
                node.data = new_arrow;
            }
            m_using_queue.enqueue(node);
            return node;
        }

        private void LateUpdate()
        {
            // With nothing flying or parked, the frame skips the mesh upload entirely.
            if (m_using_queue.Count == 0 && m_expired_queue.Count == 0)
            {
                return;
            }
            float deltaTime = Time.deltaTime;
            SimpleQueueNode<Arrow> node = null;
            Vector3 vCamPos = Vector3.zero;
            // Without a main camera, billboards turn toward the world origin.
            if(Camera.main != null)
            {
                vCamPos = Camera.main.transform.position;
            }
 
            // Moves landed arrows from the front of the in-flight queue to the parked queue and
            // starts their stay countdown. The loop stops at the first arrow still airborne. A
            // landed arrow queued behind it waits for a later frame and is skipped by the motion
            // loop meanwhile.
            while ((node = m_using_queue.get_first_node()) != null)
            {
                Arrow a = node.data;
                if ( a.position.y <= a.ground)
                {
                    a.expired_time = a.stay_time;
                    m_using_queue.dequeue();
                    m_expired_queue.enqueue(node);
                }
                else
                {
                    break;
                }
            }

            // node is now the first airborne arrow, or null when the queue emptied.
            for (; node != null; node = node.next)
            {
                Arrow a = node.data;
                a.alive_time += deltaTime;
                if (a.position.y > a.ground)
                {
                    // Before arrive_time the arrow follows the arc AddArrowAvatar solved for;
                    // after it, gravity is tripled. Clamping to ground lets the next frame's
                    // landing check catch the arrow.
                    if (a.alive_time < a.arrive_time)
                    {
                        a.vel.y += -a.g * deltaTime;
                    }
                    else
                    {
                        a.vel.y += -3.0f*a.g * deltaTime;
                    }
                    a.position += a.vel * deltaTime;
                    if(a.position.y < a.ground)
                    {
                        a.position.y = a.ground;
                    }
                    UpdateArrowAvatar(a, vCamPos);
                }
            }
            // Spent arrows leave from the front of the parked queue: each is moved to y = -10, its
            // billboard is rebuilt there, and it goes into its id's free queue. As with landing,
            // the loop stops at the first arrow with time left.
            while ((node = m_expired_queue.get_first_node())!=null)
            {
                Arrow a = node.data;
                if (a.expired_time < 0)
                {
                    a.position.y = -10;
                    a.alive_time = 0;
                    UpdateArrowAvatar(a, vCamPos);
                    m_expired_queue.dequeue();
                    m_free_queue[a.id].enqueue(node);
                }
                else
                {
                    break;
                }
            }
            // Counts down from the first arrow with time left through the rest of the queue.
            for (; node != null; node = node.next)
            {
                Arrow  a = node.data;
                a.expired_time = a.expired_time - deltaTime; 
            }
              
            // Uploads the full arrays every frame, including idle slots, and refits the bounds.
            UpdateMeshData();
        }

        /// <summary>
        /// Must run before any launch. It sets the first-growth capacity, adds the MeshFilter and
        /// MeshRenderer, builds a material from the shader and texture given to SetArrowTex, and
        /// creates the one-slot arrays through SingleCalcBound. The object sits at the origin
        /// because vertices are written in world coordinates.
        /// </summary>
        public void InitPool(int count)
        {
            m_init_capacity = count;
            GROUND_NORMAL_VECTOR.Normalize();
            m_kMeshFilter = gameObject.AddComponent<MeshFilter>();
            Renderer render = gameObject.AddComponent<MeshRenderer>();
            m_mesh = m_kMeshFilter.mesh;
            render.sharedMaterial = new Material(Shader.Find(ms_shader));
            render.sharedMaterial.mainTexture = ResourceMgr.SyncLoadTexture(ms_arrow_path);
            render.sharedMaterial.renderQueue = ms_render_queue;
            this.gameObject.transform.position = Vector3.zero;
            SingleCalcBound();
        }

        /// <summary>
        /// Maps the rect so that vertices 0, 1, 4 and 5 at the arrow's front take the rect's right
        /// edge, and 2, 3, 6 and 7 at the back take its left edge. The second quad's V runs
        /// opposite to the first's. For an unregistered id, the slot's UVs are left untouched.
        /// </summary>
        void _setUV(int nArrowIndex, int id)
        {

            if (!ms_arrow_infos.ContainsKey(id))
            {
                return;
            }
            Vector2[] uvs = ms_arrow_infos[id].uvs;
            m_ArrowUV[nArrowIndex * UV_COUNT_PER_ARROW + 0].Set(uvs[3].x, uvs[3].y);
            m_ArrowUV[nArrowIndex * UV_COUNT_PER_ARROW + 1].Set(uvs[2].x, uvs[2].y);
            m_ArrowUV[nArrowIndex * UV_COUNT_PER_ARROW + 2].Set(uvs[0].x, uvs[0].y);
            m_ArrowUV[nArrowIndex * UV_COUNT_PER_ARROW + 3].Set(uvs[1].x, uvs[1].y);
            m_ArrowUV[nArrowIndex * UV_COUNT_PER_ARROW + 4].Set(uvs[2].x, uvs[2].y);
            m_ArrowUV[nArrowIndex * UV_COUNT_PER_ARROW + 5].Set(uvs[3].x, uvs[3].y);
            m_ArrowUV[nArrowIndex * UV_COUNT_PER_ARROW + 6].Set(uvs[1].x, uvs[1].y);
            m_ArrowUV[nArrowIndex * UV_COUNT_PER_ARROW + 7].Set(uvs[0].x, uvs[0].y);
        }
        /// <summary>
        /// Allocates one slot, writes a 400 by 200 by 400 box into it, gives it the UVs of
        /// ms_max_id and uploads it. It then collapses all eight vertices to the origin and uploads
        /// again, so slot 0 starts with nothing visible.
        /// </summary>
        void SingleCalcBound()
        {
            //重新分配顶点数组
            m_ArrowVertices = new Vector3[VERTICES_COUNT_PER_ARROW];
            m_ArrowVertices[0].Set(200, 0, 200);
            m_ArrowVertices[1].Set(200, 0, -200);
            m_ArrowVertices[2].Set(-200, 0, 200);
            m_ArrowVertices[3].Set(-200, 0, -200);
            //2
            m_ArrowVertices[4].Set(200, 200, 200);
            m_ArrowVertices[5].Set(200, 200, -200);
            m_ArrowVertices[6].Set(-200, 200, 200);
            m_ArrowVertices[7].Set(-200, 200, -200);
            //重新分配UV数组
            m_ArrowUV = new Vector2[UV_COUNT_PER_ARROW];
             
            _setUV(0, ms_max_id);
            //重新分配三角形数组 ,每片四边形两个三角形，三角形。每片四边形六个顶点，四片四边形就是24
            m_ArrowTriangles = new int[TRIANGLES_COUNT_PER_ARROW * VERTICE_PER_TRIANGLE];
            init_triangle(0);

             
            UpdateMeshData();
            for (int i = 0; i < VERTICES_COUNT_PER_ARROW; ++i)
            {
                m_ArrowVertices[i] = Vector3.zero;
            }
            UpdateMeshData();
        }
        void UpdateMeshData()
        {
            // Vertices are assigned before triangles so that, after growth, the new indices never
            // refer past the vertex count the mesh already holds.
            m_mesh.vertices = m_ArrowVertices;
            m_mesh.uv = m_ArrowUV;
            m_mesh.triangles = m_ArrowTriangles;
            m_mesh.RecalculateBounds();
        }
        /// <summary>  
        /// 两顶点间距离
        /// 已知运动加速与初速度
        /// 计算达到目标所需时间
        /// 计算速度。
        /// X=vx*t
        /// Y=1/2gt^2-vy*t
        /// Z=vz*t
        /// </summary>
        public void AddArrowAvatar(int id, Vector3 start_position, Vector3 end_position, float arrow_speed, float arrow_g)
        {
            // Both ends are jittered in x and z only: the start by up to 1, the end by up to 2 in
            // x and up to 4 in z.
            m_rand_position.x = UnityEngine.Random.Range(-1f, 1f);
            m_rand_position.z = UnityEngine.Random.Range(-1f, 1f);
            start_position += m_rand_position;
            m_rand_position.x = UnityEngine.Random.Range(-2f, 2f);
            m_rand_position.z = UnityEngine.Random.Range(-4f, 4f);
            end_position += m_rand_position;
            SimpleQueueNode<Arrow> node = pop_free_arrow(id);
            if (node == null)
            {
                return;
            }
            Arrow p_new_arrow = node.data;
            Vector3 vel_dir = end_position - start_position;
            float fDistance = vel_dir.magnitude;
            vel_dir.Normalize();
            p_new_arrow.g = arrow_g;
            // fNeedTime is the straight-line flight time. The upward boost g·t/2 makes the
            // vertical arc cancel out exactly at t, so under gravity g the arrow reaches
            // end_position at arrive_time. For example, 20 units at speed 10 gives t = 2; with g =
            // 10 the boost is 10, and at t = 1 the arrow is 10·1 − 5·1² = 5 above the straight
            // line. arrow_speed must be non-zero.
            float fNeedTime = fDistance / arrow_speed;
            p_new_arrow.arrive_time = fNeedTime;
            INIT_VELOCITY.y = p_new_arrow.g * fNeedTime / 2;
            p_new_arrow.vel = vel_dir * arrow_speed + INIT_VELOCITY;
            p_new_arrow.position = start_position;

            ArrowInfo ai;
            if (!ms_arrow_infos.TryGetValue(id, out ai) || ai == null)
            {
                return;
            }
            // Length, width, landing height and stay time are copied from the id's template.
            // alive_time is reset because a reused arrow keeps its old value.
            p_new_arrow.length = ai.shape.x;
            p_new_arrow.width = ai.shape.y;
            p_new_arrow.ground = ai.ground;
            p_new_arrow.stay_time = ai.stay_time;
            p_new_arrow.alive_time = 0.0f;
        }
        
        
        /// <summary>
        /// Builds two crossed quads centred on centralPos, each spanning length along the velocity
        /// and width across it. The first quad spans the horizontal axis perpendicular to flight,
        /// and the second spans the axis perpendicular to both, matching the two quads
        /// init_triangle indexes. A vertical vel_dir makes the first cross product zero and
        /// collapses both quads.
        /// </summary>
        void CalVertPositions(Vector3 vel_dir, Vector3 centralPos, float length, float width, Vector3[] outVerts, int indexOffset)
        {
            Vector3 normalized_vel_dir = vel_dir.normalized;//速度方向单位化。

            //计算方向
            Vector3 direction = normalized_vel_dir * length * 0.5f;
            Vector3 crossVector = Vector3.Cross(vel_dir, GROUND_NORMAL_VECTOR).normalized;
            //计算最终位置
            crossVector = crossVector * width * 0.5f;
            //计算最终位置
            outVerts[indexOffset] = centralPos + crossVector + direction;
            outVerts[indexOffset + 1] = centralPos - crossVector + direction;
            outVerts[indexOffset + 2] = centralPos + crossVector - direction;
            outVerts[indexOffset + 3] = centralPos - crossVector - direction;
            crossVector = Vector3.Cross(crossVector, vel_dir).normalized;
            crossVector = crossVector * width * 0.5f;
            outVerts[indexOffset + 4] = centralPos + crossVector + direction;
            outVerts[indexOffset + 5] = centralPos - crossVector + direction;
            outVerts[indexOffset + 6] = centralPos + crossVector - direction;
            outVerts[indexOffset + 7] = centralPos - crossVector - direction;
        }

        /// <summary>
        /// Builds one quad along the velocity whose width axis is perpendicular to both the flight
        /// direction and the line to the camera, so it turns toward the camera while staying
        /// aligned with flight. Vertices 4 to 7 sit on the centre, which shrinks the second quad's
        /// triangles to a point. Nothing is written when the eight-vertex block doesn't fit in
        /// outVerts.
        /// </summary>
        void CalBillboardPositions(Vector3 vel_dir, Vector3 centralPos, float length, float width, Vector3[] outVerts, int indexOffset, Vector3 camPos)
        {
            if (outVerts == null || indexOffset < 0 || indexOffset + 7 >= outVerts.Length)
            {
                return;
            }
            Vector3 ctorCam = camPos - centralPos;

          
            Vector3 crossVector = Vector3.Cross(vel_dir, ctorCam).normalized;
            crossVector = crossVector * width * 0.5f;
            Vector3 direction = vel_dir.normalized * length * 0.5f;
            outVerts[indexOffset] = centralPos + crossVector + direction;
            outVerts[indexOffset + 1] = centralPos - crossVector + direction;
            outVerts[indexOffset + 2] = centralPos + crossVector - direction;
            outVerts[indexOffset + 3] = centralPos - crossVector - direction;

            outVerts[indexOffset + 4] = centralPos;
            outVerts[indexOffset + 5] = centralPos;
            outVerts[indexOffset + 6] = centralPos;
            outVerts[indexOffset + 7] = centralPos;
        }

        void UpdateArrowAvatar(Arrow a, Vector3 camPos)
        { 
            // Every vertex write for arrows in flight and for recycled arrows goes through here.
            CalBillboardPositions(a.vel, a.position, a.length, a.width, m_ArrowVertices, a.index * VERTICES_COUNT_PER_ARROW, camPos);
        }

        public void Pause()
        {
            // An inactive object gets no LateUpdate and isn't rendered, so arrows stay where they
            // are until Resume.
            gameObject.SetActive(false);
        }

        public void Resume()
        {
            gameObject.SetActive(true);
        }

    }
}
