/*
 * Fades the view to and from a near-black colour by drawing a full-screen quad after the camera
 * renders. FadeOut and FadeIn are coroutines started elsewhere, and both set isFading so
 * OnPostRender draws. FadeOut raises fadingFinished once the quad is opaque, and FadeIn stops the
 * drawing once it is transparent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FM_ScreenFadeOut : MonoBehaviour {
	public Shader fadeShader;
	private Material fadeMaterial;
	private bool isFading;

	public bool fadingFinished;

	public float fadeTime = 2.0F;
	public Color fadeOutColor = new Color(0.01f, 0.01f, 0.01f, 0.0f);
	public Color fadeInColor = new Color(0.01f, 0.01f, 0.01f, 1.0f);

	void Awake() {
		fadingFinished = false;
		// Falls back to the built-in Transparent/Diffuse shader when none is assigned in the
		// inspector.
		fadeMaterial = (null != fadeShader) ? new Material(fadeShader) : new Material(Shader.Find("Transparent/Diffuse"));
	}

	void OnDestroy() {
		// The material made in Awake belongs to this component and is not released with it, so it
		// is destroyed here.
		if (null != fadeMaterial) {
			Destroy(fadeMaterial);
		}
	}

	public IEnumerator FadeOut() {
		float elapsedTime = 0.0f;

		Color curColor = fadeOutColor;
		fadeMaterial.color = curColor;
		Color color = curColor;
		isFading = true;
		fadingFinished = false;

		// Alpha follows elapsed/fadeTime clamped to 0..1: with fadeTime 2, alpha is 0.25 after 0.5
		// s, and the last step reaches exactly 1.
		while (elapsedTime < fadeTime) {
			yield return new WaitForEndOfFrame();

			elapsedTime += Time.deltaTime;
			color.a = Mathf.Clamp01(elapsedTime / fadeTime);
			fadeMaterial.color = color;
		}

		fadingFinished = true;
	}

	public IEnumerator FadeIn() {
		float elapsedTime = 0.0f;

		Color curColor = fadeInColor;
		fadeMaterial.color = curColor;
		Color color = curColor;
		isFading = true;

		while (elapsedTime < fadeTime) {
			yield return new WaitForEndOfFrame();

			elapsedTime += Time.deltaTime;
			color.a = 1.0f - Mathf.Clamp01(elapsedTime / fadeTime);
			fadeMaterial.color = color;
		}
		isFading = false;
	}

	void OnPostRender() {
		if (isFading) {
			fadeMaterial.SetPass(0);
			GL.PushMatrix();
			// LoadOrtho maps 0..1 onto the whole viewport, so the quad from (0,0) to (1,1) covers
			// the screen.
			GL.LoadOrtho();
			GL.Color(fadeMaterial.color);
			GL.Begin(GL.QUADS);
			GL.Vertex3(0, 0, -12);
			GL.Vertex3(0, 1, -12);
			GL.Vertex3(1, 1, -12);
			GL.Vertex3(1, 0, -12);
			GL.End();
			GL.PopMatrix();
		}
	}
}
