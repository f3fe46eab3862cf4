/*
 * Stores blocks in a dictionary keyed by cell and keeps a running minimum and maximum cell, from
 * which it reports a world-space box. The cast uses that box, the cell lookup, and frame
 * conversions that only shift by Position, since the rotation is always identity. Nothing here
 * removes a block or shrinks the bounds. Children are handed out as child entities.
 */
using System.Collections.Generic;
using SeltaVel.Core.Geometry;
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation;
using SeltaVel.GridCasts.Interfaces;
using UnityEngine;

namespace SeltaVel.GridCasts.Example
{
    /// <summary>
    /// A construct of unit cells centred on whole-number positions, placed in the world without
    /// rotation.
    /// </summary>
    public class VoxelConstruct : ICastableParent, ITransformer, IAABB
    {
        private readonly Dictionary<Vector3i, VoxelBlock> _blocks = new Dictionary<Vector3i, VoxelBlock>();
        /// <summary>
        /// Until the first Add these stay at (0,0,0), so an empty construct reports a one-cell box
        /// around Position.
        /// </summary>
        private Vector3i _min;
        private Vector3i _max;

        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
        public bool Destroyed { get; set; }
        public List<VoxelConstruct> Children { get; set; } = new List<VoxelConstruct>();

        public IAABB AABB => this;
        public IEnumerable<ICastableParent> ChildEntities => Children;

        /// <summary>
        /// Cells are unit cubes centred on whole numbers, so the box reaches half a unit past the
        /// outermost centres: cells x = 0 to 3 at Position zero give x from -0.5 to 3.5.
        /// </summary>
        public Vector3 m => (Vector3) _min - new Vector3(0.5f, 0.5f, 0.5f) + Position;
        public Vector3 M => (Vector3) _max + new Vector3(0.5f, 0.5f, 0.5f) + Position;

        public Vector3 SafePosition => Position;
        public Quaternion SafeRotation => Quaternion.identity;

        /// <summary>
        /// Places a living block in the cell and widens the bounds to hold it.
        /// </summary>
        public VoxelBlock Add(Vector3i cell)
        {
            VoxelBlock block = new VoxelBlock(this, cell);
            // The first block seeds both corners; otherwise the default (0,0,0) would stay a
            // corner even when no block is near it.
            if (_blocks.Count == 0)
            {
                _min = cell;
                _max = cell;
            }
            _min = new Vector3i(System.Math.Min(_min.x, cell.x), System.Math.Min(_min.y, cell.y), System.Math.Min(_min.z, cell.z));
            _max = new Vector3i(System.Math.Max(_max.x, cell.x), System.Math.Max(_max.y, cell.y), System.Math.Max(_max.z, cell.z));
            // Adding to an occupied cell replaces its block; the bounds already hold that cell.
            _blocks[cell] = block;
            return block;
        }

        public IElement GetElement(Vector3i position)
        {
            // An empty cell gives null.
            return _blocks.TryGetValue(position, out VoxelBlock block) ? block : null;
        }

        public Vector3i GetMin() => _min;
        public Vector3i GetMax() => _max;

        /// <summary>
        /// With no rotation, world to local only removes Position, and directions pass through
        /// unchanged both ways.
        /// </summary>
        public Vector3 SafeGlobalToLocal(Vector3 p) => p - Position;
        public Vector3 SafeGlobalDirectionToLocalDirection(Vector3 dir) => dir;
        public Vector3 SafeLocalDirectionToGlobalDirection(Vector3 localDirection) => localDirection;
    }
}
