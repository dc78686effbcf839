using UnityEngine;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

public class LightInstance : MonoBehaviour {
    void Start() {

        // At start lights stay on for quality above 0, but later changes need quality above 1.
        gameObject.SetActive( Graphics.Quality > 0 );
        Graphics.OnQualityChange += QualityCHange;
    }

    private void QualityCHange( int obj ) {
        gameObject.SetActive( obj>1 );
    }

    void OnDestroy() {
        // Unsubscribes so the static event does not call into a destroyed object.
        Graphics.OnQualityChange -= QualityCHange;
    }
}
