/*
 * Floating text label that moves to Target while shrinking to nothing over 0.75 + Time seconds,
 * then destroys itself. Time and Target must be set before Start runs.
 */
using UnityEngine;

public class BonusLabel : MonoBehaviour
{
    public tk2dTextMesh Mesh;

    private string _text;

    private float _size;

    private Color _color;

    public Color Color
    {
        get { return this._color; }
        // These setters push values straight to the mesh.
        set { this._color = value; Mesh.color = value; }
    }

    public string Text
    {
        get { return this._text; }
        set { this._text = value; this.Mesh.text = value; }
    }

    public float Scale
    {
        // Multiplies instead of setting, so each assignment compounds the mesh scale.
        set { Mesh.scale *= value; }
    }

    public float Time { get; set; }

    public Vector3 Target { get; set; }

    private void Start()
    {
        this.StartCoroutine(Ease._Vector3(this.transform.position, this.Target, 0.75f + this.Time, EaseType.InOut, (v) => { this.transform.position = v; }));
        this.StartCoroutine(Ease._Vector3(this.transform.localScale, Vector3.zero, 0.75f + this.Time, EaseType.InOut, (v) => { this.transform.localScale = v; }, () =>
        {
            Destroy(this.gameObject);
        }));
    }
}
