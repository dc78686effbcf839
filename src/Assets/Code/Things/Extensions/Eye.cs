/*
 * Animates one eye of a LivingEntity while playing. It tilts with the entity's anger, resizes with
 * its scale, and drives eyelid slide and iris offset through a material copy. Eye siblings under
 * one parent share a single copy. The first eye to start creates it and alone updates and destroys
 * it. Graphics quality above 1 enables the eye and its custom material. At lower quality the eye
 * is disabled and the original material is put back. In edit mode it only finds its parent entity.
 */
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using System.Collections.Generic;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

namespace Assets.Code.Things.Extensions
{
    [ExecuteInEditMode]
    public class Eye : MonoBehaviour
    {
        public EyeType Type;
        
        public LivingEntity Main;
        /// <summary>
        /// True for the eye that created the shared material. Borrowers leave updates and
        /// destruction to it.
        /// </summary>
        private bool materialIsMine = true;

        private Vector3 defaultEulers;
        /// <summary>
        /// Local scale at start, the base that NormalScale multiplies.
        /// </summary>
        private Vector3 DefaultSize;
        private float updateTime;

        public enum EyeType
        {
            Left,
            Right
        }

        void Start()
        {
            if (Application.isPlaying)
            {
                // Eyes run at quality above 1, at start and on later changes.
                enabled = Graphics.Quality > 1;
                Graphics.OnQualityChange += ReQuality;

                defaultEulers = transform.localEulerAngles;
                Main.AddEye(this);
                if (Main != null)
                {
                    DefaultSize = transform.localScale;
                    transform.localScale = NormalScale();
                    Main.OnGrow += f => transform.localScale = NormalScale();
                }
                renderers = new List<Renderer>();
                renderers.AddRange(GetComponentsInChildren<Renderer>());
                if (renderers.Count > 0)
                {
                    _defaultMaterial = renderers[0].sharedMaterial;
                    // A private material is only made when the shader has the eyelid slide
                    // property. A sibling's copy is reused if one exists.
                    if (_defaultMaterial.HasProperty("_vieckoSlide") && _customMaterial == null)
                    {
                        for (int i = 0; i < transform.parent.childCount; i++)
                        {
                            var eye =transform.parent.GetChild(i).GetComponent<Eye>();
                            if (eye != null && eye._customMaterial != null)
                            {
                                _customMaterial = eye._customMaterial;
                                materialIsMine = false;
                                break;
                            }
                        }
                        if (_customMaterial == null)
                        {
                            // Only the creating eye reads the default slide, iris offset and eye
                            // scale. Update uses them only on the owner.
                            _customMaterial = Object.Instantiate(_defaultMaterial);
                            _defaultSlide = _defaultMaterial.GetFloat("_vieckoSlide");
                            _defaultOffset = _defaultMaterial.GetVector("_duhovkaOffset");
                            _defaultScale = _defaultMaterial.GetFloat("_eyeScale");
                        }

                        // If quality is low at start, the copy is made but not applied until
                        // OnEnable.
                        if (enabled)
                        {
                            foreach (var renderer in renderers)
                            {
                                renderer.sharedMaterial = _customMaterial;
                            }
                        }
                    }
                }
            }
        }

        private void ReQuality(int quality)
        {
            enabled = quality > 1;
        }

        /// <summary>
        /// Unsubscribes from the static quality event, and destroys the copy only if this eye owns
        /// it.
        /// </summary>
        private void OnDestroy()
        {
            Graphics.OnQualityChange -= ReQuality;
            if (materialIsMine && _customMaterial != null)
            {
                Destroy(_customMaterial);
            }
        }

        void Update()
        {
            if (!Application.isPlaying)
            {
                Main = GetComponentInParent<LivingEntity>();
            }
            else
            {
                // Anger rolls the eye about z by up to Anger*45 degrees. Anger 1 gives 45. The eye
                // eases there at a rate of deltaTime*5.
                var target = Quaternion.Euler(defaultEulers + new Vector3(0, 0, Main.Anger * 45));
                var rotationNew = Quaternion.Lerp(transform.localRotation, target, Time.deltaTime * 5);
                // Rotation is written only while over 1 degree from its target, which avoids tiny
                // transform writes at rest.
                if (Quaternion.Angle(rotation, target) > 1)
                {
                    transform.localRotation = rotation = rotationNew;
                }

                // Scale eases toward NormalScale. The transform is written only when the value
                // differs from the cached one.
                var scaleNew = Vector3.Lerp(transform.localScale, NormalScale(), Time.deltaTime*5);
                if (scale != scaleNew)
                {
                    transform.localScale = this.scale = scaleNew;
                }

                if (_customMaterial != null && materialIsMine)
                {
                    // Slide is the default plus twice EyeSlide. A default of 0.1 with EyeSlide 0.5
                    // gives 1.1. Any change is pushed to the material.
                    float slideSolved = _defaultSlide + Main.EyeSlide * 2;
                    if (Mathf.Abs(_slide - slideSolved) > 0)
                    {
                        _slide = slideSolved;
                        _customMaterial.SetFloat("_vieckoSlide", _slide);
                    }

                    // Iris shifts along x by Focus clamped to [-1, 1], divided by the eye scale,
                    // times 0.075. Focus 1 at eye scale 0.5 gives 0.15. It is only written after
                    // moving more than 0.05.
                    Vector3 offsetSolved = _defaultOffset + Mathf.Clamp(Main.Focus, -1, 1) * Vector3.right / _defaultScale * 0.075f;
                    if (Vector3.Distance(_offset, offsetSolved) > 0.05f)
                    {
                        _offset = offsetSolved;
                        _customMaterial.SetVector("_duhovkaOffset", _offset);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the original material while disabled, which happens at quality 1 or below.
        /// </summary>
        private void OnDisable()
        {
            if (Application.isPlaying && _customMaterial != null)
            {
                foreach (var renderer in renderers)
                {
                    if (renderer != null)
                    {
                        renderer.sharedMaterial = _defaultMaterial;
                    }
                }
            }
        }

        private void OnEnable()
        {
            if (Application.isPlaying && _customMaterial != null)
            {
                foreach (var renderer in renderers)
                {
                    if (renderer != null)
                    {
                        renderer.sharedMaterial = _customMaterial;
                    }
                }
            }
        }

        private List<Renderer> renderers;
        private Material _defaultMaterial;
        private Material _customMaterial;
        private float _defaultSlide;
        private float _slide;
        private float _defaultScale;
        private Vector3 _defaultOffset;
        private Vector3 _offset;
        private Quaternion rotation;
        private Vector3 scale;

        private Vector3 NormalScale()
        {
            // The factor is 2 - Scale/1.2, clamped to [1, 1.75], so small entities get larger
            // eyes. Scale 0.6 gives 1.5, 1.2 or more gives 1, and 0.3 gives 1.75.
            return DefaultSize * Mathf.Clamp(2f - Main.Scale / 1.2f, 1, 1.75f);
        }
    }
}
