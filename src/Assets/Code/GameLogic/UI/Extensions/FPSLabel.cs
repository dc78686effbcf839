/*
 * Holds two overlay components. FPSLabel shows the frame rate, and the ping when a player is
 * connected; it turns itself on and off from the DISPLAY_FPS graphics setting. FishDescription is
 * a single panel that lists a chosen entity's speed, its size, damage and HP at four sizes, and
 * its three abilities. The panel hides whenever its entity is null.
 */
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

namespace Assets.Code.GameLogic.UI.Extensions
{
    public class FPSLabel : MonoBehaviour {

        /// <summary>
        /// Readings per second; the measuring window is 1/updateRate seconds.
        /// </summary>
        private float updateRate = 1f;
        private float frameCount = 0;
        private float dt = 0;
        private float fps = 0;

        private tk2dTextMesh TextMesh;

        void Awake()
        {
            TextMesh = GetComponent<tk2dTextMesh>();

            // The setting is a float used as a flag: any value above 0.5 counts as on.
            gameObject.SetActive(Graphics.Get(Graphics.Setting.DISPLAY_FPS) > 0.5f);

            // Subscribed in Awake and not in OnEnable, so the change still arrives while this
            // object is inactive and can turn it back on.
            Graphics.OnChange += OnChange;

        }
        void OnChange(Graphics.Setting setting, float value)
        {
            if (setting == Graphics.Setting.DISPLAY_FPS)
            {
                gameObject.SetActive(value > 0.5f);
            }
        }
        void OnDestroy()
        {
            // Unsubscribes from the static event so it holds no handler of a destroyed object.
            Graphics.OnChange -= OnChange;
        }

        void Update()
        {
            frameCount++;
            dt += Time.deltaTime;
            if (dt > 1.0/updateRate)
            {
                // Averages over the window: 62 frames in 1.02 s gives about 60.8, shown as 60
                // after the int cast.
                fps = frameCount / dt;
                frameCount = 0;
                // Subtracts the window rather than zeroing it, so the 0.02 s overshoot in that
                // example counts toward the next window.
                dt -= 1.0f / updateRate;
                TextMesh.text = "FPS: " + (int)fps + (Player.Exists ? "\nPing: " + Player.Instance.Ping + "ms" : string.Empty);
            }
        }
    }

    public class FishDescription : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, which then hides the panel until an Entity is assigned.
        /// </summary>
        public static FishDescription Instance;
        void Awake()
        {
            Instance = this;
            gameObject.SetActive(false);
        }

        LivingEntity _entity;
         public LivingEntity Entity
        {
            get { return _entity; } 
            set
            {
                // Reloads only on a real change, so assigning the same entity again does nothing.
                if (_entity != value)
                {
                    _entity = value;
                    Reload();
                }
            }
        }

        /// <summary>
        /// Fills every label from the entity. Null hides the panel instead.
        /// </summary>
        void Reload()
        {
            if (_entity == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            _nameLabel.text = _entity.name;
            _speed.text     = _entity.MovemSpeed + "m/s";
            // Sizes are MinSize plus 0, 0.3, 0.6 and 1.35 with one decimal, so a MinSize of 1.0
            // shows 1.0m, 1.3m and 1.6m for the first three.
            _size1.text     = (_entity.MinSize).ToString("0.0") + "m";
            _size3.text     = (_entity.MinSize + 0.3f).ToString("0.0") + "m";
            _size5.text     = (_entity.MinSize + 0.6f).ToString("0.0") + "m";
            _size10.text    = (_entity.MinSize + 1.35f).ToString("0.0") + "m";

            // Damage is CalculateDamage at each size times 100 times DamageStat, rounded to a
            // whole number; a result of 0.25 with DamageStat 1.2 shows 30.
            _damage1.text   = (LivingEntity.CalculateDamage(_entity.MinSize )* 100*_entity.DamageStat).ToString("0");
            _damage3.text   = (LivingEntity.CalculateDamage(_entity.MinSize + 0.3f) * 100*_entity.DamageStat).ToString("0");
            _damage5.text   = (LivingEntity.CalculateDamage(_entity.MinSize + 0.6f) * 100*_entity.DamageStat).ToString("0");
            _damage10.text  = (LivingEntity.CalculateDamage(_entity.MinSize + 1.35f) * 100*_entity.DamageStat).ToString("0");

            // HP is CalculateMaxHP for each size and the entity's HealthStat, scaled by 100.
            _hp1.text       = (ActiveThing.CalculateMaxHP(_entity.MinSize, _entity.HealthStat) * 100).ToString("0");
            _hp3.text       = (ActiveThing.CalculateMaxHP(_entity.MinSize + 0.3f, _entity.HealthStat) * 100).ToString("0.");
            _hp5.text       = (ActiveThing.CalculateMaxHP(_entity.MinSize + 0.6f, _entity.HealthStat) * 100).ToString("0");
            _hp10.text      = (ActiveThing.CalculateMaxHP(_entity.MinSize + 1.35f, _entity.HealthStat) * 100).ToString("0");

            // Each ability slot shows its name with a trailing newline, its description and its
            // icon; an empty slot shows "none" with no description and no icon.
            if (_entity.Passive != null)
            {
                _passiveName.text           = _entity.Passive.name + "\n";
                _passiveDescription.text    = _entity.Passive.Description;
                _passiveIcon.Texture = _entity.Passive.Icon;
            }
            else
            {
                _passiveName.text = "none\n";
                _passiveDescription.text = string.Empty;
                _passiveIcon.Texture = null;
            }
            if (_entity.Active != null)
            {
                _activeName.text = _entity.Active.name + "\n";
                _activeDescription.text = _entity.Active.Description;
                _activeIcon.Texture = _entity.Active.Icon;
            }
            else
            {
                _activeName.text = "none\n";
                _activeDescription.text = string.Empty;
                _activeIcon.Texture = null;
            }
            if (_entity.Ultimate != null)
            {
                _ultimateName.text = _entity.Ultimate.name + "\n";
                _ultimateDescription.text = _entity.Ultimate.Description;
                _ultimateIcon.Texture = _entity.Ultimate.Icon;
            }
            else
            {
                _ultimateName.text = "none\n";
                _ultimateDescription.text = string.Empty;
                _ultimateIcon.Texture = null;
            }

        }

        [SerializeField]
        GameObject _passive;
        [SerializeField]
        GameObject _active;
        [SerializeField]
        GameObject _ultimate;


        [SerializeField] tk2dTextMesh _size1;
        [SerializeField] tk2dTextMesh _size3;
        [SerializeField] tk2dTextMesh _size5;
        [SerializeField] tk2dTextMesh _size10;

        [SerializeField] tk2dTextMesh _hp1;
        [SerializeField] tk2dTextMesh _hp3;
        [SerializeField] tk2dTextMesh _hp5;
        [SerializeField] tk2dTextMesh _hp10;

        [SerializeField] tk2dTextMesh _speed;
        [SerializeField] tk2dTextMesh _damage1;
        [SerializeField] tk2dTextMesh _damage3;
        [SerializeField] tk2dTextMesh _damage5;
        [SerializeField] tk2dTextMesh _damage10;

        [SerializeField] tk2dTextMesh _passiveName;
        [SerializeField] tk2dTextMesh _passiveDescription;
        [SerializeField] tk2dTextMesh _activeName;
        [SerializeField] tk2dTextMesh _activeDescription;
        [SerializeField] tk2dTextMesh _ultimateName;
        [SerializeField] tk2dTextMesh _ultimateDescription;

        [SerializeField] tk2dTextMesh _nameLabel;

        [SerializeField] global::Code.Core.Client.UI.Scripts.Icon _passiveIcon;
        [SerializeField] global::Code.Core.Client.UI.Scripts.Icon _activeIcon;
        [SerializeField] global::Code.Core.Client.UI.Scripts.Icon _ultimateIcon;

    }
}
