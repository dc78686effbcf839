using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Maps
{
    /// <summary>
    /// Quad tree over the map's ground area (x and z from the root's position, _size wide). Each
    /// branch lists the things within ViewDistance of its square, and every thing of the map gets
    /// the leaf branch it stands in as its Branch. Only the root refreshes, a few times a second.
    /// </summary>
    public class MapQuadTree : MonoBehaviour
    {
        private const float RefreshTime = 0.25f;

        public Vector2 _size;
        public float LeafSize = 32f;
        public float ViewDistance = 16f;

        [HideInInspector]
        public List<ActiveThing> ObjectsVisible = new List<ActiveThing>();

        private Vector2 _min;
        private MapQuadTree[] _branches;
        private List<MapQuadTree> _all;
        private float _refreshTimer;

        void Update()
        {
            _refreshTimer -= Time.deltaTime;
            if (_refreshTimer <= 0f)
            {
                ForceRefresh();
            }
        }

        /// <summary>
        /// Sorts every thing of the map into the tree now, e.g. so a new player fish has its
        /// Branch at once.
        /// </summary>
        public void ForceRefresh()
        {
            _refreshTimer = RefreshTime;
            if (_all == null)
            {
                _all = new List<MapQuadTree>();
                _min = new Vector2(transform.position.x, transform.position.z);
                Split(_all);
            }

            foreach (MapQuadTree branch in _all)
            {
                branch.ObjectsVisible.Clear();
            }

            foreach (ActiveThing thing in Map.Instance.ActiveThings)
            {
                if (thing == null)
                {
                    continue;
                }

                // Things outside the area count as standing on its edge.
                Vector3 position = thing.transform.position;
                Vector2 point = new Vector2(Mathf.Clamp(position.x, _min.x, _min.x + _size.x), Mathf.Clamp(position.z, _min.y, _min.y + _size.y));
                thing.Branch = Insert(thing, point);
            }
        }

        /// <summary>
        /// Halves the square into four branches until it is no bigger than LeafSize.
        /// </summary>
        private void Split(List<MapQuadTree> all)
        {
            all.Add(this);
            if (Mathf.Max(_size.x, _size.y) <= LeafSize)
            {
                return;
            }

            _branches = new MapQuadTree[4];
            Vector2 half = new Vector2(_size.x / 2f, _size.y / 2f);
            for (int i = 0; i < 4; i++)
            {
                MapQuadTree branch = new GameObject("Branch " + i).AddComponent<MapQuadTree>();
                // Branches get no refresh of their own.
                branch.enabled = false;
                branch.transform.parent = transform;
                branch._min = new Vector2(_min.x + (i % 2) * half.x, _min.y + (i / 2) * half.y);
                branch._size = half;
                branch.LeafSize = LeafSize;
                branch.ViewDistance = ViewDistance;
                branch.Split(all);
                _branches[i] = branch;
            }
        }

        /// <summary>
        /// Adds the thing to this branch and to each sub-branch within sight of it; returns the leaf
        /// that holds the point.
        /// </summary>
        private MapQuadTree Insert(ActiveThing thing, Vector2 point)
        {
            ObjectsVisible.Add(thing);
            MapQuadTree leaf = this;
            if (_branches != null)
            {
                foreach (MapQuadTree branch in _branches)
                {
                    if (branch.Near(point, ViewDistance))
                    {
                        MapQuadTree found = branch.Insert(thing, point);
                        if (branch.Near(point, 0f))
                        {
                            leaf = found;
                        }
                    }
                }
            }
            return leaf;
        }

        private bool Near(Vector2 point, float margin)
        {
            return point.x >= _min.x - margin && point.x <= _min.x + _size.x + margin
                && point.y >= _min.y - margin && point.y <= _min.y + _size.y + margin;
        }
    }
}
