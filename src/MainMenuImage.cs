/*
 * Crossfades the main-menu image's child sprites, showing one at a time and moving to the next
 * after 7 seconds of unscaled time. All of them are tinted toward Dark while the middle panel is
 * open and toward Light otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuImage : MonoBehaviour
{
    private tk2dCameraAnchor anchor;
    public Color Dark;

    public Color Light;
    private float time;
    private int selected;

    // Use this for initialization
    private void Start()
    {
        this.Sprites = new List<SpriteRenderer>();
        this.anchor = this.GetComponent<tk2dCameraAnchor>();

        Sprites.AddRange(GetComponentsInChildren<SpriteRenderer>());
    }

    private List<SpriteRenderer> Sprites;

    private void Update()
    {
        bool menu = Assets.Code.UI.Button.MiddlePanelOpened;

        for (int a = 0; a < Sprites.Count; a++)
        {
            Color c = Sprites[a].color;
            Color color = Color.Lerp(c, menu ? Dark : Light, Time.unscaledDeltaTime * 4);
            c.r = color.r;
            c.g = color.g;
            c.b = color.b;

            // Alpha moves linearly at 4 per second, so a full fade takes a quarter second. The
            // tint is copied channel by channel so it leaves alpha alone.
            c.a = Mathf.MoveTowards(c.a, a == selected ? 1 : 0, Time.unscaledDeltaTime * 4);
            Sprites[a].color = c;
        }

        time += Time.unscaledDeltaTime;
        if (time > 7)
        {
            time = 0;

            selected++;
            if (selected >= Sprites.Count)
            {
                selected = 0;
            }
        }
    }
}
