/*
 * A trigger volume that kills any living entity entering it and schedules every ActiveThing on an
 * entering rigidbody for destruction.
 */
using Assets.Code;
using UnityEngine;

public class Killzone : MonoBehaviour {
    private void OnTriggerEnter( Collider other ) {
        if ( other.attachedRigidbody == null ) {
            return;
        }
        var thing = other.attachedRigidbody.GetComponent<ActiveThing>();
        if ( thing != null ) {
            var entity = thing as LivingEntity;
            if ( entity != null ) {
                // Damage of 110% of current health exceeds what remains.
                entity.TakeDamage( entity.Health * 1.1f, entity );
            }
            thing.DestroySelf( 5 );
        }
    }
}
