/*
 * Mouth-area sensor for a LivingEntity. Each physics step it sweeps a sphere forward and lists the
 * hit bodies' ActiveThings in thingsIn. The sphere collider only supplies the size: its radius is
 * read once, scaled by 1.2, and the collider is then disabled. In the editor it just keeps Main
 * pointed at the parent entity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Things.Extensions
{
    [ExecuteInEditMode]
    public class Eater : MonoBehaviour
    {
        public LivingEntity Main;

        private float radius;
        public float Radius
        {
            get { return radius; }
        }
        /// <summary>
        /// World x scale, refreshed whenever Main raises OnScale.
        /// </summary>
        private float scale;
                

        /// <summary>
        /// Rebuilt every FixedUpdate, so it reflects only the latest sweep.
        /// </summary>
        public List<ActiveThing> thingsIn = new List<ActiveThing>(10);

        private void Start()
        {
            if (Application.isPlaying)
            {
                RecalculateScale(0);
                Main.OnScale += RecalculateScale;
                // Main must be set before play starts, since its OnScale event is subscribed here.
                radius = GetComponent<SphereCollider>().radius;
                radius *= 1.2f;
                GetComponent<SphereCollider>().enabled = false;
            }
        }

        private void RecalculateScale(float f)
        {
            scale = transform.lossyScale.x;
        }

        private void FixedUpdate()
        {
            if (!Application.isPlaying)
            {
                Main = GetComponentInParent<LivingEntity>();
            }
            else
            {
                thingsIn.Clear();
                // The sphere radius is radius*scale and the cast distance is 1.5 times that, along
                // Main's local forward, on layer 10 only (mask 1024). A collider radius of 0.5
                // gives 0.6, so at scale 2 the cast is 1.2 wide over 1.8.
                RaycastHit[] hits = Physics.SphereCastAll(transform.position, radius * scale, Main.transform.localRotation * Vector3.forward, radius * scale * 1.5f, 1024);
                for (int i = 0; i < hits.Length; i++)
                {
                    Rigidbody rig = hits[i].rigidbody;
                    if (rig != null)
                    {
                        // A body without an ActiveThing yields null, which is still added because
                        // it differs from Main.
                        var thing = rig.GetComponent<ActiveThing>();
                        if (thing != Main)
                        {
                            thingsIn.Add(thing);
                        }
                    }
                }
            }
            
        }
    }
}
