/*
 * Egg that holds a LivingEntity until it hatches. Assigning Entity disables the entity, stuns it,
 * makes it kinematic and parents it at the egg's center. Each frame the egg grows. Once its scale
 * passes the entity's scale, the entity is released into the map root and the egg removes itself.
 */
using Assets.Code;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Maps;
using Assets.Code.Things;
using UnityEngine;

public class EggSphere : ActiveThing
{
    private LivingEntity _entity;

    public LivingEntity Entity
    {
        get { return _entity; }
        // The value must not be null, since it is used right away.
        set
        {
            _entity = value;
            _entity.enabled = false;
            _entity.Stunned = true;
            var myCollider = GetComponent<Collider>();
            // Stops the held entity's colliders from hitting the egg's own collider.
            foreach (var collider in _entity.GetComponentsInChildren<Collider>())
            {
                Physics.IgnoreCollision(collider, myCollider);
            }
            _entity.rigidbody.isKinematic = true;
            _entity.transform.parent = transform;
            _entity.transform.localPosition = Vector3.zero;
            _entity.transform.localRotation = Quaternion.identity;
            _entity.transform.localScale = Vector3.one;
        }
    }

    public float TimeRatio = 0.2f;
    public float Magnitude
    {
        get;
        set;
    }

    protected override void Update()
    {
        if (Entity != null)
        {
            // Grows by TimeRatio per second. At 0.2, an egg starting from 0 hatches an entity of
            // scale 1 after about 5 seconds.
            Scale += Time.deltaTime*TimeRatio;
            Entity.transform.localPosition = Vector3.zero;
            Entity.transform.localRotation = Quaternion.identity;
            
            if (Scale > Entity.Scale)
            {
                Entity.enabled = true;
                Entity.rigidbody.isKinematic = false;
                Entity.transform.parent = Map.Instance.Root.transform;
                // Fish get the hatch point as their home.
                if (Entity is Fish)
                {
                    Entity.Home = transform.position;
                }
                _entity.Stunned = false;
                Remove();
            }
        }
    }
}
