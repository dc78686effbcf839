/*
 * Server-side spawner that keeps NPC populations topped up. Start copies the spawn bounds from a
 * FoodGenerator on the same object and disables the component when a Player singleton exists.
 * Otherwise it loads the egg prefab and every LivingEntity prefab under NPCS and starts
 * CheckAndSpawn. That loop walks the prefabs and spawns one whenever its tracked count in
 * LivingEntity.FishAmountList is below its maximum. It spawns either at a random terrain point or
 * near a registered spawn point, and the static Spawn applies starting scale, level and home.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Libaries.Generic;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net;

namespace Assets.Code.Maps
{
    public class NpcGenerator : MonoBehaviour
    {
        public bool SpawnNPCs = true;
        private float Range;
        /// <summary>
        /// Static so the static Spawn can create eggs; it is set only by Start.
        /// </summary>
        public static EggSphere Egg;
        public List<LivingEntity> Fishes;
        public bool SpawnAllRandom;

        private Vector3 StartVector;
        private Vector3 EndVector;

        void Start()
        {
            // Both settings singletons are created before either is read here or in Spawn.
            JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Create();
            JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Create();
            var foodGenerator = GetComponent<FoodGenerator>();
            StartVector = foodGenerator.StartVector;
            EndVector = foodGenerator.EndVector;

            if (Monosingleton<GameLogic.Net.Player>.Exists)
            {
                // With a Player singleton present, nothing is loaded or spawned.
                enabled = false; return;
            }
            Range = Map.Instance.Root._size.x;
            Egg = Resources.Load<EggSphere>("NPCS/EggSphere");
            Fishes = new List<LivingEntity>(Resources.LoadAll<LivingEntity>("NPCS"));

            if (SpawnNPCs)
            {
                StartCoroutine(CheckAndSpawn());
            }
        }

        IEnumerator CheckAndSpawn()
        {
            // First check after 2 seconds, then continuous passes.
            yield return new WaitForSeconds(2.0f);
            while (true)
            {
                // While spawning is off, the flag is polled once a second.
                while (!SpawnNPCs)
                {
                    yield return new WaitForSeconds(1.0f);
                }
                yield return new WaitForSeconds(0.01f);


                foreach (var fish in Fishes)
                {
                    // Each prefab costs at least 0.01 s, so a pass spawns at most one of each
                    // prefab.
                    yield return new WaitForSeconds(0.01f);
                    if (GameLogic.Net.Server.Active)
                    {
                        // The server settings gate bots, and bosses separately, only while
                        // GameLogic.Net.Server.Active is true.
                        if(!JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Instance[ServerSettings.B.AllowBots])
                            continue;
                        if (fish.IsBoss && !JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Instance[ServerSettings.B.EnableBosses])
                            continue;
                    }

                    // Counts are keyed by prefab name and start at 0; this loop only reads them
                    // and never raises them.
                    if (!LivingEntity.FishAmountList.ContainsKey(fish.name))
                        LivingEntity.FishAmountList.Add(fish.name, 0);

                    if (LivingEntity.FishAmountList[fish.name] < (int)fish.GetMaxCount())
                    {
                        Spawn(fish);
                    }
                }
            }
        }

        public LivingEntity Spawn(LivingEntity fish)
        {
            // SpawnAllRandom takes priority; otherwise the prefab needs entries in ActiveSpawns,
            // and without them the result is null.
            if (SpawnAllRandom)
            {
                return SpawnRandom(fish);
            }
            else if (Map.Instance.ActiveSpawns.ContainsKey(fish))
            {
                return SpawnStatic(fish);
            }
            return null;
        }


        LivingEntity SpawnStatic(LivingEntity fish)
        {
            var spps = Map.Instance.ActiveSpawns[fish];
            var spp = spps[UnityEngine.Random.Range(0, spps.Count)];

            Vector3 pos = spp.transform.position;
            // Each axis is offset by up to range*0.7, e.g. range 10 gives up to 7 either way.
            pos += new Vector3(UnityEngine.Random.Range(-spp.range, spp.range),
                               UnityEngine.Random.Range(-spp.range, spp.range),
                               UnityEngine.Random.Range(-spp.range, spp.range)) * 0.7f;

            return Spawn(fish, pos);
        }

        public LivingEntity SpawnRandom(LivingEntity fish)
        {
            RaycastHit hit = GetRandomTerrainSpawn();
            // Adding the normal lifts the spawn one unit off the surface along its slope.
            return Spawn(fish, hit.point + hit.normal);
        }

        public RaycastHit GetRandomTerrainSpawn()
        {
            // In edit mode Start has not run, so the bounds are read from FoodGenerator here.
            if (!Application.isPlaying)
            {
                var foodGenerator = GetComponent<FoodGenerator>();
                StartVector = foodGenerator.StartVector;
                EndVector = foodGenerator.EndVector;
            }
            RaycastHit hit;
            // Rays start at height 10 and go 500 units down, hitting only layer 8.
            Physics.Raycast(new Vector3(UnityEngine.Random.Range(StartVector.x, EndVector.x), 10, UnityEngine.Random.Range(StartVector.z, EndVector.z)), Vector3.down, out hit, 500, 1 << 8);
            // Up to 101 rays in all; if every one misses, the returned hit has no collider and a
            // zero point.
            for (int i = 0; hit.collider == null && i < 100; i++)
            {
                Physics.Raycast(new Vector3(UnityEngine.Random.Range(StartVector.x, EndVector.x), 10, UnityEngine.Random.Range(StartVector.z, EndVector.z)), Vector3.down, out hit, 500, 1 << 8);
            }
            return hit;
        }

        public static LivingEntity Spawn(LivingEntity fish, Vector3 pos, bool withEgg = false)
        {
            // The random Euler angles lie within one degree on x and z, so the tilt is slight.
            var entity = (GameObject.Instantiate(fish.gameObject, pos, Quaternion.Euler(new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)))) as GameObject).GetComponent<LivingEntity>();
            // Either way level starts at 1; the StartFromTiny setting only chooses between
            // StartScale and the prefab's MinSize.
            if (JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance[Gameplay.B.StartFromTiny])
            {
                entity.Scale = JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance[Gameplay.F.StartScale];
                entity.Level = 1;
            }
            else
            {
                entity.Scale = entity.MinSize;
                entity.Level = 1;
            }

            if (withEgg)
            {
                // The egg is created at the same spot and linked to the entity.
                var egg = (GameObject.Instantiate(Egg.gameObject, pos, Quaternion.identity) as GameObject).GetComponent<EggSphere>();
                egg.Entity = entity;
            }
            // Home is the exact spawn point, not a point near it.
            entity.Home = pos;
            return entity;
        }
    }
}
