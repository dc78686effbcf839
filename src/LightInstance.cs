using UnityEngine;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

public class LightInstance : MonoBehaviour {
    void Start() {

        // Lights stay on for quality above 0, at start and on later changes.
        gameObject.SetActive( Graphics.Quality > 0 );
        Graphics.OnQualityChange += QualityChange;
    }

    private void QualityChange( int quality ) {
        gameObject.SetActive( quality>0 );
    }

    void OnDestroy() {
        // Unsubscribes so the static event does not call into a destroyed object.
        Graphics.OnQualityChange -= QualityChange;
    }
}
