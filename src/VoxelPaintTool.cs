/*
 * Breadth-first search over the chunk's 3D colour grid, stepping along the six axis offsets in
 * directions. The visited grid, sized like the chunk, keeps any voxel from being queued twice.
 */
using System.Collections.Generic;
using UnityEngine;

public static class VoxelPaintTool
{
    static readonly int[,] directions = { { 1, 0, 0 }, { -1, 0, 0 }, { 0, 1, 0 }, { 0, -1, 0 }, { 0, 0, 1 }, { 0, 0, -1 } };

    // The voxels joined to start face to face that have its colour, start first (bucket fill).
    public static List<Vector3> GetUnPaintVoxs(MVVoxel start, MVVoxelChunk chunk)
    {
        List<Vector3> result = new List<Vector3>();
        byte[,,] voxels = chunk.voxels;
        int sizeX = voxels.GetLength(0), sizeY = voxels.GetLength(1), sizeZ = voxels.GetLength(2);
        bool[,,] visited = new bool[sizeX, sizeY, sizeZ];
        Queue<int[]> queue = new Queue<int[]>();
        queue.Enqueue(new int[] { start.x, start.y, start.z });
        // Start must lie inside the grid or this throws; its own cell is always included whatever
        // its stored value.
        visited[start.x, start.y, start.z] = true;
        while (queue.Count > 0)
        {
            int[] p = queue.Dequeue();
            // Voxels come out in order of face-step distance from start.
            result.Add(new Vector3(p[0], p[1], p[2]));
            for (int d = 0; d < 6; d++)
            {
                int x = p[0] + directions[d, 0], y = p[1] + directions[d, 1], z = p[2] + directions[d, 2];
                if (x < 0 || y < 0 || z < 0 || x >= sizeX || y >= sizeY || z >= sizeZ || visited[x, y, z])
                {
                    continue;
                }
                // Marking at enqueue time rather than dequeue keeps each voxel queued once; on a
                // 2x1x1 chunk of one colour, starting at (0,0,0) gives (0,0,0) then (1,0,0).
                if (voxels[x, y, z] == start.colorIndex)
                {
                    visited[x, y, z] = true;
                    queue.Enqueue(new int[] { x, y, z });
                }
            }
        }
        return result;
    }
}
