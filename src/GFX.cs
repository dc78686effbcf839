/*
 * Indexes every GameObject under Resources "Effects" by name on Awake and instantiates them by
 * name. An unknown name throws KeyNotFoundException, and duplicate names make Awake throw.
 */
using System.Collections.Generic;
using Assets.Code.Generic;
using UnityEngine;

public class GFX : Monosingleton<GFX>
{

    private Dictionary<string, GameObject> _resources;
    protected override void Awake()
    {
        base.Awake();

        _resources = new Dictionary<string, GameObject>();
        
        foreach (var effect in Resources.LoadAll<GameObject>("Effects"))
        {
            _resources.Add(effect.name, effect);
        }
    }

    public GameObject Spawn(string name, Vector3 position, Quaternion  direction )
    {
        
        return Instantiate(_resources[name], position, direction) as GameObject;
    }


    /// <summary>
    /// The direction is read as Euler angles in degrees rather than as a facing vector, and the
    /// spawned object is not returned.
    /// </summary>
    public void Spawn(string name, Vector3 position, Vector3 direction)
    {
  
        Spawn(name, position, Quaternion.Euler(direction));
    }

}
