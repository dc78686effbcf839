/*
 * On-screen marker for one chosen thing. It follows that thing, faces the in-game camera, spins
 * its sprite 30 degrees per second, and shows the thing's name and its distance from the player's
 * current creature.
 */
using Assets.Code;
using Assets.Code.Generic;
using Assets.Code.GameLogic;
using Assets.Code.Libaries.Generic;
using UnityEngine;
using Food = Assets.Code.Things.Food;

public class Target : MonoBehaviour
{

    /// <summary>
    /// Set in Awake; the most recently awakened marker wins.
    /// </summary>
    public static Target Instance;

    [SerializeField] private tk2dTextMesh distanceTextMesh;

    [SerializeField] private tk2dTextMesh nameTextMesh;

    [SerializeField] private Transform Sprite;

    [SerializeField] private Transform Arrow;

    private ActiveThing _thing;

    public ActiveThing Thing
    {
        get { return _thing; }
        set
        {
            if (_thing != value)
            {
                _thing = value;
                if (value != null)
                {
                    this.nameTextMesh.text = value.name;
                    this.gameObject.SetActive(true);
                    // Marker size is the thing's scale times 1.1 for food or 0.6 otherwise, for
                    // example 2.2 for food of scale 2. Negating x mirrors the marker.
                    this.transform.localScale = new Vector3(-1, 1, 1) * (_thing.Scale * (Thing is Food ? 1.1f : 0.6f));
                }
                else
                {
                    // Hiding the object also stops Update until a new thing is assigned.
                    this.gameObject.SetActive(false);
                }
            }
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if (Monosingleton<InGameCamera>.Instance != null)
            this.transform.LookAt(Monosingleton<InGameCamera>.Instance.transform);
        if (Thing != null)
        {
            this.transform.position = Thing.transform.position;
            Sprite.transform.localEulerAngles += new Vector3(0,0,30) * Time.deltaTime;
            if(PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity != null)
                this.distanceTextMesh.text = (((int)(Vector3.Distance(PlayerController.Instance.CurrentLivingEntity.transform.position, Thing.transform.position)*100))/100f).ToString() + "m";
        }
    }
}
