/*
 * Holds a chunk's start coordinates, update flag and block list; constructor and CreateChunk do no
 * work.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapChunk
{

	private int m_startX;
	private int m_startY;

	public bool m_bUpdate;

	private List<BlockData> m_blockList;

	public MapChunk()
	{
	}

	private static int m_chunkSize = 5;

	public void CreateChunk()
	{
	}

}
