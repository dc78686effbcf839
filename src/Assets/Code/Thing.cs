/*
 * Base scene object that adds itself to the Map on Awake and, if it has an ID, takes itself off
 * once when removed. When a Player singleton exists, both steps are skipped. Destroying the object
 * directly still runs Remove through OnDestroy, and NET_FORCEDREMOVE marks it removed so that path
 * is skipped.
 */
using System;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Things;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using UnityEngine;
using LayerMask = Assets.Code.Libaries.LayerMask;
using Object = UnityEngine.Object;

namespace Assets.Code
{
    public class Thing : MonoBehaviour
    {
        
        public int ID = -1;
        private bool _removed;
        public void Remove()
        {
            if (Monosingleton<Player>.Exists)
                return;
            if (ID != -1)
            {
                if (_removed)
                    Debug.LogError("Removing multiple times.");
                _removed = true;
                Map.Instance.Remove(this);
            }
            var le = this as LivingEntity;
            // Marks a living entity dead and raises OnDeath only once, before the object is
            // destroyed.
            if (le != null && !le.Dead)
            {
                le.Dead = true;
                if (le.OnDeath != null)
                    le.OnDeath();
            }
            Destroy(gameObject);
        }

        protected virtual void Awake()
        {
            if (!Monosingleton<Player>.Exists)
                Map.Instance.Add(this);
        }

        public void NET_FORCEDREMOVE()
        {
            _removed = true;
        }

        protected virtual void OnDestroy()
        {
            if (!_removed && Application.isPlaying)
            {
                Remove();
            }
        }
    }
}
