/*
 * Lays out one LineRenderer preview per gradient in a near-square grid under this object, then
 * frames Camera.main on it as an orthographic view over black. It runs in edit mode too. Instance
 * creates its own GameObject when none exists, and OnDestroy clears the static so the next access
 * builds a fresh one. ClearPreview removes the whole grid by destroying that object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomGradientLRDisplay : MonoBehaviour {

	static CustomGradientLRDisplay _instance;
	public static CustomGradientLRDisplay Instance {
		get {
			if ( _instance == null ) {
				_instance = FindObjectOfType<CustomGradientLRDisplay>();

				if ( _instance == null ) {
					_instance = new GameObject( "CustomGradientLRDisplay" ).AddComponent<CustomGradientLRDisplay>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// The prefab and spacing are copied into locals before CustomGradientPreviewData.Unload is
	/// called.
	/// </summary>
	public void PreviewGradientsInScene( System.Collections.Generic.List<Gradient> gradients ) {
		CustomGradientPreviewData customGradientPreviewData = CustomGradientPreviewData.Instance;
		GameObject gradientPreviewPrefab = customGradientPreviewData.GradientPreviewPrefab;
		Vector2 size = customGradientPreviewData.Spacing;
		CustomGradientPreviewData.Unload();

		Transform parent = transform;

		int gradientsCount = gradients.Count;
		// Example: with 5 gradients, sideCount is 3 and offset is minus one spacing on each axis,
		// which centres the grid on the origin. For i = 4, xIndex is 1 and yIndex is 1, so rows
		// fill from the top down.
		int sideCount = Mathf.CeilToInt( Mathf.Sqrt( gradientsCount ) );
		Vector2 offset = -( sideCount - 1 ) * 0.5f * size;

		for ( int i = 0; i < gradientsCount; i++ ) {

			int yIndex = sideCount - 1 - i / sideCount;
			int xIndex = i % sideCount;
			Vector3 spawnPosition = offset + new Vector2( size.x * xIndex, size.y * yIndex );

			GameObject currentGO = Instantiate( gradientPreviewPrefab, spawnPosition, Quaternion.identity, parent );
			LineRenderer lineRenderer = currentGO.GetComponent<LineRenderer>();
			lineRenderer.colorGradient = gradients[i].Clone();

			int colorKeysCount = gradients[i].colorKeys.Length;
			// With two or fewer colour keys, the prefab's own line positions are kept. Otherwise
			// there is one vertex per key, spread evenly from y -0.5 to 0.5.
			if ( colorKeysCount > 2 ) {
				lineRenderer.positionCount = colorKeysCount;

				float lowY = -0.5f;
				float topY = 0.5f;

				for ( int j = 0; j < colorKeysCount; j++ ) {
					lineRenderer.SetPosition( j, new Vector3( 0, Mathf.Lerp( lowY, topY, (float)j / ( colorKeysCount - 1 ) ), 0 ) );
				}
			}

		}

		Camera main = Camera.main;
		main.backgroundColor = Color.black;
		main.clearFlags = CameraClearFlags.SolidColor;
		main.orthographic = true;
		// Half the grid height, rounded up before halving. Example: sideCount 3 and spacing y 1.2
		// give ceil(3.6) = 4, so the size is 2.
		main.orthographicSize = 0.5f * Mathf.CeilToInt( sideCount * size.y );
	}

	public void ClearPreview() {
		// Destroy is used in play mode and DestroyImmediate in edit mode, because Destroy cannot
		// be used outside play mode.
		if ( Application.isPlaying ) {
			Destroy( gameObject );
		}
		else {
			DestroyImmediate( gameObject );
		}
	}

	void OnDestroy() {
		Debug.Log( "OnDestroy CustomGradientLRDisplay" );
		_instance = null;
	}

}
