/*
 * Shows the player's passive value as a bar scaled to the editor width, hiding the bar when the
 * value is tiny. The whole object is turned off when no PlayerController exists.
 */
using Assets.Code;
using Assets.Code.Generic;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using Assets.Code.UI;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

public class MyPassive : MonoBehaviour
{
    public tk2dSlicedSprite slided;
    public tk2dTextMesh _label;
    Vector2 maxTile;

    public static MyPassive Instance;
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        maxTile = slided.dimensions;
    }

    // Update is called once per frame
    void Update ()
	{
	    if (PlayerController.Instance != null)
	    {
	        var liv = PlayerController.Instance.CurrentLivingEntity;

	        if (liv != null)
	        {
	            // Values of 0.03 or below hide the sprite, but its width is still updated.
	            slided.gameObject.SetActive(liv.PassiveValue > 0.03f);
                slided.dimensions = new Vector2(liv.PassiveValue / 1 * maxTile.x, maxTile.y);
            }
        }
	    else
	    {
	        // After this the object's Update stops running, so the bar does not return on its own
	        // when a PlayerController appears.
	        gameObject.SetActive(false);
	    }
    }
}
