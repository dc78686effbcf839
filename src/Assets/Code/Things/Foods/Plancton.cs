/*
 * Plankton cloud whose size drives its particle emission. Living entities that eat plankton drain
 * it by touching its trigger and gain a third of the amount taken as experience. A static count
 * tracks live clouds.
 */
using System;
using Assets.Code.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets.Code.Things.Foods
{
    public class Plancton : Food 
    {
        public static int Amount = 0;


        protected override void Start()
        {
            base.Start();
            Amount++;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Amount--;
        }

        public override float Scale
        {
            get { return _scale; }
            set
            {
                // Clamped to MinSize..MaxSize; emission rate and particle lifetime are both 10 *
                // scale, so a scale of 0.5 gives 5.
                _scale = Mathf.Clamp(value, MinSize, MaxSize);
                _particleSystem =  GetComponent<ParticleSystem>();
                _particleSystem.emissionRate = 10*_scale;
                _particleSystem.startLifetime = 10*_scale;
            }
        }
        ParticleSystem _particleSystem;
        private void OnTriggerEnter(Collider other)
        {
            if (other.attachedRigidbody == null) return;
            LivingEntity entity = other.attachedRigidbody.GetComponent<LivingEntity>();
            if (entity != null)
            {
                if (entity.EatsPlancton)
                {
                    // Example: an entity of Scale 2 moving at 5 takes 0.05 + 0.1 = 0.15 and gains
                    // 0.05 experience; the amount taken never exceeds the remaining scale.
                    float absorb = Mathf.Clamp(0.05f + entity.Scale*entity.rigidbody.velocity.magnitude/100, 0f, _scale);
                    entity.Experience += absorb/3f;
                    Scale -= absorb;
                }
            }
        }
    }
}
