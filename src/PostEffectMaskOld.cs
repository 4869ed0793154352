using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws tagged meshes into the stencil buffer only, then copies the frame back where the stencil
/// test passes (or fails, with invert). The result goes out through blackAndWhiteMat.
/// </summary>
[RequireComponent (typeof(Camera))]
public class PostEffectMaskOld : MonoBehaviour {
	
	[HideInInspector]
	public List<MeshFilter> maskObjects;
	public List<string> maskTags;

	public bool invert;

	private Material m_stencilWriteMaterial;
	private Material m_stencilBlitMaterial;
	private RenderTexture m_unprocessed; // Store unprocessed color buffer during OnPostRender for second-pass into OnRenderImage

	private static Material defaultBlitMaterial;

	#region MonoBehaviour

	void OnEnable() {
		CreateResources();
	}

	void OnDisable() {
		DisposeResources();
	}

	// Create our stencil-write and stencil-blit materials
	void CreateResources() {
		// Shader.Find only finds shaders included in the build.
		Shader stencilShader = Shader.Find("Unlit/Stencil");

		m_stencilWriteMaterial = new Material(stencilShader);
		m_stencilWriteMaterial.SetFloat("_StencilOp", (float)UnityEngine.Rendering.StencilOp.Replace);
		m_stencilWriteMaterial.SetFloat("_DepthComp", (float)UnityEngine.Rendering.CompareFunction.LessEqual);
		// Colour mask 0 writes stencil without touching colour. LessEqual makes occluded mask
		// pixels leave no stencil mark.
		m_stencilWriteMaterial.SetFloat("_ColorMask", 0f);

		m_stencilBlitMaterial = new Material(stencilShader);
	}

	void DisposeResources() {
		// Materials are recreated on every enable, so each disable must destroy them.
		DestroyImmediate(m_stencilWriteMaterial);
		DestroyImmediate(m_stencilBlitMaterial);
	}

	void OnPostRender() {
		// Render the geometry of our stencil mask to the stencil buffer - FIRST PASS
		if ((maskObjects != null) && (maskObjects.Count > 0)) {
			// Render our geometry to stencil buffer with stencil write.
			m_stencilWriteMaterial.SetPass(0);

			foreach (MeshFilter f in maskObjects) {
				if (f != null && f.sharedMesh != null) {
					Graphics.DrawMeshNow(f.sharedMesh, f.transform.localToWorldMatrix);
				}
			}
		}

		// Store the color buffer after our stencil write pass
		m_unprocessed = RenderTexture.active;
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		RenderTexture src = source;
		RenderTexture dest = destination;

		// Second-pass, render m_unprocessed color buffer into OnRenderImage's source using stencil test
		if (m_unprocessed != source && m_unprocessed != null) {
			int stencilCompare = invert ? (int)UnityEngine.Rendering.CompareFunction.NotEqual : (int)UnityEngine.Rendering.CompareFunction.Equal;
			
			m_stencilBlitMaterial.SetFloat("_StencilComp", (float)stencilCompare);
			BlitCopy(m_unprocessed.colorBuffer, m_unprocessed.depthBuffer, source, m_stencilBlitMaterial );

			// After the stencil copy, the captured buffer feeds the final blit.
			source = m_unprocessed;
		}

		Graphics.Blit (source, destination, CameraEffectsScript.instance.blackAndWhiteMat);
	}

	void Update() {
		// Drops destroyed mesh filters. i-- keeps the element that shifts into slot i from being
		// skipped.
		for(int i = 0; i < maskObjects.Count; i++) {
			if(!maskObjects[i]) {
				maskObjects.RemoveAt(i);
				i--;
			}
		}

		// Only meshes with an enabled renderer are added. Once added, they stay until destroyed,
		// even if disabled later.
		foreach(string tag in maskTags) {
			foreach(GameObject g in GameObject.FindGameObjectsWithTag(tag)) {
				foreach(MeshFilter f in g.GetComponentsInChildren<MeshFilter>()) {
					if(f.GetComponent<MeshRenderer>() && !maskObjects.Contains(f) && f.GetComponent<MeshRenderer>().enabled) {
						maskObjects.Add(f);
					}
				}
			}
		}
	}

	#endregion

	#region Private Utility

	private static void BlitCopy(RenderBuffer targetColor, RenderBuffer targetDepth, Texture sourceTex)
	{
		// Lazy create shared default-blit material
		if (defaultBlitMaterial == null)
		{
			defaultBlitMaterial = new Material(Shader.Find("Hidden/BlitCopy"));
		}

		BlitCopy(targetColor, targetDepth, sourceTex, defaultBlitMaterial);
	}

	private static void BlitCopy(RenderBuffer targetColor, RenderBuffer targetDepth, Texture sourceTex, Material mat)
	{
		// Draws a quad covering 0..1 ortho space with matching UVs, so sourceTex fills the target
		// buffers through mat.
		Graphics.SetRenderTarget(targetColor, targetDepth);

		mat.SetTexture("_MainTex", sourceTex);

		// Note: Could make a little more efficient by batching and drawing fullscreen-quad publicly
		GL.PushMatrix();
		GL.LoadOrtho();

		mat.SetPass(0);

		GL.Begin(GL.QUADS);
		GL.TexCoord2(0f, 0f);
		GL.Vertex3(0f, 0f, 0f);
		GL.TexCoord2(1f, 0f);
		GL.Vertex3(1f, 0f, 0f);
		GL.TexCoord2(1f, 1f);
		GL.Vertex3(1f, 1f, 0f);
		GL.TexCoord2(0f, 1f);
		GL.Vertex3(0f, 1f, 0f);
		GL.End();

		GL.PopMatrix();
	}

	#endregion
}
