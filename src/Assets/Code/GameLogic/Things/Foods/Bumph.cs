/*
 * Food that, without a Player, can hold itself with a spring joint anchored 0.15 units behind its
 * origin, and keeps a static count of live instances that is raised in Start and lowered in
 * OnDestroy. Setting Scale resizes the object uniformly and scales the joint anchor with it.
 */
using Assets.Code.GameLogic.Net;
using Assets.Code.Things;
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Foods
{
    public class Bumph : Food
    {
        public bool CreateJoint;

        private SpringJoint joint;

        public static int Amount = 0;

        protected override void Awake()
        {
            base.Awake();
            if (!Player.Exists)
            {
                if (CreateJoint)
                {
                    // The joint gives way when a force or torque above 12 acts on it.
                    joint = gameObject.AddComponent<SpringJoint>();
                    joint.spring = 200;
                    joint.damper = 1;
                    joint.minDistance = 0.01f;
                    joint.maxDistance = 0.05f;
                    joint.breakForce = 12;
                    joint.breakTorque = 12;
                    joint.anchor = new Vector3(0,0,-.15f);
                }
            }
        }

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
                _scale = value;
                transform.localScale = Vector3.one*_scale;
                if (!Player.Exists)
                {
                    if (joint != null)
                    {
                        if (CreateJoint)
                        {
                            // The anchor follows size: at Scale 2 it sits at (0, 0, -0.3).
                            joint.anchor = new Vector3(0, 0, -.15f) * _scale;
                        }
                    }
                }
            }
        }
    }
}
