/*
 * Meat that moves by itself without a Player: a ray cast downward now and then decides whether it
 * crawls along its own -right axis or sinks while drifting and turning. Update blends the Walk and
 * Swim animations from that grounded flag and scales swim speed by movement and size. A static
 * count tracks live shrimps.
 */
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Things.Foods;
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Foods
{
    public class Shrimp : Meat
    {
        public static int Amount = 0;
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Amount--;
        }

        protected override void Start()
        {
            base.Start();
            Amount++;
            Animation = GetComponent<Animation>();
        }

        private Animation Animation;
        private float updateTime;
        private bool _isGrounded;
        protected override void Update()
        {
            base.Update();
            updateTime += Time.deltaTime;
            if (updateTime > .1f)
            {
                if (Dead)
                {
                    Animation.Stop();
                    return;
                }
                // Example: Magnitude 1 and Scale 1 give speed 1.5 and a Swim clip speed of 0.5 +
                // 1.5 / 3 = 1.0.
                float speed = 0.5f + Magnitude;
                Animation.Blend("Walk", _isGrounded ? 1 : 0);
                Animation.Blend("Swim", _isGrounded ? 0 : 1);
                Animation["Swim"].speed = 0.5f + speed / (3 *Scale);
                // Takes off 0.2 after a 0.1 threshold: a timer of 0.12 becomes -0.08, so the next
                // pass waits until it climbs past 0.1 again.
                updateTime -= .2f;
            }
        }
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!Player.Exists)
            {
                // Range(0, 100) yields 0 to 99, so the grounded test runs on about 4 of every 100
                // physics steps, and the flag holds its value in between.
                if (Random.Range(0, 100) > 95)
                {
                    RaycastHit hit;
                    // Only colliders on layer 8 count; the ray reaches 0.5 + 0.5 * Scale, which is
                    // 1 unit at Scale 1.
                    if (Physics.Raycast(new Ray(transform.position, transform.up*-1), out hit, 0.5f + 0.5f*Scale, 1 << 8))
                    {
                        _isGrounded = true;
                    }
                    else
                    {
                        _isGrounded = false;
                    }
                }
                
                if (_isGrounded)
                {
                    rigidbody.AddForce(transform.right*-0.2f*Gameplay.Speed, ForceMode.VelocityChange);
                }
                else
                {
                    rigidbody.AddForce((transform.right*-0.1f + Vector3.down*0.2f)*Gameplay.Speed, ForceMode.VelocityChange);
                    rigidbody.AddTorque(Vector3.forward);
                }
            }
        }
    }
}
