/*
 * Smooths an entity's pose between network updates. Callers set NextPosition and Rotation when
 * data arrives, and each setter keeps the previous value. Update then eases the transform toward a
 * point between the previous and newest values. While the component is enabled, any Rigidbody is
 * made kinematic so physics does not move the object against the interpolation.
 */
using UnityEngine;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.GameLogic.UI;

namespace Assets.Code.GameLogic.Net
{
    [RequireComponent(typeof(ActiveThing))]
    public class NetworkInterpolator : MonoBehaviour
    {
        ActiveThing _thing;
        LivingEntity _livingEntity;
        Vector3 _lastPosition;
        Vector3 _lastRotation;
        Vector3 _positionWhenReceived;
        Vector3 _nextPosition;
        Vector3 _rotation;
        public float nextDelta = 10;
        public float visualDelta = 10;

        Rigidbody _rigidbody;

        void Start()
        {
            _thing = GetComponent<ActiveThing>();
            _livingEntity = _thing as LivingEntity;
            _rigidbody = GetComponent<Rigidbody>();
            if (_rigidbody != null)
                _rigidbody.isKinematic = true;
            // Both positions start at the current transform so the first frames do not pull the
            // object toward the zero vector.
            _nextPosition = transform.position;
            _lastPosition = transform.position;
        }

        void Update()
        {
            // Two nested lerps: the inner one picks a point nextDelta*dt of the way from last to
            // next, the outer one moves the current pose visualDelta*dt toward it; at 60 fps with
            // both at 10, each factor is about 0.17.
            transform.localRotation = Quaternion.Lerp(transform.localRotation,
                Quaternion.Lerp(Quaternion.Euler(_lastRotation), Quaternion.Euler(_rotation), nextDelta * Time.deltaTime),
                visualDelta * Time.deltaTime);
            transform.position = Vector3.Lerp(transform.position,
                Vector3.Lerp(_lastPosition, _nextPosition, nextDelta * Time.deltaTime),
                visualDelta * Time.deltaTime);
            transform.position = transform.position;
        }

        public Vector3 NextPosition
        {
            // The old target becomes the last value, so each assignment counts as one new network
            // sample.
            set { _lastPosition = _nextPosition; _nextPosition = value; }
            get { return _nextPosition; }
        }
        public Vector3 Rotation
        {
            set { _lastRotation = _rotation; _rotation = value; }
            get { return _rotation; }

        }

        void OnEnable()
        {
            // OnEnable can run before Start has cached the Rigidbody, which is why Start sets
            // isKinematic as well.
            if (_rigidbody != null)
                _rigidbody.isKinematic = true;
        }
        void OnDisable()
        {
            if (_rigidbody != null)
                _rigidbody.isKinematic = false;
        }
    }

}
