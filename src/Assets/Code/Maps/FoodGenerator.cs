/*
 * Keeps the map's food populations topped up whenever no Player exists. Every 0.1 seconds, each
 * food type's global Amount is compared with its target, and at most one of each type is spawned
 * per tick. A spawn point is found by raycasting down from a random spot inside the box between
 * StartVector and EndVector. A random prefab from that type's list is placed there with a random
 * scale between its MinSize and MaxSize. The plankton target is fixed, while the other targets are
 * multiplied by the server's FoodAmount on an active server, or by 0.66 otherwise.
 */
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Things.Insects;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using UnityEngine;

using System.Collections;
using System.Collections.Generic;


namespace Assets.Code.Maps
{
    public class FoodGenerator : MonoBehaviour
    {
        float Range;
        public int PlanctonAmount = 10;
        public int ShrimpAmount = 10;
        public int BumphAmount  = 30;
        public int InsectAmount;
        public List<Food> PlanctonList;
        public List<Bumph> BumphList;
        public List<Shrimp> ShrimpList;
        public List<Insect> InsectList;


        public Vector3 StartVector;
        public Vector3 EndVector;

        void Start()
        {
            // When a Player exists, the generator disables itself and spawns nothing.
            if (Player.Exists)
            {
                enabled = false;
                return;
            }
            
            
            Range = Map.Instance.Root._size.x;
            // The insect list loaded from Resources "Food" replaces whatever list was set in the
            // inspector.
            InsectList = new List<Insect>(Resources.LoadAll<Insect>("Food"));
     
            StartCoroutine(CheckAndSpawn());

        }


        IEnumerator CheckAndSpawn()
        {
            while (true)
            {
                // The wait comes first, so the first spawn happens 0.1 seconds after Start.
                yield return new WaitForSeconds(0.1f);

                if (Plancton.Amount < PlanctonAmount)
                {
                    RaycastHit hit;
                    // The ray starts at height 0 and reaches 500 units down, restricted to one
                    // layer mask. Only surfaces between y 0 and -500 are found.
                    Physics.Raycast(new Vector3(Random.Range(StartVector.x,EndVector.x),0f,Random.Range(StartVector.z,EndVector.z ) ), Vector3.down, out hit, 500f, 256);
                    // On a miss, nothing spawns this tick and a new random point is tried on the
                    // next one.
                    if (hit.collider != null)
                    {
                        // Plankton is placed 5 units above the hit point, upright.
                        var f = (Instantiate(PlanctonList[Random.Range(0, PlanctonList.Count)].gameObject, hit.point + Vector3.up * 5, Quaternion.identity) as GameObject).GetComponent<Food>();
                        f.Scale = Random.Range(f.MinSize, f.MaxSize);

                    }
                }
                // With BumphAmount 30 and no server, the target is 19.8, so spawning continues
                // while Amount is below it and stops at 20.
                if (Bumph.Amount < BumphAmount * (Server.Active ?  ServerSettings.Instance[ServerSettings.F.FoodAmount] : 0.66f))
                {
                    RaycastHit hit;
                    Physics.Raycast(new Vector3(Random.Range(StartVector.x, EndVector.x), 0f, Random.Range(StartVector.z, EndVector.z)), Vector3.down, out hit, 500f, 256);
                    if (hit.collider != null)
                    {
                        // Bumph is offset a seventh of a unit off the surface, with its forward
                        // axis along the surface normal.
                        var f = (Instantiate(BumphList[Random.Range(0, BumphList.Count)].gameObject, hit.point + hit.normal / 7f, Quaternion.LookRotation(hit.normal)) as GameObject).GetComponent<Food>();
                        f.Scale = Random.Range(f.MinSize, f.MaxSize);

                    }
                }

                if (Shrimp.Amount < ShrimpAmount * (Server.Active ?  ServerSettings.Instance[ServerSettings.F.FoodAmount] : 0.66f))
                {
                    RaycastHit hit;
                    Physics.Raycast(new Vector3(Random.Range(StartVector.x, EndVector.x), 0f, Random.Range(StartVector.z, EndVector.z)), Vector3.down, out hit, 500f, 256);
                    if (hit.collider != null)
                    {
                        // Shrimp is placed one unit out along the surface normal.
                        var f = (Instantiate(ShrimpList[Random.Range(0, ShrimpList.Count)].gameObject, hit.point + hit.normal, Quaternion.identity) as GameObject).GetComponent<Food>();
                        f.Scale = Random.Range(f.MinSize, f.MaxSize);

                    }
                }

                // InsectAmount defaults to 0, so insects spawn only when it is set above zero.
                if (Insect.Amount < InsectAmount * (Server.Active ?  ServerSettings.Instance[ServerSettings.F.FoodAmount] : 0.66f))
                {
                    RaycastHit hit;
                    Physics.Raycast(new Vector3(Random.Range(StartVector.x, EndVector.x), 0f, Random.Range(StartVector.z, EndVector.z)), Vector3.down, out hit, 500f, 256);
                    if (hit.collider != null)
                    {
                        // Only the hit's x and z are used, and insects are always placed 2 units
                        // above ActiveThing.WaterLevel, whatever the ground height.
                        var f = (Instantiate(InsectList[Random.Range(0, InsectList.Count)].gameObject, new Vector3(hit.point.x,ActiveThing.WaterLevel + 2f,hit.point.z), Quaternion.identity) as GameObject).GetComponent<Insect>();
                        f.Scale = Random.Range(f.MinSize, f.MaxSize);

                    }
                }

            }
        }

        void OnDrawGizmos()
        { 
            // Draws the spawn box in the editor, centred between the two corners.
            Gizmos.DrawWireCube((StartVector + EndVector)/2f, EndVector - StartVector);
        }

    }


}
