/*
 * Component that only tags its object with a public integer id.
 */
using UnityEngine;

namespace StorySystem
{
    class DungeonNPC : MonoBehaviour
    {
        public int id;
    }
}
