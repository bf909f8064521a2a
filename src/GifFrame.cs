/*
 * Holds one frame's pixel width, height and Color32 pixel array.
 */
using UnityEngine;

public class GifFrame {
	public int width;
	public int height;
	public Color32[] data;
}
