/*
 * Animates a uvX by uvY grid of frames on the material's main texture by scaling it down to one
 * cell and stepping the offset at fps, looping from enable time.
 */
using UnityEngine;

public class AnimationSpritesheet : DCBase {

	float startTime;
	Vector2 size;

	public int uvX = 4;
	public int uvY = 2;
	public float fps = 24.0f;

	void OnEnable () {
		startTime = Time.time;
		size = new Vector2(1.0f / uvX, 1.0f / uvY);

		GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
		updateOffset(0);
	}

	void Update () {
		int index = (int) ((Time.time - startTime) * fps);
		index = index % (uvX * uvY);
		updateOffset(index);
	}

	void updateOffset (int index) {
		int xIndex = index % uvX;
		int yIndex = index / uvX;
		// Rows count from the top. With uvY 2, frame 0 sits at y offset 0.5.
		Vector2 offset = new Vector2(xIndex * size.x, 1 - size.y - yIndex * size.y);
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
	}
}
