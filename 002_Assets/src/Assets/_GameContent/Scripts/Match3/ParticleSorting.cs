/*
 * Puts a particle or other renderer on a chosen sorting layer and render queue, through a material
 * copy destroyed with the component.
 */
using UnityEngine;

public class ParticleSorting : MonoBehaviour
{
	public int renderQueue = 3000;
	public string sortingLayer = "Effects";

	Material mMat;

	void Start ()
	{
		if (particleSystem != null)
			particleSystem.renderer.sortingLayerName = sortingLayer;
		
		Renderer ren = renderer;

		if (ren == null)
		{
			ParticleSystem ps = GetComponent<ParticleSystem>();
			if (ps != null) ren = ps.renderer;
		}
		
		if (ren != null)
		{
			// The copy keeps the queue change off the shared material.
			mMat = new Material(ren.sharedMaterial);
			mMat.renderQueue = renderQueue;
			ren.material = mMat;
		}
	}
	
	void OnDestroy ()
	{
		if (mMat != null) Destroy(mMat);
	}
}
