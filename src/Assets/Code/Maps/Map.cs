/*
 * Keeps the active map's state as a static Instance and sets it on Awake, where play mode also
 * creates any missing global managers, groups NPC spawns by fish for the current game mode and
 * encloses the area with four box colliders. Every thing lives in a fixed 4096-slot array, and its
 * slot index is its ID. Add and Remove manage locally created things and raise OnAdd and OnRemove.
 * The NET methods create and destroy things at IDs chosen by the server. NETRequestThing asks the
 * server for an ID, with a two-second cooldown per ID that Update counts down.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Generic;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries.Generic;
using Assets.Code.UI;
using Assets.Code.UI.Settings;
using UnityEngine;

namespace Assets.Code.Maps
{
    /// <summary> Components and data of a maps </summary>
    [ExecuteInEditMode]
    public class Map : MonoBehaviour
    {
        /// <summary>
        /// Its _size is read in CreateManagers to size the boundary colliders, so Root must be
        /// assigned before Awake runs in play mode.
        /// </summary>
        public MapQuadTree Root;

        public Light Sun;

        public List<NPCSpawn> NpcSpawns;

        /// <summary> Environment settings </summary>
        public Color FogColor;

        public Color WaterColor;

        /// <summary> Map Settings </summary>
        [Range(0.66f, 50f)]
        public float FishAmount = 1f;

        [Range(0.66f, 5f)]
        public float FogDensity = 1f;

        public bool IsKoridor;

        public Transform StartCameraRoot;

        /// <summary>
        /// A null slot is free; a filled slot's index equals that thing's ID, for things placed by
        /// Add and by NETInstanceThing alike.
        /// </summary>
        [SerializeField]
        Thing[] _things = new Thing[4096];
        /// <summary>
        /// Per-ID request cooldowns in seconds, one for each slot of _things.
        /// </summary>
        float[] _NETRequestedThings = new float[4096];

        /// <summary> Lightweight activecomponent list </summary>
        public List<ActiveThing> ActiveThings = new List<ActiveThing>();

        /// <summary> Event of adding a thing </summary>
        public event Action<Thing> OnAdd;

        /// <summary> Event of removing a thing </summary>
        public event Action<Thing> OnRemove;

        /// <summary> Returns the current and active map </summary>
        public static Map Instance { get; private set; }

        /// <summary>
        /// Returns true if the client is controlling the NPC spawns
        /// </summary>
        public bool isHosting { get; set; }
        /// <summary> Returns all the things currently in the scene </summary>
        public Thing[] Things
        {
            get { return this._things; }
        }

        /// <summary>
        /// Stays null in edit mode, because CreateManagers returns before building it.
        /// </summary>
        [HideInInspector]
        public Dictionary<LivingEntity, List<NPCSpawn>> ActiveSpawns { get; private set; }

        void Awake()
        {
            this.CreateManagers();
        }

        void CreateManagers()
        {
            // Set before the play-mode check, so Instance also points at this map in the editor.
            Instance = this;
            // Returning here keeps edit-mode Awake calls from creating managers or adding another
            // four colliders to Root each time.
            if (Application.isPlaying == false)
            {
                return;
            }

            // Create basic managers
            if (Monosingleton<InGameCamera>.Exists == false)
            {
                Monosingleton<InGameCamera>.Create();
            }
            if (Monosingleton<UICamera>.Exists == false)
            {
                Monosingleton<UICamera>.Create();
            }
            if (Monosingleton<Controls>.Exists == false)
            {
                Monosingleton<Controls>.Create();
            }
            if (Monosingleton<GFX>.Exists == false)
            {
                Monosingleton<GFX>.Create();
            }
            if (JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Exists == false)
            {
                JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Create();
            }
            if (JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Exists == false)
            {
                JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Create();
            }
            if (Monosingleton<Audiomanager>.Exists == false)
            {
                Monosingleton<Audiomanager>.Create();
            }

            // Index the npc spawns, and cache them
            this.ActiveSpawns = new Dictionary<LivingEntity, List<NPCSpawn>>();
            // NpcSpawns itself must not be null in play mode; null entries are skipped.
            foreach (NPCSpawn spawn in this.NpcSpawns)
            {
                if (spawn == null)
                {
                    continue;
                }

                // A spawn with Mode None counts in every game mode; any other spawn counts only
                // when its Mode equals the current Gameplay GameMode.
                if (spawn.Mode != Gameplay.Mode.None && spawn.Mode != JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.GameMode)
                {
                    continue;
                }

                // Spawns sharing the same fish end up in one list under that key.
                if (!this.ActiveSpawns.ContainsKey(spawn.fish))
                {
                    this.ActiveSpawns.Add(spawn.fish, new List<NPCSpawn>());
                }

                this.ActiveSpawns[spawn.fish].Add(spawn);
            }

            Vector2 size = Root._size;

            // Create colliders
            BoxCollider colliderB = Root.gameObject.AddComponent<BoxCollider>();
            // With a size of (100, 80), this box spans x -100 to 100 and z -80 to 0. With the left
            // (x -100 to 0), right (x 100 to 200) and far (z 80 to 160) boxes, it walls in the
            // rectangle x 0 to 100, z 0 to 80 in Root's local space, 200 units tall around y 0.
            colliderB.size = new Vector3(size.x * 2f, 200, size.y);
            colliderB.center = new Vector3(0f, 0f, -size.y / 2);

            BoxCollider colliderL = Root.gameObject.AddComponent<BoxCollider>();
            colliderL.size = new Vector3(size.x, 200, size.y * 2f);
            colliderL.center = new Vector3(-size.x / 2, 0f, 0f);

            BoxCollider colliderR = Root.gameObject.AddComponent<BoxCollider>();
            colliderR.size = new Vector3(size.x, 200, size.y * 2f);
            colliderR.center = new Vector3(((size.x + size.x / 2)), 0, 0f);

            BoxCollider colliderF = Root.gameObject.AddComponent<BoxCollider>();
            colliderF.size = new Vector3(size.x * 2f, 200, size.y);
            colliderF.center = new Vector3(size.x / 2f, 0f, (size.y + size.y / 2f));
        }



        /// <summary>
        /// Scans for the first free slot and uses its index as the ID, then raises OnAdd before
        /// adding the thing to ActiveThings.
        /// </summary>
        public void Add(Thing thing)
        {
            int id = -1;
            for (int i = 0; i < this._things.Length; i++)
            {
                if (this._things[i] == null)
                {
                    id = i;
                    break;
                }
            }

            // When all 4096 slots are filled, the thing's GameObject is destroyed and no ID, event
            // or list entry is set.
            if (id == -1)
            {
                Destroy(thing.gameObject);
                return;
            }

            thing.ID = id;
            this._things[id] = thing;

            if (this.OnAdd != null)
            {
                this.OnAdd(thing);
            }

            // Add code component
            if (thing is ActiveThing)
            {
                this.ActiveThings.Add(thing as ActiveThing);
            }
        }

        /// <summary>
        /// Frees the slot and raises OnRemove first, so handlers still find the thing in Things;
        /// the GameObject is not destroyed here.
        /// </summary>
        public void Remove(Thing thing)
        {
            if (thing.ID < 0 || thing.ID >= this._things.Length)
            {
                Debug.LogError("removing thing with wrong id: " + thing.ID);
                return;
            }

            if (this.OnRemove != null)
            {
                this.OnRemove(thing);
            }

            this._things[thing.ID] = null;

            // Remove code component
            if (thing is ActiveThing)
            {
                this.ActiveThings.Remove(thing as ActiveThing);
            }
        }

        /// <summary>
        /// Unlike Add, the slot is the server-given id, OnAdd is not raised, and null is returned
        /// when the slot is already taken.
        /// </summary>
        public ActiveThing NETInstanceThing(int id, string reference, Vector3 pos, Vector3 rot)
        {
            if (id < 0 || id >= this._things.Length)
            {
                Debug.LogError("instancing thing with wrong id: " + id);
                return null;
            }

            try
            {
                if (this._things[id] == null)
                {
                    // Resources.Load expects a path without the file extension, so a reference
                    // like "Units/Fish.prefab" becomes "Units/Fish".
                    ActiveThing thing = ((GameObject)Instantiate(Resources.Load(reference.Replace(".prefab", string.Empty)), pos, Quaternion.Euler(rot))).GetComponent<ActiveThing>();
                    thing.Interpolator = thing.gameObject.AddComponent<NetworkInterpolator>();
                    thing.ID = id;
                    if (thing is LivingEntity)
                    {
                        LivingEntity entity = thing as LivingEntity;
                        // Flagged as externally controlled, with the added NetworkInterpolator.
                        entity.IsContolledExternaly = true;
                    }

                    this._things[id] = thing;
                    this.ActiveThings.Add(thing);
                    return thing;
                }
            }
            catch (ArgumentException ex)
            {
                Debug.LogError("ArgumentException instancing prefab: " + reference);
                Debug.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// NET_FORCEDREMOVE runs on the thing before its GameObject is destroyed, and the slot is
        /// then cleared; an empty slot is left as it is.
        /// </summary>
        public void NETDestroyThing(int id)
        {
            if (id < 0 || id >= this._things.Length)
            {
                Debug.LogError("destroying thing with wrong id: " + id);
                return;
            }

            if (this._things[id] != null)
            {
                // Only logs when the destroyed ID belongs to the local player's current entity.
                if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity.ID == id)
                {
                    Debug.Log("Destroying my player");
                }

                this._things[id].NET_FORCEDREMOVE();
                Destroy(this._things[id].gameObject);
                this._things[id] = null;
            }
        }

        /// <summary>
        /// Cooldowns only tick while a Player exists, and they keep falling below zero after they
        /// expire.
        /// </summary>
        void Update()
        {
            if (Monosingleton<Player>.Exists)
            {
                for (int i = 0; i < this._NETRequestedThings.Length; i++)
                {
                    this._NETRequestedThings[i] -= Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Out-of-range IDs are ignored. A request at an ID whose cooldown is 0.1 or less sets it
        /// to 2, so repeated calls for that ID are dropped for about 1.9 seconds. The cooldown is
        /// set even when no Player exists, and then it does not tick down.
        /// </summary>
        public void NETRequestThing(int id)
        {
            if (id >= 0 && id < this._NETRequestedThings.Length && this._NETRequestedThings[id] <= 0.1f)
            {
                this._NETRequestedThings[id] = 2f;
                if (Monosingleton<Player>.Exists)
                {
                    Monosingleton<Player>.Instance.SendToServer(
                        new ThingRequestPacket() { ID = id });
                }
            }
        }
    }
}
