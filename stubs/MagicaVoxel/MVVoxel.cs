// Stand-in for the MagicaVoxel importer's data types: MVVoxel, MVVoxelChunk, MVMainChunk (game coordinates, y up).
using UnityEngine;

public struct MVVoxel
{
    public byte x;
    public byte y;
    public byte z;
    public byte colorIndex;

    public MVVoxel(byte x, byte y, byte z, byte colorIndex) { this.x = x; this.y = y; this.z = z; this.colorIndex = colorIndex; }

    public override string ToString() { return x + "," + y + "," + z + "," + colorIndex; }
    public override bool Equals(object obj) { return obj is MVVoxel v && v.x == x && v.y == y && v.z == z && v.colorIndex == colorIndex; }
    public override int GetHashCode() { return x | (y << 8) | (z << 16) | (colorIndex << 24); }
    public static bool operator ==(MVVoxel a, MVVoxel b) { return a.Equals(b); }
    public static bool operator !=(MVVoxel a, MVVoxel b) { return !a.Equals(b); }
}

public class MVVoxelChunk
{
    // Colour index per cell, [x, y, z] with y up; 0 = empty.
    public byte[,,] voxels = new byte[0, 0, 0];
    public int sizeX { get { return voxels.GetLength(0); } }
    public int sizeY { get { return voxels.GetLength(1); } }
    public int sizeZ { get { return voxels.GetLength(2); } }
}

public class MVMainChunk
{
    public int sizeX;
    public int sizeY;
    public int sizeZ;
    public Color[] palatte = MVImporter.DefaultPalette();
    public MVVoxelChunk voxelChunk = new MVVoxelChunk();
}
