/*
 * Draws a highlighted path as separate segments, where renderer i joins path[i] to path[i+1]. This
 * means path must hold at least one more point than there are renderers.
 */
using UnityEngine;
using DG.Tweening;

public class HighlightLine : MonoBehaviour {

	public Vector3[] path;
	public LineRenderer[] lineRenderers;

	public int total = 5;

	void Start(){
		Debug.Log ("DrawLines:"+lineRenderers.Length );
		foreach (LineRenderer lineRenderer in lineRenderers){
			lineRenderer.SetWidth (0.1f, 0.1f);
			// Each renderer draws only one segment, so it needs just two vertices.
			lineRenderer.SetVertexCount (2);
		}
	}

	public void DrawLines(){
		for (int i = 0; i < lineRenderers.Length; i++) { 
			LineRenderer curLineRenderer = lineRenderers [i];
			curLineRenderer.enabled = true;
			curLineRenderer.SetPosition (0, path [i]);
			curLineRenderer.SetPosition (1, path [i+1]);
		}

	}


	public void SetVisible( bool on ){
		foreach (LineRenderer lineRenderer in lineRenderers) {
			lineRenderer.enabled = on;
		}
	}
	void Update () {

	}
} // CLASS
