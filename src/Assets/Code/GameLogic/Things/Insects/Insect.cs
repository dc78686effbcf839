/*
 * An edible insect that wanders around the point where it started, using a two-state idle/fly
 * machine driven by chance each physics step. The static Amount counts live instances through
 * Awake and OnDestroy. The machine runs only when nothing has bitten it and no networked player
 * exists. ApplyGravity is overridden to do nothing, so the small downward push while idle is the
 * only gravity-like force this class applies.
 */
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.Insects {
    public class Insect : Assets.Code.Things.Foods.Meat {
        /// <summary>
        /// Fly is the enum's zero value, so an insect starts in Fly unless set otherwise.
        /// </summary>
        public Act act;
        private Animation _animation;
        /// <summary>
        /// Captured in Start, and Fly steers back toward it.
        /// </summary>
        public Vector3 spawn;
        public enum Act {
            Fly,
            Idle
        }

        public static int Amount = 0;
        protected override void Awake() {
            base.Awake();
            Amount++;
        }
        protected override void OnDestroy() {
            base.OnDestroy();
            Amount--;
        }

        protected override void Start() {
            base.Start();
            spawn = transform.position;
            _animation = GetComponent<Animation>();
        }

        protected override void FixedUpdate() {
            base.FixedUpdate();
            // Any bite stops all of the insect's own movement.
            if ( Bitten.Count > 0 ) {
                return;
            }


            if ( !Code.GameLogic.Net.Player.Exists ) {

                // Below 0.1 above water level, velocity is zeroed every step.
                isAboveWaterLevel = transform.position.y > ActiveThing.WaterLevel + 0.1f;
                if ( !isAboveWaterLevel ) {
                    rigidbody.velocity = Vector3.zero;
                }

                switch ( act ) {
                    case Act.Idle:
                        _animation.Blend( "Fly", 0 );
                        _animation.Blend( "Idle", 1 );
                        if ( isAboveWaterLevel && rigidbody != null ) {
                            rigidbody.AddForce( Vector3.down / 8, ForceMode.VelocityChange );
                        }
                        if ( Random.Range( 0, 100 ) > 98 ) {
                            act = Act.Fly;
                        }
                        break;
                    case Act.Fly:

                        _animation.Blend( "Idle", 0 );
                        _animation.Blend( "Fly", 1 );
                        // Heading home plus a sideways 0.3 makes it circle. With a 0.02 step, each
                        // push adds 0.04 velocity along r.
                        var r = ( spawn - transform.position ).normalized + transform.right * 0.3f;
                        rigidbody.AddForce( r * Time.fixedDeltaTime * 2, ForceMode.VelocityChange );


                        // Values 91 to 99 pass, a 9% chance of a random yaw spin.
                        if ( Random.Range( 0, 100 ) > 90 ) {
                            rigidbody.AddTorque( Vector3.up * Random.Range( -1f, 1f ), ForceMode.VelocityChange );
                        }
                        if ( Random.Range( 0, 100 ) > 98 ) {
                            act = Act.Idle;
                        }

                        break;
                }
            }
        }
        protected override void ApplyGravity() { }
    }
}
