/*
 * Keeps a set of living entities together as one group component on its own GameObject. It tracks
 * a leader, a density that grows with member count, and a heading and center recomputed every
 * physics step. CreateGroup builds a group from two entities, and MergeGroups moves one group's
 * members into another and destroys the emptied one. Adding a member points that member's Group
 * back at this group. FixedUpdate averages the members, checks one member per step as a candidate
 * leader, and drops at most one null and one dead member per step through RemoveLivingEntity,
 * which destroys the group once it is empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Group {
    public class LivingEntityGroup : MonoBehaviour {
        public const int MAX = 7;
        /// <summary>
        /// With f1 at Scale 2 and f2 at Scale 3, f1 becomes leader first because Leader is null,
        /// then f2 replaces it since 3 &gt; 2; Density ends at 2 × 0.3 = 0.6.
        /// </summary>
        public static void CreateGroup( LivingEntity f1, LivingEntity f2 ) {
            var groupObject = new GameObject( "Group" );
            var g = groupObject.AddComponent<LivingEntityGroup>();
            g.AddLivingEntity( f1 );
            g.AddLivingEntity( f2 );
        }

        /// <summary>
        /// Each moved member's Group is repointed at f1 by AddLivingEntity, and f2's list is left
        /// as is before its GameObject is destroyed.
        /// </summary>
        public static void MergeGroups( LivingEntityGroup f1, LivingEntityGroup f2 ) {
            for ( var i = 0; i < f2._LivingEntityes.Count; i++ ) {
                if ( f2._LivingEntityes[ i ] != null ) {
                      f1.AddLivingEntity( f2._LivingEntityes[ i ] );
                }
            }
            Destroy( f2.gameObject );
        }


        public Formation Formation { get; set; }
        public LivingEntity Leader {
            get {
                return _leader;
            }
            set {
                _leader = value;
            } 
        }
        private LivingEntity _leader;
        /// <summary>
        /// Order matters: FixedUpdate walks it by index, and RemoveLivingEntity re-sorts it
        /// ascending by Scale.
        /// </summary>
        private List<LivingEntity> _LivingEntityes = new List<LivingEntity>();

        /// <summary>
        /// Round-robin index for the leader check, which covers one member per FixedUpdate.
        /// </summary>
        private int SingleTestPTR;
        private Nest _nest;
        public float DensityIntensity = 0.3f;


        /// <summary>
        /// Duplicates are not checked, so adding the same entity twice gives two entries. A
        /// strictly larger Scale is needed to take the lead, and a pinned leader is never replaced,
        /// even when it is null.
        /// </summary>
        public void AddLivingEntity( LivingEntity f ) {
            _LivingEntityes.Add( f );
            f.Group = this;
            if ( Leader == null || f.Scale > Leader.Scale ) {
                if ( !PermanentLeader ) {
                    Leader = f;
                }
            }
            Density = _LivingEntityes.Count * DensityIntensity;
        }
        /// <summary>
        /// Removes only the first matching entry. After a leader leaves, the list is sorted
        /// ascending and its last, largest member leads, whatever PermanentLeader says: scales 1,
        /// 4, 2 sort to 1, 2, 4, so Scale 4 leads.
        /// </summary>
        public void RemoveLivingEntity( LivingEntity f ) {
            _LivingEntityes.Remove( f );
            if ( _LivingEntityes.Count == 0 ) {
                Destroy( gameObject );
                return;
            }
            if ( f == Leader ) {
                _LivingEntityes.Sort( ( a, b ) => a.Scale.CompareTo( b.Scale ) );
                Leader = _LivingEntityes.Last();

            }
            Density = _LivingEntityes.Count * DensityIntensity;
        }

        /// <summary>
        /// A read-only wrapper over the live list, so later changes show through it.
        /// </summary>
        public ReadOnlyCollection<LivingEntity> LivingEntityes {
            get {
                return _LivingEntityes.AsReadOnly();
            }
        }
        public float Density { get; set; }


        void FixedUpdate() {
            Direction = Vector3.zero;
            Center = Vector3.zero;
            var nulls = false;
            var dead = false;
            for ( var i = 0; i < _LivingEntityes.Count; i++ ) {
                var member = _LivingEntityes[ i ];
                if ( member != null ) {
                    Direction += member.Forward;
                    Center += member.Position;
                    if ( member.Dead ) {
                        dead = true;
                    }
                }
                else {
                    nulls = true;
                }

            }
            // The sums are divided by the full count, nulls included, and then averaged with the
            // leader, giving the leader half the weight. Members at x=0 and x=4 with the leader at
            // 4 give a mean of 2, then (2+4)/2 = 3. Direction is not normalized.
            if ( Leader != null ) {
                Direction /= _LivingEntityes.Count;
                Direction += Leader.Forward;
                Direction /= 2;
                Center /= _LivingEntityes.Count;
                Center += Leader.Position;
                Center /= 2;
                if ( PermanentLeader ) {
                    Direction = Leader.Forward;
                    Center = Leader.Position;
                }
            }
            // A step that wraps the index does no check, so n members take n+1 steps per full
            // pass.
            if ( SingleTestPTR > _LivingEntityes.Count - 1 ) {
                SingleTestPTR = 0;
            }
            else {
                if ( !PermanentLeader ) {
                    var member = _LivingEntityes[ SingleTestPTR ];
                    if ( member != null && member.Scale > Leader.Scale ) {
                        Leader = member;
                    }
                }
                SingleTestPTR++;
            }


            // Only one null entry is removed per step.
            if ( nulls ) {
                RemoveLivingEntity( null );
            }


            // Only the first dead member is removed here, and any others are handled on later
            // steps.
            if ( dead ) {
                RemoveLivingEntity( _LivingEntityes.Find( entity => entity.Dead ) );
            }
        }

        public Vector3 Direction { get; private set; }
        public Vector3 Center { get; private set; }

        public bool PermanentLeader { get; set; }
    }
}
