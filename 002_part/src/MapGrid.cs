using System;
using UnityEngine;

/// <summary>
/// The grid of tile edges shown over the world map while it is dragged (MapController_2D): lines
/// around cols x rows tiles, in the ground plane. It follows the camera by whole tiles, so its
/// lines stay on the tiles' edges.
/// </summary>
[Serializable]
public class MapGrid : MonoBehaviour
{
	private float tileWidth;
	private float tileHeight;

	// Where the grid was put by recenter, and where the camera is from there.
	private float anchorX;
	private float anchorZ;
	private float cameraX;
	private float cameraZ;

	/// <summary>
	/// Builds the lines: cols + 1 across and rows + 1 along, each tile of the grid centred on a
	/// multiple of the tile size, one spare column and row on the low side.
	/// </summary>
	public virtual void init(float tileWidth, float tileHeight, int cols, int rows)
	{
		this.tileWidth = tileWidth;
		this.tileHeight = tileHeight;

		float left = (-cols / 2 - 0.5f) * tileWidth;
		float top = (rows / 2 + 0.5f) * tileHeight;
		float right = left + cols * tileWidth;
		float bottom = top - rows * tileHeight;

		Vector3[] vertices = new Vector3[(cols + 1 + rows + 1) * 2];
		int[] indices = new int[vertices.Length];
		int n = 0;
		for (int i = 0; i <= cols; i++)
		{
			float x = left + i * tileWidth;
			vertices[n++] = new Vector3(x, 0, top);
			vertices[n++] = new Vector3(x, 0, bottom);
		}
		for (int j = 0; j <= rows; j++)
		{
			float z = top - j * tileHeight;
			vertices[n++] = new Vector3(left, 0, z);
			vertices[n++] = new Vector3(right, 0, z);
		}
		for (int k = 0; k < indices.Length; k++)
		{
			indices[k] = k;
		}

		Mesh mesh = new Mesh();
		mesh.name = "MapGrid";
		mesh.vertices = vertices;
		mesh.SetIndices(indices, MeshTopology.Lines, 0);
		mesh.RecalculateBounds();

		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		filter.mesh = mesh;
		recenter(0, 0);
	}

	/// <summary>
	/// Puts the grid (and the camera it follows) at x, z of the ground.
	/// </summary>
	public virtual void recenter(float x, float z)
	{
		anchorX = x;
		anchorZ = z;
		cameraX = x;
		cameraZ = z;
		Vector3 pos = transform.position;
		pos.x = x;
		pos.z = z;
		transform.position = pos;
	}

	/// <summary>
	/// The camera moved by dx, dz: the grid moves by the whole tiles of the camera's way.
	/// </summary>
	public virtual void onCameraMoved(float dx, float dz)
	{
		cameraX += dx;
		cameraZ += dz;
		Vector3 pos = transform.position;
		pos.x = anchorX + Mathf.Round((cameraX - anchorX) / tileWidth) * tileWidth;
		pos.z = anchorZ + Mathf.Round((cameraZ - anchorZ) / tileHeight) * tileHeight;
		transform.position = pos;
	}
}
