/*
 * On each collision entry, draws every contact normal as a white debug ray from its contact point.
 */
using UnityEngine;

public class Jaw : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        foreach (ContactPoint contact in collision.contacts)
        {
            Debug.DrawRay(contact.point, contact.normal, Color.white);
        }
    }
}
